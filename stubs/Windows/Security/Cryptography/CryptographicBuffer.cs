// Stand-in for WinRT's Windows.Security.Cryptography.CryptographicBuffer.
using Windows.Storage.Streams;

namespace Windows.Security.Cryptography
{
    public static class CryptographicBuffer
    {
        public static void CopyToByteArray(IBuffer buffer, out byte[] value)
        {
            // This stub casts to its own Buffer, so any other IBuffer throws here, while WinRT
            // copies from any buffer.
            value = (byte[])((Buffer)buffer).Bytes.Clone();
        }
    }
}
