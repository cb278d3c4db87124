using System;

namespace Agilent.SAPhysics.DataMarshalling
{
    /// <summary>
    /// Buffers are addressed by position. The implementation shown signals failure by throwing
    /// rather than by returning false.
    /// </summary>
    public interface IDataMarshallingObject
    {
        /// <summary>
        /// Adds a client buffer.
        /// </summary>
        /// <param name="clientBuffer">Buffer to add.</param>
        /// <returns>success or failure.</returns>
        Boolean AddBuffer(ClientSideBuffer clientBuffer);

        /// <summary>
        /// Removes the buffer at the given index.
        /// </summary>
        /// <param name="whichOne">Index of buffer to remove.</param>
        /// <returns>success or failure.</returns>
        Boolean RemoveBuffer(int whichOne);

        /// <summary>
        /// Clears all buffers..
        /// </summary>
        void ClearBuffers();

        /// <summary>
        /// Returns the client buffer at the given index.
        /// </summary>
        /// <param name="whichOne">Index of the buffer.</param>
        /// <returns>buffer of data.</returns>
        ClientSideBuffer GetBuffer(int whichOne);

        /// <summary>
        /// Allows listeners to be notified when the buffer contents have been consumed.
        /// </summary>
        event DataConsumedEventHandler DataConsumed;

    }
}
