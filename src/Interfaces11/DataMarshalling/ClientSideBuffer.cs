/*
 * Holds a client buffer object together with its length and offsets, channel, detector, capture
 * Guid, address text, socket number and two trace-mode enums, and controls how that record crosses
 * a serialization boundary. GetObjectData never writes the elements of an array buffer. Arrays and
 * ArraySegmentEx<double>/<float> buffers go out as an (array type, length) tuple, and
 * ClientBufferFixup, run after deserialization, swaps that tuple for a fresh array of the same
 * length. Other non-serializable buffers write no key at all. The serialization constructor
 * requires the numeric and Guid fields and falls back to defaults for the buffer, address, socket
 * and trace values when their keys are absent. Clone and Equals cover every field, while
 * GetHashCode uses the capture Guid alone.
 */
using System;

namespace Agilent.SAPhysics.DataMarshalling
{
    [Serializable]
    public class ClientSideBuffer : System.Runtime.Serialization.ISerializable, ICloneable
    {

        /// <summary>
        /// Stored in ImageTrace; Standard is the value both constructors and the deserialization
        /// fallback assign.
        /// </summary>
        public enum ImageTraceEnum
        {
            Standard = 0,
            HighSide = 1,
            LowSide = 2,
            Mix322_5 = 3,
            IFShift = 4,
            Mix9922_5 = 5
        };

        public enum DetectorTraceEnum
        {
            ClearWrite = 0,
            Average = 1,
            MaxHold = 2,
            MinHold = 3
        };

        //  Instance members.

        Object m_ClientBuffer;
        long m_DataLength;
        long m_DataOffset;
        long m_ClientBufferOffset;
        int m_Channel;
        int m_Detector;
        /// <summary>
        /// Sole input to GetHashCode, so it is the only field that decides hash placement.
        /// </summary>
        Guid m_CaptureID;
        int m_socketNumber;
        /// <summary>
        /// Comes from the constructor's dns argument as given; it can be null after
        /// deserialization, and a null value is not written by GetObjectData.
        /// </summary>
        string m_IPAddress;
        /// <summary>
        /// Both trace fields start as Standard and ClearWrite in either constructor and return to
        /// those values when their keys are missing on deserialization.
        /// </summary>
        ImageTraceEnum m_ImageTrace;
        DetectorTraceEnum m_DetectorTrace;

        //  Constructor.

        public ClientSideBuffer(object clientBuffer,
            long dataLength,
            long dataOffset,
            long clientBufferOffset,
            Int32 channel,
            Int32 detector,
            Guid captureID)
        {
            // A seven-argument call binds to this overload rather than the one below, because C#
            // prefers a candidate that needs no defaulted parameters; both leave the same state
            // when dns is empty and socketNumber is 0.
            m_ClientBuffer = clientBuffer;
            m_DataLength = dataLength;
            m_DataOffset = dataOffset;
            m_ClientBufferOffset = clientBufferOffset;
            m_Channel = channel;
            m_Detector = detector;
            m_CaptureID = captureID;

            // Empty rather than null, so a newly built instance still writes its address key when
            // serialized.
            m_IPAddress = "";
            m_socketNumber = 0;    
                        
            m_ImageTrace = ImageTraceEnum.Standard;
            m_DetectorTrace = DetectorTraceEnum.ClearWrite;

        }
        //  Constructor.

        public ClientSideBuffer(object clientBuffer, 
            long dataLength,
            long dataOffset,
            long clientBufferOffset,
            Int32 channel,
            Int32 detector,
            Guid captureID,
            string dns = "",
            int socketNumber = 0)
        {
            m_ClientBuffer = clientBuffer;
            m_DataLength = dataLength;
            m_DataOffset = dataOffset;
            m_ClientBufferOffset = clientBufferOffset;
            m_Channel = channel;
            m_Detector = detector;
            m_CaptureID = captureID;
            // The dns text is stored unchanged, with no parsing or validation.
            m_IPAddress = dns;
            m_socketNumber = socketNumber;
            m_ImageTrace = ImageTraceEnum.Standard;
            m_DetectorTrace = DetectorTraceEnum.ClearWrite;

        }

