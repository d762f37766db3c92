/*
 * Tests GTFileDownloader against a live UpdateServer on a free loopback port that serves 10000
 * seeded random bytes as 1.7.9.zip. Each test gets its own temporary folder, which Dispose deletes
 * after stopping the server. The Download helper blocks until the finish or error callback fires,
 * for at most ten seconds, and records each progress size so the tests can check resuming.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;

public class DownloaderTests : IDisposable
{
    private string m_Folder = Directory.CreateTempSubdirectory().FullName;
    private UpdateServer m_Server;
    private string m_Url;
    private byte[] m_Data = new byte[10000];
    private string m_Md5;
    private string m_Path;
    private List<int> m_Progress = new List<int>();

    public DownloaderTests()
    {
        // A fixed seed gives the same bytes, and so the same MD5, on every run.
        new Random(1).NextBytes(m_Data);
        Directory.CreateDirectory(m_Folder + "/packages");
        File.WriteAllBytes(m_Folder + "/packages/1.7.9.zip", m_Data);
        m_Md5 = Convert.ToHexString(MD5.HashData(m_Data)).ToLowerInvariant();
        int port = FreePort();
        m_Server = new UpdateServer(port, m_Folder + "/packages");
        m_Url = "http://127.0.0.1:" + port + "/1.7.9.zip";
        m_Path = m_Folder + "/data/1.7.9.zip";
    }

    public void Dispose()
    {
        m_Server.Stop();
        Directory.Delete(m_Folder, true);
    }

    /// <summary>
    /// Binding port 0 lets the system choose a free port, which is released at once; the tests also
    /// use such a port as an address where nothing listens.
    /// </summary>
    public static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// "done" or "error", once the downloader calls back.
    /// </summary>
    private string Download(string url)
    {
        string result = null;
        ManualResetEvent called = new ManualResetEvent(false);
        // The MD5 is passed in upper case, while Md5File is compared below with the lower-case
        // form.
        GTFileDownloader.DonwloadFileToPath(url, m_Path, m_Data.Length, m_Md5.ToUpperInvariant(),
            delegate(GTFileDownloader.FileInfos info) { lock (m_Progress) { m_Progress.Add(info.size_wrote); } },
            delegate { result = "done"; called.Set(); },
            delegate { result = "error"; called.Set(); });
        Assert.True(called.WaitOne(10000));
        return result;
    }

    [Fact]
    public void DownloadsTheWholeFileAndChecksItsMd5()
    {
        Assert.Equal("done", Download(m_Url));
        Assert.Equal(m_Data, File.ReadAllBytes(m_Path));
        Assert.Equal(m_Md5, GTFileDownloader.Md5File(m_Path));
        Assert.Single(Directory.GetFiles(m_Folder + "/data"));
    }

    [Fact]
    public void ResumesFromThePartialTempAskingOnlyForTheRest()
    {
        Directory.CreateDirectory(m_Folder + "/data");
        // The temp file is named by the MD5 as the caller gives it.
        File.WriteAllBytes(m_Folder + "/data/" + m_Md5.ToUpperInvariant() + ".temp", m_Data[..6000]);
        Assert.Equal("done", Download(m_Url));
        Assert.Equal(m_Data, File.ReadAllBytes(m_Path));
        // A first progress size above 6000 shows the download started after the 6000 bytes already
        // in the temp file.
        Assert.True(m_Progress[0] > 6000 && m_Progress.TrueForAll(size => size <= m_Data.Length));
    }

    [Fact]
    public void FileWithTheRightMd5CompletesAtOnceAndAWrongOneIsFetchedAgain()
    {
        Assert.Equal("done", Download(m_Url));
        string refused = "http://127.0.0.1:" + FreePort() + "/1.7.9.zip";
        // Nothing listens at the refused address, so "done" here can only come from the file
        // already on disk matching the MD5.
        Assert.Equal("done", Download(refused));
        File.WriteAllText(m_Path, "stale");
        // A file with the wrong MD5 forces a fetch, which the refused address cannot serve.
        Assert.Equal("error", Download(refused));
        Assert.Equal("done", Download(m_Url));
        Assert.Equal(m_Data, File.ReadAllBytes(m_Path));
    }

    [Fact]
    public void FollowsARedirect()
    {
        TcpListener redirect = new TcpListener(IPAddress.Loopback, 0);
        redirect.Start();
        ThreadPool.QueueUserWorkItem(delegate
        {
            using (TcpClient client = redirect.AcceptTcpClient())
            {
                // The request is read once, up to 4096 bytes, before the 302 answer that points at
                // the real package.
                client.GetStream().Read(new byte[4096], 0, 4096);
                byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 302 Found\r\nLocation: " + m_Url + "\r\nContent-Length: 0\r\n\r\n");
                client.GetStream().Write(answer, 0, answer.Length);
            }
        });
        Assert.Equal("done", Download("http://127.0.0.1:" + ((IPEndPoint)redirect.LocalEndpoint).Port + "/moved.zip"));
        redirect.Stop();
        Assert.Equal(m_Data, File.ReadAllBytes(m_Path));
    }
}
