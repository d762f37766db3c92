using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// An HTTP/1.1 GET over a socket for GTFileDownloader: it asks for a range, keeps the response's
/// header lines as they came, and reads the body a buffer at a time. Every call returns at once
/// and answers through its callbacks. Redirects are left to the caller.
/// </summary>
public class GTHttpWebRequest
{
    public delegate void AsyncCallback(AsyncResult result);

    public class AsyncResult
    {
        private object m_AsyncState;

        public AsyncResult(object state)
        {
            m_AsyncState = state;
        }

        public object AsyncState
        {
            get { return m_AsyncState; }
        }
    }

    private Uri m_Uri;
    private string m_Range;
    private Socket m_Socket;
    private string m_Header;
    private byte[] m_Body;
    private int m_BodyOffset;
    private int m_BodyCount;
    private long m_BodyLeft = -1;
    private int m_BytesRead;

    public GTHttpWebRequest(string url)
    {
        m_Uri = new Uri(url);
    }

    public void AddRange(int begin, int end)
    {
        m_Range = "bytes=" + begin + "-" + end;
    }

    public void BeginGetResponse(object state, AsyncCallback onResponse, AsyncCallback onError)
    {
        Begin(state, delegate
        {
            m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            m_Socket.Connect(m_Uri.Host, m_Uri.Port);
            string request = "GET " + m_Uri.PathAndQuery + " HTTP/1.1\r\nHost: " + m_Uri.Authority + "\r\n"
                + (m_Range == null ? "" : "Range: " + m_Range + "\r\n") + "Connection: close\r\n\r\n";
            m_Socket.Send(Encoding.ASCII.GetBytes(request));
            ReadHeader();
        }, onResponse, onError);
    }

    /// <summary>
    /// Does the work on a pool thread, then calls onDone, or onError where the work fails.
    /// </summary>
    private void Begin(object state, ThreadStart work, AsyncCallback onDone, AsyncCallback onError)
    {
        AsyncResult result = new AsyncResult(state);
        ThreadPool.QueueUserWorkItem(delegate
        {
            try
            {
                work();
            }
            catch (Exception e)
            {
                GTDebug.LogError("GTHttpWebRequest error:" + e.Message);
                onError(result);
                return;
            }
            onDone(result);
        });
    }

    /// <summary>
    /// Reads up to the blank line after the headers; what came after it is the body's start.
    /// </summary>
    private void ReadHeader()
    {
        byte[] buffer = new byte[4096];
        int count = 0;
        int end = -1;
        while (end < 0)
        {
            if (count == buffer.Length)
            {
                Array.Resize(ref buffer, buffer.Length * 2);
            }
            int read = m_Socket.Receive(buffer, count, buffer.Length - count, SocketFlags.None);
            if (read == 0)
            {
                throw new Exception("connection closed before the headers ended");
            }
            count += read;
            end = Encoding.ASCII.GetString(buffer, 0, count).IndexOf("\r\n\r\n");
        }
        m_Header = Encoding.ASCII.GetString(buffer, 0, end);
        m_Body = buffer;
        m_BodyOffset = end + 4;
        m_BodyCount = count - m_BodyOffset;
        string length = GetResponseHeader("Content-Length");
        if (length != null)
        {
            m_BodyLeft = long.Parse(length.Substring(length.IndexOf(':') + 1).Trim());
        }
    }

    /// <summary>
    /// The whole header line, for example "Content-Range: bytes 0-99/100", or null.
    /// </summary>
    public string GetResponseHeader(string name)
    {
        foreach (string line in m_Header.Split(new string[] { "\r\n" }, StringSplitOptions.None))
        {
            if (line.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase))
            {
                return line;
            }
        }
        return null;
    }

    /// <summary>
    /// The status line and the headers.
    /// </summary>
    public string EndGetResponse()
    {
        return m_Header;
    }

    public void BeginReadStream(byte[] buffer, int offset, int count, object state, AsyncCallback onRead, AsyncCallback onError)
    {
        Begin(state, delegate
        {
            if (m_BodyLeft >= 0 && count > m_BodyLeft)
            {
                count = (int)m_BodyLeft;
            }
            if (m_BodyCount > 0)
            {
                m_BytesRead = Math.Min(count, m_BodyCount);
                Array.Copy(m_Body, m_BodyOffset, buffer, offset, m_BytesRead);
                m_BodyOffset += m_BytesRead;
                m_BodyCount -= m_BytesRead;
            }
            else
            {
                m_BytesRead = count == 0 ? 0 : m_Socket.Receive(buffer, offset, count, SocketFlags.None);
            }
            if (m_BodyLeft >= 0)
            {
                m_BodyLeft -= m_BytesRead;
            }
        }, onRead, onError);
    }

    /// <summary>
    /// How many bytes the last read put into the buffer; 0 at the body's end.
    /// </summary>
    public int EndReadStream()
    {
        return m_BytesRead;
    }

    public void Close()
    {
        if (m_Socket != null)
        {
            m_Socket.Close();
            m_Socket = null;
        }
    }
}
