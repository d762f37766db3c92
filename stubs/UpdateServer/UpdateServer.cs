// Stand-in for the game's update server: on 127.0.0.1, /def/res_update.php answers from a folder
// of packages (<version>.zip, an optional <version>.full.zip, a file named update_full, and
// url_program.txt for a program update), the packages are served with ranges, and each user-action
// record is printed on a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;

public class UpdateServer
{
    private string m_Folder;
    private HttpListener m_Listener = new HttpListener();

    public static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: UpdateServer PORT PACKAGES_FOLDER");
            return 2;
        }
        new UpdateServer(int.Parse(args[0]), args[1]);
        Console.WriteLine("update server on 127.0.0.1:" + args[0] + " serving " + args[1]);
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    public UpdateServer(int port, string folder)
    {
        m_Folder = folder;
        m_Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        m_Listener.Start();
        Thread thread = new Thread(Serve);
        thread.IsBackground = true;
        thread.Start();
    }

    public void Stop()
    {
        m_Listener.Close();
    }

    private void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = m_Listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(delegate { Answer(context); });
        }
    }

    private void Answer(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string path = request.Url.AbsolutePath;
        try
        {
            if (path == "/def/res_update.php")
            {
                Send(context.Response, 200, Encoding.UTF8.GetBytes(VersionAnswer(request.QueryString["version"], request.Url.Authority)), 0, -1);
            }
            else if (path == "/def/user_action.php")
            {
                Console.WriteLine("user action " + request.QueryString["action"] + " [" + request.QueryString["values"] + "] from " + request.QueryString["device_id"]);
                Send(context.Response, 200, Encoding.UTF8.GetBytes("ok"), 0, -1);
            }
            else
            {
                SendFile(request, context.Response, Path.Combine(m_Folder, Path.GetFileName(path)));
            }
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(path + ": " + e.Message);
            Send(context.Response, 400, Encoding.UTF8.GetBytes(e.Message), 0, -1);
        }
    }

    private static long Number(string version)
    {
        string[] parts = version.Split('.');
        return long.Parse(parts[0]) * 1000000 + long.Parse(parts[1]) * 1000 + long.Parse(parts[2]);
    }

    /// <summary>
    /// The packages newer than the version, as the launcher's RequestVersion reads them.
    /// </summary>
    private string VersionAnswer(string version, string authority)
    {
        Dictionary<string, object> answer = new Dictionary<string, object>();
        answer["update_full"] = File.Exists(Path.Combine(m_Folder, "update_full"));
        if (version == null || !Regex.IsMatch(version, @"^\d+\.\d+\.\d+$"))
        {
            answer["result"] = 1;
            answer["error"] = "invalid version " + version;
            return JsonSerializer.Serialize(answer);
        }
        Dictionary<string, object> packages = new Dictionary<string, object>();
        foreach (string file in Directory.GetFiles(m_Folder, "*.zip"))
        {
            string name = Path.GetFileNameWithoutExtension(file);
            if (Regex.IsMatch(name, @"^\d+\.\d+\.\d+$") && Number(name) > Number(version))
            {
                string full = Path.Combine(m_Folder, name + ".full.zip");
                Dictionary<string, object> package = new Dictionary<string, object>();
                package["version"] = name;
                Describe(package, "update", file, authority);
                Describe(package, "full", File.Exists(full) ? full : file, authority);
                packages[name] = package;
            }
        }
        string program = Path.Combine(m_Folder, "url_program.txt");
        answer["result"] = 0;
        answer["update"] = packages.Count > 0 || File.Exists(program);
        answer["update_program"] = File.Exists(program);
        if (File.Exists(program))
        {
            answer["url_program"] = File.ReadAllText(program).Trim();
        }
        answer["update_packages"] = packages;
        return JsonSerializer.Serialize(answer);
    }

    private static void Describe(Dictionary<string, object> package, string kind, string file, string authority)
    {
        byte[] data = File.ReadAllBytes(file);
        package["size_" + kind] = data.Length;
        package["md5_" + kind] = Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
        package["url_" + kind] = "http://" + authority + "/" + Path.GetFileName(file);
    }

    private static void SendFile(HttpListenerRequest request, HttpListenerResponse response, string path)
    {
        if (!File.Exists(path))
        {
            Send(response, 404, Encoding.UTF8.GetBytes("not found"), 0, -1);
            return;
        }
        byte[] data = File.ReadAllBytes(path);
        string range = request.Headers["Range"];
        if (range == null)
        {
            Send(response, 200, data, 0, -1);
            return;
        }
        Match m = Regex.Match(range, @"^bytes=(\d+)-(\d*)$");
        int begin = int.Parse(m.Groups[1].Value);
        int end = m.Groups[2].Length > 0 ? Math.Min(data.Length - 1, int.Parse(m.Groups[2].Value)) : data.Length - 1;
        if (begin > end)
        {
            response.AddHeader("Content-Range", "bytes */" + data.Length);
            Send(response, 416, new byte[0], 0, -1);
            return;
        }
        response.AddHeader("Content-Range", "bytes " + begin + "-" + end + "/" + data.Length);
        Send(response, 206, data, begin, end - begin + 1);
    }

    private static void Send(HttpListenerResponse response, int status, byte[] data, int offset, int count)
    {
        if (count < 0)
        {
            count = data.Length;
        }
        try
        {
            response.StatusCode = status;
            response.ContentLength64 = count;
            response.OutputStream.Write(data, offset, count);
            response.Close();
        }
        catch (Exception)
        {
            // the client left, or the server stopped, before the answer
        }
    }
}