        /// <summary>
        /// The setter accepts any object, but only arrays, serializable objects and
        /// ArraySegmentEx&lt;double&gt;/&lt;float&gt; are carried by GetObjectData in some form.
        /// </summary>
        public Object ClientBuffer
        {
            get
            {
                return (m_ClientBuffer);
            }
            set
            {
                m_ClientBuffer = value;
            }
        }

        public long DataLength
        {
            get
            {
                return (m_DataLength);
            }
            set
            {
                m_DataLength = value;
            }
        }

        public long DataOffset
        {
            get
            {
                return (m_DataOffset);
            }
            set
            {
                m_DataOffset = value;
            }
        }

        public long ClientBufferOffset
        {
            get
            {
                return (m_ClientBufferOffset);
            }
            set
            {
                m_ClientBufferOffset = value;
            }
        }

        public int Channel
        {
            get
            {
                return (m_Channel);
            }

            set
            {
                m_Channel = value;
            }
        }

        public int Detector
        {
            get
            {
                return (m_Detector);
            }
            set
            {
                m_Detector = value;
            }
        }
        public System.Guid CaptureID
        {
            get
            {
                return (m_CaptureID);
            }
            set
            {
                m_CaptureID = value;
            }
        }

        public int SocketNumber
        {
            get
            {
                return (m_socketNumber);
            }
            set
            {
                m_socketNumber = value;
            }
        }

        public string IPAddressValue
        {
            get
            {
                return (m_IPAddress);
            }
            set
            {
                m_IPAddress = value;
            }
        }

        public ImageTraceEnum ImageTrace
        {
            get
            {
                return (m_ImageTrace);
            }
            set
            {
                m_ImageTrace = value;
            }
        }

        public DetectorTraceEnum DetectorTrace
        {
            get
            {
                return (m_DetectorTrace);
            }
            set
            {
                m_DetectorTrace = value;
            }
        }


