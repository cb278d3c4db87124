/*
 * Tests ClientSideBuffer's cloning, text form and serialization. Clone must copy every field while
 * sharing the data array. A BinaryFormatter round trip through a DataMarshallingObject shows that
 * double, float, int and string arrays come back as new arrays of the right type and length with
 * default contents, while a list comes back with its elements. A SerializationInfo built by hand
 * shows which entries the deserializing constructor can do without and which defaults it then
 * uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Agilent.Common.MemoryManager;
using Agilent.SAPhysics.DataMarshalling;
using Xunit;

namespace Interfaces11.Tests
{
    /// <summary>
    /// The parameterless constructor sets m_Constructed, so a received element with the flag set
    /// was created by running it.
    /// </summary>
    [Serializable]
    public class Bin
    {
        public bool m_Constructed;

        public Bin()
        {
            m_Constructed = true;
        }
    }

    public class ClientSideBufferTests
    {
        [Fact]
        public void CloneCopiesEveryFieldAndToStringNamesThem()
        {
            Guid id = Guid.NewGuid();
            // The arguments 4, 1, 2, 3 and 5 map to DataLength, DataOffset, ClientBufferOffset,
            // FeldsparChannel and SweptDetector, followed by the capture Guid, IP address and
            // socket number, as the expected ToString text shows.
            ClientSideBuffer buffer = new ClientSideBuffer(new double[4], 4, 1, 2, 3, 5, id, "localhost", 5025);
            buffer.ImageTrace = ClientSideBuffer.ImageTraceEnum.LowSide;
            buffer.DetectorTrace = ClientSideBuffer.DetectorTraceEnum.MaxHold;

            ClientSideBuffer copy = (ClientSideBuffer)buffer.Clone();

            Assert.NotSame(buffer, copy);
            // The copy shares the data array yet compares equal to the original, so equality goes
            // by field values rather than by reference.
            Assert.Same(buffer.ClientBuffer, copy.ClientBuffer);
            Assert.Equal(buffer, copy);
            Assert.Equal("ClientSideBuffer: DataFormat = System.Double[], DataLength = 4, DataOffset = 1, ClientBufferOffset = 2, "
                + "FeldsparChannel = 3, SweptDetector = 5, CaptureID = " + id + ", IPAddress = localhost, SocketNumber = 5025, "
                + "ImageTrace = LowSide, DetectorTrace = MaxHold", copy.ToString());
            // With no data array, ToString yields an empty string instead of the field list.
            Assert.Equal("", new ClientSideBuffer(null, 1, 0, 0, 0, 0, id).ToString());
        }

        [Fact]
        public void RoundTripSendsArraysAsTypeAndLengthAndObjectsByValue()
        {
            Guid id = Guid.NewGuid();
            DataMarshallingObject data = new DataMarshallingObject();
            double[] doubles = { 1.5, 2.5, 3.5 };
            data.AddBuffer(new ClientSideBuffer(doubles, 3, 0, 0, 1, 2, id, "localhost", 5025));
            data.AddBuffer(new ClientSideBuffer(new ArraySegmentEx<float>(new float[10], 2, 6), 6, 2, 0, 1, 2, id));
            data.AddBuffer(new ClientSideBuffer(new Bin[2], 2, 0, 0, 1, 2, id));
            data.AddBuffer(new ClientSideBuffer(new List<int> { 7, 8 }, 2, 0, 0, 1, 2, id));
            data.AddBuffer(new ClientSideBuffer(new int[3], 3, 0, 0, 1, 2, id));
            data.AddBuffer(new ClientSideBuffer(new string[2], 2, 0, 0, 1, 2, id));

            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, data);
            stream.Position = 0;
            // Deserializing the stream stands in for the trip across the domain boundary.
            DataMarshallingObject received = (DataMarshallingObject)formatter.Deserialize(stream);

            Assert.Equal(6, received.ClientBuffers.Count);
            double[] receivedDoubles = Assert.IsType<double[]>(received.GetBuffer(0).ClientBuffer);
            Assert.NotSame(doubles, receivedDoubles);
            // The doubles 1.5, 2.5 and 3.5 come back as zeros in a new array, so only the element
            // type and length were sent.
            Assert.Equal(new double[3], receivedDoubles);
            Assert.Equal(6, Assert.IsType<float[]>(received.GetBuffer(1).ClientBuffer).Length);
            Bin[] bins = Assert.IsType<Bin[]>(received.GetBuffer(2).ClientBuffer);
            // The sent Bin array held only nulls, so every element present in the received array
            // must have been newly constructed.
            Assert.All(bins, bin => Assert.True(bin.m_Constructed));
            // The list is not an array and comes back with its values 7 and 8.
            Assert.Equal(new List<int> { 7, 8 }, received.GetBuffer(3).ClientBuffer);
            Assert.Equal(new int[3], received.GetBuffer(4).ClientBuffer);
            Assert.Equal(new string[2], received.GetBuffer(5).ClientBuffer);
            // For the double and Bin buffers, every field named by ToString, including DataFormat,
            // survives the trip.
            Assert.Equal(data.GetBuffer(0).ToString(), received.GetBuffer(0).ToString());
            Assert.Equal(data.GetBuffer(2).ToString(), received.GetBuffer(2).ToString());
        }

        [Fact]
        public void MissingOptionalEntriesGiveTheirDefaults()
        {
            SerializationInfo info = new SerializationInfo(typeof(ClientSideBuffer), new FormatterConverter());
            // Only the entries under these keys are supplied; the data array, IP address, socket
            // number and both trace settings are left out.
            info.AddValue("ClientSideBuffer+m_DataLength", 8L);
            info.AddValue("ClientSideBuffer+m_DataOffset", 0L);
            info.AddValue("ClientSideBuffer+m_ClientBufferOffset", 0L);
            info.AddValue("ClientSideBuffer+m_Channel", 1);
            info.AddValue("ClientSideBuffer+m_Detector", 2);
            info.AddValue("ClientSideBuffer+m_CaptureID", Guid.NewGuid());

            // Calls the serialization constructor directly with a default StreamingContext.
            ClientSideBuffer buffer = new ClientSideBuffer(info, new StreamingContext());

            Assert.Null(buffer.ClientBuffer);
            Assert.Equal(8, buffer.DataLength);
            // Each omitted entry takes its default: null, 0, Standard and ClearWrite.
            Assert.Null(buffer.IPAddressValue);
            Assert.Equal(0, buffer.SocketNumber);
            Assert.Equal(ClientSideBuffer.ImageTraceEnum.Standard, buffer.ImageTrace);
            Assert.Equal(ClientSideBuffer.DetectorTraceEnum.ClearWrite, buffer.DetectorTrace);
        }
    }
}
