using System;

namespace Agilent.Common.MemoryManager
{
    /// <summary>
    /// A segment of a larger array: the array, the offset of the segment's
    /// first element and the number of its elements.
    /// </summary>
    /// <typeparam name="T">Element type of the array.</typeparam>
    public class ArraySegmentEx<T>
    {
        T[] m_Array;
        int m_Offset;
        int m_Length;

        //  Constructor.
        public ArraySegmentEx(T[] array, int offset, int length)
        {
            m_Array = array;
            m_Offset = offset;
            m_Length = length;
        }

        /// <summary>
        /// Number of elements in the segment.
        /// </summary>
        public int Length
        {
            get
            {
                return (m_Length);
            }
        }
    }
}
