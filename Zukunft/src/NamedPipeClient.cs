/*
 * Exchanges text messages with a pipe server on the local machine, framing each as a two-byte
 * big-endian length followed by UTF-16 bytes. Connect must run before sending or reading, and it
 * blocks until the server accepts. SendMessage and ReadMessage each wrap the shared stream in a
 * StreamString, which does the framing. Failures are printed, not thrown; a failed read returns an
 * empty string.
 */
using System;
using System.Buffers.Text;
using System.IO;
using System.IO.Pipes;
using System.Security.Cryptography;
using System.Text;

public class NamedPipeClient
{
    private string pipeName;
    private PipeDirection direction;
    public NamedPipeClientStream client;

    public bool isConnected
    {
        get
        {
            return client != null && client.IsConnected;
        }
    }
    public NamedPipeClient(string pipeName, PipeDirection direction)
    {
        this.pipeName = pipeName;
        this.direction = direction;
    }

    public void Connect()
    {
        // The "." server name means the local machine; Connect without a timeout waits until the
        // pipe exists.
        client = new NamedPipeClientStream(".", this.pipeName, this.direction);
        Console.WriteLine($"{pipeName}:Connecting to server...\n");
        client.Connect();
        Console.WriteLine($"{pipeName}:Connect successfully\n");
    }

    public void Disconnect()
    {
        client.Dispose();
    }

    public void SendMessage(string message)
    {
        // Events come from several threads; one frame is written at a time.
        lock (this)
        try
        {
            StreamString streamString = new StreamString(client);
            streamString.WriteString(message);
        }
        catch
        {
            Console.WriteLine("SendMessage Error");
        }
    }

    /// <summary>
    /// A zero-length frame and end of stream both come back as an empty string.
    /// </summary>
    public string ReadMessage()
    {
        try
        {
            StreamString streamString = new StreamString(client);
            return streamString.ReadString();
        }
        catch (Exception ex)
        {
            Console.WriteLine("ReadMessage Error:" + ex.Message);
            return string.Empty;
        }
    }

    private class StreamString
    {
        private Stream ioStream;
        private UnicodeEncoding streamEncoding;

        public StreamString(Stream ioStream)
        {
            this.ioStream = ioStream;
            streamEncoding = new UnicodeEncoding();
        }

        public string ReadString()
        {
            // Bytes 0x01 then 0x2C give 1*256 + 44 = 300. At end of stream ReadByte returns -1,
            // which makes len negative.
            int len = ioStream.ReadByte() * 256;
            len += ioStream.ReadByte();
            if (len > 0)
            {
                Console.WriteLine("Read Length:" + len);
                var outBuffer = new byte[len];
                // A long message may arrive in several pieces, so reading waits for all of it.
                ioStream.ReadExactly(outBuffer, 0, len);
                return streamEncoding.GetString(outBuffer);
            }
            else
            {
                // End of stream: the server closed the pipe, so it is released and isConnected
                // turns false.
                if (len < 0) ioStream.Dispose();
                return string.Empty;
            }

        }

        public int WriteString(string outString)
        {
            // UnicodeEncoding writes two bytes per basic character, so "Hi" becomes 4 bytes,
            // framed as 0x00 0x04 and then the payload.
            byte[] outBuffer = streamEncoding.GetBytes(outString);
            int len = outBuffer.Length;
            // Two header bytes can hold at most 65535, so any longer payload is cut to that
            // length.
            if (len > UInt16.MaxValue)
            {
                len = UInt16.MaxValue;
            }
            ioStream.WriteByte((byte)(len / 256));
            ioStream.WriteByte((byte)(len & 255));
            ioStream.Write(outBuffer, 0, len);
            ioStream.Flush();
            return outBuffer.Length + 2;
        }
    }
}
