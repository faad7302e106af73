/*
 * Runs a single-instance, two-way named pipe and exchanges length-prefixed UTF-16 strings over it.
 * OpenNamedPipeServer creates the pipe, waits for a client asynchronously and raises OnConnected
 * from the wait's callback. SendMessage and ReadMessage wrap the stream in StreamString on each
 * call and report failure as false instead of throwing. CloseNamedPipeServer closes and drops the
 * stream, which turns IsConnected false.
 */
using System;
using System.IO.Pipes;
using System.Text;
using System.IO;
using CustomLog;

class NamedPipeServer
{
    private NamedPipeServerStream server;
    private StreamString serverStream;

    public string pipeName { get; private set; }
    public bool IsConnected { get { return server != null && server.IsConnected; } }

    public event Action OnConnected;

    public NamedPipeServer(string pipeName)
    {
        this.pipeName = pipeName;
    }


    //////// Create Server and get connection ////////
    public void OpenNamedPipeServer()
    {
        try
        {
            server = new NamedPipeServerStream(pipeName, PipeDirection.InOut, maxNumberOfServerInstances: 1);
            Console.WriteLine("Waiting for connection");

            // The stream itself is passed as the async state, so the callback ends the wait on the
            // stream that started it even if the field changes in the meantime.
            server.BeginWaitForConnection((IAsyncResult result) =>
            {
                try
                {
                    // Ending the wait marks the pipe connected; it throws when the pipe was closed
                    // before a client came.
                    ((NamedPipeServerStream)result.AsyncState).EndWaitForConnection(result);
                    OnConnected?.Invoke();
                }
                catch (Exception e)
                {
                    LoggerEx.LogInfo("OpenNamedPipeServer error:" + e.Message);
                }
            }, server);
        }
        catch (Exception e)
        {
            LoggerEx.LogInfo("OpenNamedPipeServer error:" + e.Message);
        }
    }


    //////// Close Server ////////
    public void CloseNamedPipeServer()
    {
        if (server != null)
        {
            server.Close();
            server = null;
        }
    }

    public bool SendMessage(string message)
    {
        try
        {
            // A null or closed server makes the write throw, and the catch turns that into false.
            serverStream = new StreamString(server);
            serverStream.WriteString(message);
            return true;
        }
        catch (Exception e)
        {
            Console.WriteLine("SendMessage Error:" + e.Message);
            return false;
        }
    }

    public bool ReadMessage(out string message)
    {
        try
        {
            serverStream = new StreamString(server);
            message = serverStream.ReadString();
            return true;
        }
        catch (Exception e)
        {
            Console.WriteLine("ReadMessage Error:" + e.Message);
            message = string.Empty;
            return false;
        }
    }

    // Defines the data protocol for reading and writing strings on our stream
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
            // The header is two bytes, high byte first: 0x01 0x02 gives 1*256 + 2 = 258. At end of
            // stream both reads return -1, so len becomes -257, creating the buffer throws, and
            // ReadMessage returns false.
            int len = ioStream.ReadByte() * 256;
            len += ioStream.ReadByte();
            var inBuffer = new byte[len];
            // A single Read may return fewer bytes than len, so reading goes on until the whole
            // message is in or the stream ends.
            for (int read = 0, n = 1; read < len && n > 0; read += n)
            {
                n = ioStream.Read(inBuffer, read, len - read);
            }

            return streamEncoding.GetString(inBuffer);
        }

        public int WriteString(string outString)
        {
            // The string is encoded as UTF-16, so 'hi' is 4 bytes. It is sent as 0x00 0x04
            // followed by the payload, 6 bytes in all.
            var outBuffer = streamEncoding.GetBytes(outString);
            var len = outBuffer.Length;
            if (len > UInt16.MaxValue)
            {
                // Payloads over 65535 bytes are cut so their length fits the two-byte header. The
                // return value still counts the full encoded length plus 2.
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
