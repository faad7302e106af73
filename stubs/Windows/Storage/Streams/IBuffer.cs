// Stand-in for WinRT's Windows.Storage.Streams.IBuffer.
namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
    }
}
