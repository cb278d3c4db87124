using System;

namespace Agilent.Physics
{
    /// <summary>
    /// Base class of the event shims of the Event Adapter Pattern: the server
    /// calls the shim's delegate from its side of the boundary and the shim
    /// forwards to the client's handler, so the shim is marshalled by reference.
    /// </summary>
    public class PhysicsResultShim1 : MarshalByRefObject
    {
    }
}
