/*
 * Keeps an ordered list of ClientSideBuffer records behind index-based add, remove and fetch
 * calls, and carries a DataConsumed event that callers raise with FireDataConsumed. Serialization
 * writes the list and the event delegate together, and the event is optional when reading back.
 * Clone gives the copy its own list of cloned records but keeps the original's subscribers.
 * EventShim and DataConsumedEventHandler let a handler be wrapped in a forwarding object whose
 * method becomes the new delegate target.
 */
using System;
using System.Collections.Generic;
using Agilent.Physics;

namespace Agilent.SAPhysics.DataMarshalling
{
    [Serializable]
    public class DataMarshallingObject : IDataMarshallingObject, System.Runtime.Serialization.ISerializable, ICloneable
    {
        /// <summary>
        /// Created empty by the default constructor and replaced as a whole by the serialization
        /// constructor and by Clone.
        /// </summary>
        List<ClientSideBuffer> m_ClientBuffers;
        /// <summary>
        /// Event DataConsumedEventHandler
        /// </summary>
        private event DataConsumedEventHandler m_DataConsumedEvent;

        //  Constructor.
        public DataMarshallingObject()
        {
            m_ClientBuffers = new List<ClientSideBuffer>();

        }

        public List<ClientSideBuffer> ClientBuffers
        {
            get
            {
                return m_ClientBuffers;
            }
            // The assigned value is ignored, so the list changes only through the returned
            // reference or the buffer methods.
            set
            {
            }
        }

        public bool AddBuffer(ClientSideBuffer clientBuffer)
        {
            // Failures are rethrown as a plain Exception carrying the original's text, so the
            // original exception type is not kept and the method returns true whenever it returns.
            bool addBufferSucceed = false;

            try
            {
                m_ClientBuffers.Add(clientBuffer);
                addBufferSucceed = true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
            return addBufferSucceed;
        }

        public bool RemoveBuffer(int whichOne)
        {
            bool removeBufferSucceed = false;

            try
            {
                // An index outside 0..Count-1 throws from RemoveAt and surfaces as the wrapping
                // Exception; later buffers shift down by one index.
                m_ClientBuffers.RemoveAt(whichOne);
                removeBufferSucceed = true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
            return removeBufferSucceed;
        }

        public void ClearBuffers()
        {
            m_ClientBuffers.Clear();
        }

        public ClientSideBuffer GetBuffer(int whichOne)
        {
            ClientSideBuffer clientBuffer = null;

            try
            {
                // Returns the stored reference itself, so changes made through it affect the
                // list's record.
                clientBuffer = m_ClientBuffers[whichOne];
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
            return clientBuffer;
        }

        // serialization constructor.
        public DataMarshallingObject(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // The list key is required, while a missing event key leaves the object with no
            // subscribers.
            m_ClientBuffers = (List<ClientSideBuffer>)info.GetValue("DataMarshallingObject+m_ClientBuffers", typeof(List<ClientSideBuffer>));
            try
            {
                m_DataConsumedEvent = (DataConsumedEventHandler)info.GetValue("DataMarshallingObject+m_DataConsumedEvent", typeof(DataConsumedEventHandler));
            }
            //optional.
            catch (Exception)
            {
                m_DataConsumedEvent = null;
            }
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("DataMarshallingObject+m_ClientBuffers", m_ClientBuffers);
            // The delegate is written with its invocation list, so every subscriber's target
            // object must itself be serializable for this call to succeed.
            info.AddValue("DataMarshallingObject+m_DataConsumedEvent", m_DataConsumedEvent);
        }
        #region ICloneable Members

        public object Clone()
        {
            // MemberwiseClone copies the event field, so the copy notifies the same subscribers as
            // the source.
            DataMarshallingObject copy = (DataMarshallingObject)MemberwiseClone();
            //The copy holds deep copies of the buffers.
            List<ClientSideBuffer> clonedClientBuffers = new List<ClientSideBuffer>();
            for (int i = 0; i < m_ClientBuffers.Count; i++)
            {
                // Each cloned record still shares its underlying buffer object with the source
                // record.
                clonedClientBuffers.Add(m_ClientBuffers[i].Clone() as ClientSideBuffer);
            }
            copy.m_ClientBuffers = clonedClientBuffers;
            return copy;
       }

        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < m_ClientBuffers.Count; i++)
            {
                sb.AppendLine(m_ClientBuffers[i].ToString());
            }
            // Trim drops the final line break and any blank lines at either end left by records
            // whose buffer is null.
            return sb.ToString().Trim();
        }

        /// <summary>
        /// DataConsumed event can be listened to by the caller; it is raised
        /// through FireDataConsumed.
        /// </summary>
        public event DataConsumedEventHandler DataConsumed
        {
            add
            {
                // Adds and removes lock on this instance so concurrent subscribers do not
                // overwrite each other's change to the delegate field.
                lock (this)
                {
                    m_DataConsumedEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    m_DataConsumedEvent -= value;
                }
            }
        }


        #endregion


        #region Methods that callers can use instead of the EventHandler directly
        public void FireDataConsumed(object e)
        {
            // Copying the field first means a handler removed on another thread after the null
            // check cannot leave a null delegate to invoke.
            DataConsumedEventHandler handler = m_DataConsumedEvent;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion
    }



    /// <summary>
    /// Event adapter that wraps a DataConsumedEventHandler and forwards each
    /// invocation to the wrapped handler.
    /// </summary>
    public class EventShim : PhysicsResultShim1
    {
        //EventHandlerShim: In the Event Adapter Pattern
        //---Fields-----

        private DataConsumedEventHandler m_DataConsumedEvent;

        //---Constructor----

        private EventShim(DataConsumedEventHandler dataConsumedEvent)
        {
            // Adding to the still-null field simply stores the given handler.
            m_DataConsumedEvent += dataConsumedEvent;
        }

        //---Methods----

        /// <summary>
        /// Delegate target that forwards sender and outputs to the wrapped handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="outputs"></param>
        public void DataConsumedEventShim(object sender, object outputs)
        {
            m_DataConsumedEvent(sender, outputs);
        }


        /// <summary>
        /// Construction for the EventAdaptor.
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static DataConsumedEventHandler Create(DataConsumedEventHandler target)
        {
            // The returned delegate targets a new private shim, so the caller's handler is reached
            // only through DataConsumedEventShim.
            return new DataConsumedEventHandler(new EventShim(target).DataConsumedEventShim);
        }
    }

    /// <summary>
    /// When raised through FireDataConsumed, sender is the DataMarshallingObject that fired it.
    /// </summary>
    public delegate void DataConsumedEventHandler(object sender, object e);
}
