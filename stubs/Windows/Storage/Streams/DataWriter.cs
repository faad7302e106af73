// Stand-in for WinRT's Windows.Storage.Streams.DataWriter, writing to memory.
using System.Collections.Generic;

namespace Windows.Storage.Streams
{
    public class DataWriter
    {
        private readonly List<byte> bytes = new List<byte>();

        public void WriteBytes(byte[] value)
        {
            bytes.AddRange(value);
        }

        /// <summary>
        /// Hands over what was written and starts over empty.
        /// </summary>
        public IBuffer DetachBuffer()
        {
            var buffer = new Buffer(bytes.ToArray());
            bytes.Clear();
            return buffer;
        }
    }
}
