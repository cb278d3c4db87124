/*
 * Tests DataMarshallingObject as a list of buffers and as an event source. The first test adds,
 * reads, clones, removes and clears buffers. It checks that the clone holds new copies of the
 * buffers, so changing the clone leaves the original list intact. The second test fires
 * DataConsumed before and after one of its two handlers is removed.
 */
using System;
using System.Collections.Generic;
using Agilent.SAPhysics.DataMarshalling;
using Xunit;

namespace Interfaces11.Tests
{
    public class DataMarshallingObjectTests
    {
        [Fact]
        public void HoldsBuffersAndClonesThem()
        {
            DataMarshallingObject data = new DataMarshallingObject();
            ClientSideBuffer first = new ClientSideBuffer(new double[2], 2, 0, 0, 1, 0, Guid.NewGuid());
            ClientSideBuffer second = new ClientSideBuffer(new float[3], 3, 0, 0, 2, 0, Guid.NewGuid());
            Assert.True(data.AddBuffer(first));
            Assert.True(data.AddBuffer(second));

            Assert.Same(second, data.GetBuffer(1));
            // ToString joins each buffer's text with Environment.NewLine, in insertion order.
            Assert.Equal(first + Environment.NewLine + second, data.ToString());

            DataMarshallingObject clone = (DataMarshallingObject)data.Clone();
            Assert.Equal(2, clone.ClientBuffers.Count);
            Assert.NotSame(first, clone.GetBuffer(0));
            Assert.Equal(first.ToString(), clone.GetBuffer(0).ToString());

            Assert.True(clone.RemoveBuffer(0));
            Assert.Equal(second.ToString(), clone.ToString());
            // After the removal only index 0 remains, so index 1 is out of range, and both
            // GetBuffer and RemoveBuffer throw exactly System.Exception.
            Assert.Throws<Exception>(() => clone.GetBuffer(1));
            Assert.Throws<Exception>(() => clone.RemoveBuffer(1));
            clone.ClearBuffers();
            Assert.Empty(clone.ClientBuffers);
            // The original still holds the same two instances in order, untouched by the clone's
            // removal and clearing.
            Assert.Equal(new[] { first, second }, data.ClientBuffers);
        }

        [Fact]
        public void DataConsumedCallsEachHandlerUntilRemoved()
        {
            DataMarshallingObject data = new DataMarshallingObject();
            List<string> calls = new List<string>();
            DataConsumedEventHandler first = (sender, e) => calls.Add("first " + (sender == data) + " " + e);
            DataConsumedEventHandler second = (sender, e) => calls.Add("second " + (sender == data) + " " + e);
            data.DataConsumed += first;
            data.DataConsumed += second;

            data.FireDataConsumed(3);
            data.DataConsumed -= first;
            data.FireDataConsumed(4);

            // Handlers run in subscription order with the object itself as sender, and the removed
            // handler is skipped on the second fire.
            Assert.Equal(new[] { "first True 3", "second True 3", "second True 4" }, calls);
        }
    }
}
