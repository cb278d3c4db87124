/*
 * Runs an InstrumentServer in a second AppDomain and shows how the server calls the client back.
 * The client builds a DataMarshallingObject holding two buffers tagged with one capture Guid and
 * wraps its handlers with EventShim and EventShim1. It then hands the data over twice. The first
 * Consume prints the DataConsumed count and then the Complete outputs; after the complete handler
 * is removed, the second prints only DataConsumed.
 */
using System;
using Agilent.Common.MemoryManager;
using Agilent.SAPhysics.DataMarshalling;
using Agilent.SAPhysics.LogicalHardwareAccess;
using Stubs;

namespace Example
{
    /// <summary>
    /// The client hands its buffers to the server in another AppDomain and is
    /// called back through the event shims.
    /// </summary>
    class Program
    {
        static void Main()
        {
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            AppDomain domain = AppDomain.CreateDomain("Server", null, setup);
            // InstrumentServer derives from MarshalByRefObject, so the unwrapped value is a proxy
            // and each call below runs in the Server domain.
            InstrumentServer server = (InstrumentServer)domain.CreateInstanceAndUnwrap(
                typeof(InstrumentServer).Assembly.FullName, typeof(InstrumentServer).FullName);

            Guid captureID = Guid.NewGuid();
            DataMarshallingObject data = new DataMarshallingObject();
            data.AddBuffer(new ClientSideBuffer(new double[1001], 1001, 0, 0, 1, 0, captureID, "localhost", 5025));
            // The float buffer passes a segment of 512 elements starting at offset 1024 of a
            // 2048-element array; the same 512 and 1024 are given as DataLength and DataOffset.
            data.AddBuffer(new ClientSideBuffer(new ArraySegmentEx<float>(new float[2048], 1024, 512), 512, 1024, 0, 2, 0, captureID, "localhost", 5025));
            data.DataConsumed += EventShim.Create((sender, e) =>
                Console.WriteLine("DataConsumed: " + e + " buffers"));
            CompleteEventHandler complete = EventShim1.Create((sender, outputs) =>
                Console.WriteLine("Complete:" + Environment.NewLine + outputs));

            server.AddCompleteEventHandler(complete, captureID);
            Console.WriteLine("Handing the data to the server, complete handler registered:");
            server.Consume(captureID, data);

            // Removal takes the same delegate instance and Guid that were registered, which leaves
            // a null delegate under that Guid, so the next Consume skips completion.
            server.RemoveCompleteEventHandler(complete, captureID);
            Console.WriteLine("Handing the data to the server, complete handler removed:");
            server.Consume(captureID, data);

            AppDomain.Unload(domain);
        }
    }
}
