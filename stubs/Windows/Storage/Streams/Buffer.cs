// Stand-in for WinRT's Windows.Storage.Streams.Buffer: bytes held in memory.
namespace Windows.Storage.Streams
{
    internal class Buffer : IBuffer
    {
        internal readonly byte[] Bytes;

        internal Buffer(byte[] bytes)
        {
            Bytes = bytes;
        }
    }
}