        // serialization constructor.
        public ClientSideBuffer(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // required
            try
            {
                // The buffer key is absent when the buffer was null or an unsupported
                // non-serializable type, and the catch turns that into null; a value that is
                // present may still be a (Type, int) tuple that ClientBufferFixup replaces
                // afterwards.
                m_ClientBuffer = info.GetValue("ClientSideBuffer+m_ClientBuffer", typeof(Object));
            }
            catch
            {
                m_ClientBuffer = null;
            }
            // Unlike the buffer, these six keys have no fallback: a missing one throws out of the
            // constructor and fails the whole deserialization.
            m_DataLength = (System.Int64)info.GetValue("ClientSideBuffer+m_DataLength", typeof(System.Int64));
            // required
            m_DataOffset = (System.Int64)info.GetValue("ClientSideBuffer+m_DataOffset", typeof(System.Int64));
            // required
            m_ClientBufferOffset = (System.Int64)info.GetValue("ClientSideBuffer+m_ClientBufferOffset", typeof(System.Int64));
            // required
            m_Channel = (System.Int32)info.GetValue("ClientSideBuffer+m_Channel", typeof(System.Int32));
            // required
            m_Detector = (System.Int32)info.GetValue("ClientSideBuffer+m_Detector", typeof(System.Int32));
            // required
            m_CaptureID = (System.Guid)info.GetValue("ClientSideBuffer+m_CaptureID", typeof(System.Guid));
            // optional

            try
            {
                // Both reads share one catch, so if either key is missing, including a null
                // address that GetObjectData skipped, the address becomes null and the socket
                // number 0.
                m_IPAddress = (string)info.GetValue("ClientSideBuffer+m_IPAddress", typeof(string));
                m_socketNumber = (int)info.GetValue("ClientSideBuffer+m_socketNumber", typeof(int));
            }
            catch
            {
                m_IPAddress = null;
                m_socketNumber = 0;
            }


            try
            {
                // Missing trace keys fall back to Standard and ClearWrite, matching the
                // constructor defaults.
                m_ImageTrace = (ImageTraceEnum)info.GetValue("ClientSideBuffer+m_ImageTrace", typeof(ImageTraceEnum));
                m_DetectorTrace = (DetectorTraceEnum)info.GetValue("ClientSideBuffer+m_DetectorTrace", typeof(DetectorTraceEnum));
            }
            catch
            {
                m_ImageTrace = ImageTraceEnum.Standard;
                m_DetectorTrace = DetectorTraceEnum.ClearWrite;
            }

        }

        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // A null buffer writes no key, which the serialization constructor turns back into
            // null.
            if (m_ClientBuffer != null)
            {
                if (m_ClientBuffer.GetType().IsSerializable)
                {
                    // Arrays send only their runtime type and length. For example, a double[4096]
                    // becomes (typeof(double[]), 4096), so element values do not travel and the
                    // receiver gets a zero-filled double[4096].
                    if (m_ClientBuffer.GetType().IsArray)
                    {
                        Array arrClientBuffer = (Array)m_ClientBuffer;
                        Tuple<Type, int> tup = new Tuple<Type, int>(arrClientBuffer.GetType(), arrClientBuffer.Length);
                        info.AddValue("ClientSideBuffer+m_ClientBuffer", tup);
                    }
                    else
                    {
                        info.AddValue("ClientSideBuffer+m_ClientBuffer", m_ClientBuffer);
                    }
                }
                else if (m_ClientBuffer is Agilent.Common.MemoryManager.ArraySegmentEx<double>)
                {
                    //double[]
                    Agilent.Common.MemoryManager.ArraySegmentEx<double> as_double = (Agilent.Common.MemoryManager.ArraySegmentEx<double>)m_ClientBuffer;
                    // A segment is sent as if it were a plain double[] of the segment's Length, so
                    // the receiver rebuilds a standalone array, not a segment.
                    Tuple<Type, int> tup = new Tuple<Type, int>(typeof(double[]), as_double.Length);
                    info.AddValue("ClientSideBuffer+m_ClientBuffer", tup);

                }
                else if (m_ClientBuffer is Agilent.Common.MemoryManager.ArraySegmentEx<float>)
                {
                    //float[]
                    Agilent.Common.MemoryManager.ArraySegmentEx<float> as_float = (Agilent.Common.MemoryManager.ArraySegmentEx<float>)m_ClientBuffer;
                    // Same scheme as the double case, producing a float[] of the segment's Length
                    // on the receiving side.
                    Tuple<Type, int> tup = new Tuple<Type, int>(typeof(float[]), as_float.Length);
                    info.AddValue("ClientSideBuffer+m_ClientBuffer", tup);
                }
            }
            info.AddValue("ClientSideBuffer+m_DataLength", m_DataLength);
            info.AddValue("ClientSideBuffer+m_DataOffset", m_DataOffset);
            info.AddValue("ClientSideBuffer+m_ClientBufferOffset", m_ClientBufferOffset);
            info.AddValue("ClientSideBuffer+m_Channel", m_Channel);
            info.AddValue("ClientSideBuffer+m_Detector", m_Detector);
            info.AddValue("ClientSideBuffer+m_CaptureID", m_CaptureID);
            // Skipping a null address makes the deserialization constructor reset both the address
            // and the socket number.
            if (m_IPAddress != null)
                info.AddValue("ClientSideBuffer+m_IPAddress", m_IPAddress);
            info.AddValue("ClientSideBuffer+m_socketNumber", m_socketNumber);
            info.AddValue("ClientSideBuffer+m_ImageTrace", m_ImageTrace);
            info.AddValue("ClientSideBuffer+m_DetectorTrace", m_DetectorTrace);


        }

        public virtual object Clone()
        {
            // The buffer reference is passed through, not copied, so the clone and its source
            // share one buffer object and compare equal through Equals.
            ClientSideBuffer clientBuffer = new ClientSideBuffer(m_ClientBuffer, m_DataLength, m_DataOffset, m_ClientBufferOffset, m_Channel, m_Detector, m_CaptureID);
            clientBuffer.IPAddressValue = m_IPAddress;
            clientBuffer.SocketNumber = m_socketNumber;
            clientBuffer.ImageTrace = m_ImageTrace;
            clientBuffer.DetectorTrace = m_DetectorTrace;
            return clientBuffer;
        }

        public override string ToString()
        {
            // A null buffer yields an empty string, which DataMarshallingObject.ToString emits as
            // a blank line.
            if (m_ClientBuffer != null)
                return ("ClientSideBuffer: DataFormat = "
                    + m_ClientBuffer.GetType()
                    + ", DataLength = "
                    + m_DataLength
                    + ", DataOffset = "
                    + m_DataOffset
                    + ", ClientBufferOffset = "
                    + m_ClientBufferOffset
                    + ", FeldsparChannel = "
                    + m_Channel
                    + ", SweptDetector = "
                    + m_Detector
                    + ", CaptureID = "
                    + m_CaptureID
                    + ", IPAddress = "
                    + m_IPAddress
                    + ", SocketNumber = "
                    + m_socketNumber
                    + ", ImageTrace = "
                    + m_ImageTrace.ToString()
                    + ", DetectorTrace = "
                    + m_DetectorTrace.ToString());
            else
                return String.Empty;
        }


