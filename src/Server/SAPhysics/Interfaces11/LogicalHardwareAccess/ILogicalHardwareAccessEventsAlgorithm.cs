/*
 * Defines the completion callback signature and an interface for attaching and detaching such
 * callbacks, each paired with a Guid.
 */
using System;

namespace Agilent.SAPhysics.LogicalHardwareAccess
{
    public delegate void CompleteEventHandler(object sender, object outputs);

    public interface ILogicalHardwareAccessEventsAlgorithm
    {
        void AddCompleteEventHandler(CompleteEventHandler d, Guid guid);
        void RemoveCompleteEventHandler(CompleteEventHandler d, Guid guid);
    }
}
