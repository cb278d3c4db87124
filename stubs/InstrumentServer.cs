// A stand-in for the instrument server, which implements
// ILogicalHardwareAccessEventsAlgorithm and can't be had here: it keeps the
// complete handlers per Guid and, when handed a DataMarshallingObject, calls
// the client back across the boundary.
using System;
using System.Collections.Generic;
using Agilent.SAPhysics.DataMarshalling;
using Agilent.SAPhysics.LogicalHardwareAccess;

namespace Stubs
{
    public class InstrumentServer : MarshalByRefObject, ILogicalHardwareAccessEventsAlgorithm
    {
        Dictionary<Guid, CompleteEventHandler> m_CompleteHandlers = new Dictionary<Guid, CompleteEventHandler>();

        public void AddCompleteEventHandler(CompleteEventHandler d, Guid guid)
        {
            CompleteEventHandler handlers;
            m_CompleteHandlers.TryGetValue(guid, out handlers);
            m_CompleteHandlers[guid] = handlers + d;
        }

        public void RemoveCompleteEventHandler(CompleteEventHandler d, Guid guid)
        {
            CompleteEventHandler handlers;
            if (m_CompleteHandlers.TryGetValue(guid, out handlers))
            {
                m_CompleteHandlers[guid] = handlers - d;
            }
        }

        /// <summary>
        /// Consumes the client's data: fires DataConsumed with the number of
        /// buffers received, then completes with the received object as outputs.
        /// </summary>
        public void Consume(Guid guid, DataMarshallingObject data)
        {
            data.FireDataConsumed(data.ClientBuffers.Count);
            CompleteEventHandler handlers;
            if (m_CompleteHandlers.TryGetValue(guid, out handlers) && handlers != null)
            {
                handlers(this, data);
            }
        }
    }
}