        /// <summary>
        /// Runs after the object graph is deserialized and replaces a (Type, int) tuple placeholder
        /// from GetObjectData with a new array; any other buffer value is left untouched.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        void ClientBufferFixup(System.Runtime.Serialization.StreamingContext context)
        {
            if (m_ClientBuffer != null)
            {
                if (m_ClientBuffer.GetType().Equals(typeof(Tuple<Type, int>)))
                {
                    /*Create the proper array based on the serialized
                     array type and length.*/
                    Tuple<Type, int> tup = (Tuple<Type, int>)m_ClientBuffer;
                    // The element type picks the branch. For example, (typeof(float[]), 256) takes
                    // the float branch and yields a new float[256] of zeros.
                    if (tup.Item1.GetElementType().Equals(typeof(double)))
                    {
                        m_ClientBuffer = new double[tup.Item2];
                        return;
                    }
                    else if (tup.Item1.GetElementType().Equals(typeof(float)))
                    {
                        m_ClientBuffer = new float[tup.Item2];
                        return;
                    }
                    else
                    {
                        // Other element types are created by reflection; each slot gets its own
                        // new instance when the element type has a public parameterless
                        // constructor, otherwise it keeps its default value.
                        var arrClientBuffer = Array.CreateInstance(tup.Item1.GetElementType(), tup.Item2);
                        m_ClientBuffer = arrClientBuffer;

                        //Now create every component element across the entire
                        //array when its type has a parameterless constructor,
                        //otherwise it is returned with default elements.
                        System.Reflection.ConstructorInfo ci = tup.Item1.GetElementType().GetConstructor(Type.EmptyTypes);
                        // ci is tested in the loop condition, so without a parameterless
                        // constructor the loop body never runs.
                        for (int i = 0; (ci != null) && (i < tup.Item2); i++)
                        {
                            arrClientBuffer.SetValue(ci.Invoke(null), i);
                        }
                        return;
                    }
                }

            }

        }

        #region equals
        public override bool Equals(System.Object obj)
        {
            if (obj == null)
                return (false);
            ClientSideBuffer clientSideBufferObject = (obj as ClientSideBuffer);
            if (clientSideBufferObject != null)
            {
                // Object.Equals defers to the buffer's own Equals, which for arrays is reference
                // identity, so separately built buffers with equal contents do not match.
                Boolean b0 = Object.Equals(this.m_ClientBuffer, clientSideBufferObject.m_ClientBuffer);
                Boolean b1 = this.m_DataLength == clientSideBufferObject.m_DataLength;
                Boolean b2 = this.m_DataOffset == clientSideBufferObject.m_DataOffset;
                Boolean b3 = this.m_ClientBufferOffset == clientSideBufferObject.m_ClientBufferOffset;
                Boolean b4 = this.m_Channel == clientSideBufferObject.m_Channel;
                Boolean b5 = this.m_Detector == clientSideBufferObject.m_Detector;
                Boolean b6 = this.m_CaptureID == clientSideBufferObject.m_CaptureID;
                Boolean b7 = m_socketNumber == clientSideBufferObject.m_socketNumber;
                // Two null addresses count as equal, while null and empty count as different.
                Boolean b8 = String.Equals(this.m_IPAddress, clientSideBufferObject.m_IPAddress);
                Boolean b9 = this.m_ImageTrace == clientSideBufferObject.m_ImageTrace;
                Boolean b10 = this.m_DetectorTrace == clientSideBufferObject.m_DetectorTrace;
                return (b0 && b1 && b2 && b3 && b4 && b5 && b6 && b7 && b8 && b9 && b10);
            }
            else
                return (false);
        }

        public override int GetHashCode()
        {
            // Hashing only the capture Guid stays consistent with Equals, since equal instances
            // must share a capture ID; instances differing only in other fields land in the same
            // bucket.
            return (m_CaptureID.GetHashCode());
        }
        #endregion
    }
}
