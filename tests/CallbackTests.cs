/*
 * Checks the cross-domain callback path from end to end. An InstrumentServer created in a second
 * AppDomain receives two buffers, calls DataConsumed back through EventShim and calls the complete
 * handler through EventShim1. It stops completing once that handler is removed. The recorded calls
 * and the received outputs show where each callback ran and what crossed the boundary.
 */
using System;
using System.Collections.Generic;
using Agilent.Common.MemoryManager;
using Agilent.SAPhysics.DataMarshalling;
using Agilent.SAPhysics.LogicalHardwareAccess;
using Stubs;
using Xunit;

namespace Interfaces11.Tests
{
    public class CallbackTests
    {
        [Fact]
        public void ServerInAnotherDomainCallsTheClientBackThroughTheShims()
        {
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            AppDomain domain = AppDomain.CreateDomain("Server", null, setup);
            try
            {
                InstrumentServer server = (InstrumentServer)domain.CreateInstanceAndUnwrap(
                    typeof(InstrumentServer).Assembly.FullName, typeof(InstrumentServer).FullName);
                // A transparent proxy shows that the server lives in the other domain; without
                // this check, a server in the same domain would pass the remaining asserts.
                Assert.True(System.Runtime.Remoting.RemotingServices.IsTransparentProxy(server));
                Guid id = Guid.NewGuid();
                DataMarshallingObject data = new DataMarshallingObject();
                data.AddBuffer(new ClientSideBuffer(new double[5], 5, 0, 0, 1, 0, id, "localhost", 5025));
                data.AddBuffer(new ClientSideBuffer(new ArraySegmentEx<float>(new float[8], 2, 4), 4, 2, 0, 1, 0, id));
                List<string> calls = new List<string>();
                object outputs = null;
                // The handler records the current domain's FriendlyName, so the expected entries
                // show that DataConsumed ran back in the test's domain.
                data.DataConsumed += EventShim.Create((sender, e) => calls.Add("consumed " + e + " in " + AppDomain.CurrentDomain.FriendlyName));
                CompleteEventHandler complete = EventShim1.Create((sender, o) =>
                {
                    calls.Add("complete by " + sender.GetType().Name);
                    outputs = o;
                });
                server.AddCompleteEventHandler(complete, id);

                server.Consume(id, data);
                server.RemoveCompleteEventHandler(complete, id);
                server.Consume(id, data);

                string here = AppDomain.CurrentDomain.FriendlyName;
                // Both Consume calls report 2 buffers, and the single completion sits between
                // them, so only the first call completed.
                Assert.Equal(new[] { "consumed 2 in " + here, "complete by InstrumentServer", "consumed 2 in " + here }, calls);
                DataMarshallingObject received = Assert.IsType<DataMarshallingObject>(outputs);
                // The outputs are a different instance from the data handed over, so the object
                // came back as a copy.
                Assert.NotSame(data, received);
                Assert.Equal(5, Assert.IsType<double[]>(received.GetBuffer(0).ClientBuffer).Length);
                // The float buffer arrives as a float[] of the segment's 4 elements, not the
                // backing array's 8.
                Assert.Equal(4, Assert.IsType<float[]>(received.GetBuffer(1).ClientBuffer).Length);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
