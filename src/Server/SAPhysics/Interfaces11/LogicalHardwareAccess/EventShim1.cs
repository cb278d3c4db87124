using Agilent.Physics;
namespace Agilent.SAPhysics.LogicalHardwareAccess
{
    /// <summary>
    /// Event adapter that wraps a CompleteEventHandler and forwards the sender
    /// and outputs of each completion to the wrapped handler.
    /// </summary>
    public class EventShim1 : PhysicsResultShim1
    {
        //EventHandlerShim: In the Event Adapter Pattern
        //---Fields-----

        private CompleteEventHandler m_CompleteEvent;

        //---Constructor----

        private EventShim1(CompleteEventHandler completeEvent)
        {
            m_CompleteEvent += completeEvent;
        }

        //---Methods----

        /// <summary>
        /// Delegate target for Event Adapter Pattern Constructor.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="outputs"></param>
        public void CompleteEventShim(object sender, object outputs)
        {
            // Throws NullReferenceException when created with a null target.
            m_CompleteEvent(sender, outputs);
        }


        /// <summary>
        /// Construction for the EventAdaptor.
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static CompleteEventHandler Create(CompleteEventHandler target)
        {
            // To unsubscribe, keep the returned delegate, because the original handler does not
            // compare equal to it.
            return new CompleteEventHandler(new EventShim1(target).CompleteEventShim);
        }
    }
}
