/*
 * Drives the example updater as a separate dotnet process per run, feeding Enter presses on
 * standard input and checking its exit code, its standard output and the files it leaves in a
 * temporary data folder. Each test gets its own temp folder with packages, data and assets
 * subfolders. The constructor seeds the assets and starts an UpdateServer that serves the packages
 * folder on a free port. Cases that need other answers call Scripted before Run, which points
 * m_Address at a listener of the test's own and records every request path. Dispose stops both
 * servers and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;

/// <summary>
/// The updater scene as the example starts it, a process a run, on the update server stand-in or
/// on a server of the test's own where a case needs an answer that the stand-in doesn't give.
/// </summary>
public class UpdaterTests : IDisposable
{
    /// <summary>
    /// The answer after a failure, so the retry finds nothing to download and the level loads.
    /// </summary>
    private const string NoUpdate = "{\"result\":0,\"update\":false}";
    /// <summary>
    /// Field initializers run before the constructor body, so the folder exists when the subfolders
    /// are made under it.
    /// </summary>
    private string m_Folder = Directory.CreateTempSubdirectory().FullName;
    private string m_Packages;
    private string m_Data;
    private string m_Assets;
    private UpdateServer m_Server;
    private string m_Address;
    private HttpListener m_Scripted;
    /// <summary>
    /// Filled by the listener's thread-pool worker under a lock and read by the test after Run
    /// returns.
    /// </summary>
    private List<string> m_Requests = new List<string>();

    public UpdaterTests()
    {
        m_Packages = Directory.CreateDirectory(m_Folder + "/packages").FullName;
        m_Data = Directory.CreateDirectory(m_Folder + "/data").FullName;
        // The assets hold db/a.txt, bin/code.so and packVersion; the first test checks that only
        // db reaches the data folder.
        m_Assets = m_Folder + "/assets";
        Directory.CreateDirectory(m_Assets + "/db");
        Directory.CreateDirectory(m_Assets + "/bin");
        File.WriteAllText(m_Assets + "/db/a.txt", "a");
        File.WriteAllText(m_Assets + "/bin/code.so", "bin");
        File.WriteAllText(m_Assets + "/packVersion", "1");
        // The port is picked before the server binds it, and the same number goes into m_Address.
        int port = DownloaderTests.FreePort();
        m_Server = new UpdateServer(port, m_Packages);
        m_Address = "127.0.0.1:" + port;
    }

    public void Dispose()
    {
        // Stops the server before the folder it serves from is deleted.
        m_Server.Stop();
        if (m_Scripted != null)
        {
            m_Scripted.Close();
        }
        Directory.Delete(m_Folder, true);
    }

    /// <summary>
    /// Writes a new archive with one entry holding the text; the inner writer is disposed first, so
    /// the entry is flushed before the archive is closed.
    /// </summary>
    private static void Zip(string path, string entry, string text)
    {
        using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
        using (StreamWriter writer = new StreamWriter(zip.CreateEntry(entry).Open()))
        {
            writer.Write(text);
        }
    }

    /// <summary>
    /// Answers the version requests in turn (the last one again after that) and keeps every request.
    /// </summary>
    private void Scripted(params string[] answers)
    {
        // Overwrites m_Address, so this must run before Run; the UpdateServer keeps running but is
        // no longer asked.
        int port = DownloaderTests.FreePort();
        m_Scripted = new HttpListener();
        m_Scripted.Prefixes.Add("http://127.0.0.1:" + port + "/");
        m_Scripted.Start();
        m_Address = "127.0.0.1:" + port;
        ThreadPool.QueueUserWorkItem(delegate
        {
            int asked = 0;
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    // Blocks until a request arrives; once Dispose closes the listener this throws
                    // and the worker ends.
                    context = m_Scripted.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                lock (m_Requests)
                {
                    m_Requests.Add(context.Request.Url.PathAndQuery);
                }
                bool version = context.Request.Url.AbsolutePath == "/def/res_update.php";
                // Only version requests use the answers, and Math.Min holds the index at the last
                // one: with two answers, requests one, two and three get answers 0, 1 and 1. Any
                // other path, such as user_action.php, gets "ok".
                byte[] body = Encoding.UTF8.GetBytes(version ? answers[Math.Min(asked++, answers.Length - 1)] : "ok");
                try
                {
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    // the example ended, or the test stopped, before the answer to a user action
                }
            }
        });
    }

    /// <summary>
    /// Runs the example with the input as the user's Enter presses; returns its exit code.
    /// </summary>
    private int Run(string input, out string output, params string[] options)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet");
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
        // Default options come first and the test's own options are appended after them.
        foreach (string arg in new[] { "--server", m_Address, "--data", m_Data, "--assets", m_Assets })
        {
            start.ArgumentList.Add(arg);
        }
        foreach (string arg in options)
        {
            start.ArgumentList.Add(arg);
        }
        start.RedirectStandardInput = start.RedirectStandardOutput = start.RedirectStandardError = true;
        using (Process process = Process.Start(start))
        {
            // Both output streams are read asynchronously before the input is written, so the
            // child never stalls on a full pipe; standard error is only drained.
            System.Threading.Tasks.Task<string> read = process.StandardOutput.ReadToEndAsync();
            process.StandardError.ReadToEndAsync();
            process.StandardInput.Write(input);
            // Closing standard input gives the example end of input once the Enter presses are
            // used up.
            process.StandardInput.Close();
            // Allows 60 seconds, then kills the process; the second wait lets a killed process
            // finish, so ExitCode can be read.
            if (!process.WaitForExit(60000))
            {
                process.Kill();
            }
            process.WaitForExit();
            output = read.Result;
            return process.ExitCode;
        }
    }

    [Fact]
    public void FirstRunUnpacksThePackagesAssetsThenFindsNoUpdate()
    {
        string output;
        // Empty input is enough, because with no update nothing asks for Enter.
        Assert.Equal(0, Run("", out output));
        Assert.EndsWith("level loaded: defenders\n", output);
        Assert.Equal("a", File.ReadAllText(m_Data + "/db/a.txt"));
        Assert.False(Directory.Exists(m_Data + "/bin") || File.Exists(m_Data + "/packVersion") || Directory.Exists(m_Data + "/InterAssetBundles"));
        // 1.7.8 is the starting version that the other tests' requests and package names build on.
        Assert.Equal("1.7.8", File.ReadAllText(m_Data + "/res_version.txt"));
    }

    [Fact]
    public void UpdateDownloadsAndUnpacksEachNewerPackageThenTheNextRunGoesStraightOn()
    {
        // Two packages newer than 1.7.8; the single Enter accepts the update prompt, and both are
        // unpacked in version order.
        Zip(m_Packages + "/1.7.9.zip", "one.txt", "1");
        Zip(m_Packages + "/1.8.0.zip", "ui/two.txt", "2");
        string output;
        Assert.Equal(0, Run("\n", out output));
        Assert.Contains("[label_1] 最新版本：1.8.0", output);
        Assert.Contains("press Enter", output);
        Assert.Equal("1", File.ReadAllText(m_Data + "/one.txt"));
        Assert.Equal("2", File.ReadAllText(m_Data + "/ui/two.txt"));
        Assert.Equal("1.8.0", File.ReadAllText(m_Data + "/res_version.txt"));
        Assert.Empty(Directory.GetFiles(m_Data, "*.zip"));

        // The second run already has 1.8.0, so it does not prompt.
        Assert.Equal(0, Run("", out output));
        Assert.DoesNotContain("press Enter", output);
    }

    [Fact]
    public void FullPackagesReplaceTheUpdateOnesWhereTheServerSaysSo()
    {
        Zip(m_Packages + "/1.7.9.zip", "one.txt", "update");
        Zip(m_Packages + "/1.7.9.full.zip", "one.txt", "full");
        // The update_full marker makes the server offer the full package, and the test checks that
        // it replaces the update one and that old.pak is removed.
        File.WriteAllText(m_Packages + "/update_full", "");
        File.WriteAllText(m_Data + "/res_version.txt", "1.7.8");
        File.WriteAllText(m_Data + "/old.pak", "");
        string output;
        Assert.Equal(0, Run("\n", out output));
        Assert.Equal("full", File.ReadAllText(m_Data + "/one.txt"));
        Assert.False(File.Exists(m_Data + "/old.pak"));
    }

    [Fact]
    public void ProgramUpdateOpensItsUrl()
    {
        File.WriteAllText(m_Packages + "/url_program.txt", "market://details?id=game");
        string output;
        // Opening the program URL ends the run with exit code 1.
        Assert.Equal(1, Run("\n", out output));
        Assert.Contains("[label_3] 发现新的客户端版本", output);
        Assert.EndsWith("opened market://details?id=game\n", output);
    }

    [Fact]
    public void ServerErrorShowsTheRetryDialogAndItsButtonAsksAgain()
    {
        // The first version answer is an error and the second is NoUpdate; the Enter press hits
        // the retry button, so there are exactly two version requests.
        Scripted("{\"result\":1,\"error\":\"busy\"}", NoUpdate);
        string output;
        Assert.Equal(0, Run("\n", out output));
        Assert.Contains("[label_3] 连接服务器失败，请重试。", output);
        Assert.Contains("[label_button_beauty] 重试", output);
        Assert.Equal(2, m_Requests.FindAll(r => r.StartsWith("/def/res_update.php?")).Count);
        Assert.EndsWith("level loaded: defenders\n", output);
    }

    [Fact]
    public void BadAnswerShowsTheRetryDialogAndItsButtonAsksAgain()
    {
        Scripted("<html>busy</html>", NoUpdate);
        string output;
        // With English as the language the dialog text changes, and the requests must carry
        // version=1.7.8 plus a GameBegin user action.
        Assert.Equal(0, Run("\n", out output, "--language", "English"));
        Assert.Contains("[label_3] Could not reach the update server, please retry.", output);
        Assert.Equal(2, m_Requests.FindAll(r => r.StartsWith("/def/res_update.php?version=1.7.8&")).Count);
        Assert.Contains(m_Requests, r => r.StartsWith("/def/user_action.php?") && r.Contains("action=GameBegin&values=1.7.8"));
    }

    [Fact]
    public void DownloadErrorShowsTheRetryDialogAndItsButtonDownloadsAgain()
    {
        // The package URL points at a free port with no listener, so every download fails.
        Scripted("{\"result\":0,\"update\":true,\"update_program\":false,\"update_packages\":{\"1.7.9\":{\"version\":\"1.7.9\","
            + "\"size_update\":10,\"md5_update\":\"0\",\"url_update\":\"http://127.0.0.1:" + DownloaderTests.FreePort() + "/1.7.9.zip\"}}}");
        string output;
        // Two Enters: one accepts the update and one retries; the example then exits with 1.
        Assert.Equal(1, Run("\n\n", out output));
        Assert.Contains("[label_3] 下载失败，请检查网络后重试。", output);
        // The update, the retry, then the retry dialog again once the input has run out.
        Assert.Equal(3, output.Split("press Enter").Length - 1);
    }

    [Fact]
    public void PackageThatCantBeUnpackedIsKeptAndNotCountedAsApplied()
    {
        // The package is not a zip, so unpacking fails, the file stays in data and res_version
        // stays 1.7.8.
        File.WriteAllText(m_Packages + "/1.7.9.zip", "not a zip");
        string output;
        Assert.Equal(1, Run("\n\n", out output));
        Assert.Contains("[label_3] 下载失败，请检查网络后重试。", output);
        Assert.Equal(3, output.Split("press Enter").Length - 1);
        Assert.Equal("1.7.8", File.ReadAllText(m_Data + "/res_version.txt"));
        Assert.True(File.Exists(m_Data + "/1.7.9.zip"));
    }

    [Fact]
    public void NoUsableSpaceShowsADialogWhoseButtonQuits()
    {
        File.WriteAllBytes(m_Assets + "/big.dat", new byte[65536]);
        // Writes to /dev/full fail for lack of space, so copying the 64 KiB asset there cannot
        // finish.
        File.CreateSymbolicLink(m_Data + "/big.dat", "/dev/full");
        string output;
        Assert.Equal(1, Run("\n", out output));
        Assert.Contains("[label_3] 存储空间不足，请清理后重新进入游戏。", output);
        Assert.EndsWith("the app quit\n", output);
    }

    [Fact]
    public void NoDataFolderShowsTheDevicesDialogThenExits()
    {
        string output;
        // An empty --data value follows the default one.
        Assert.Equal(1, Run("", out output, "--data", ""));
        Assert.Contains("[dialog]  检测不到SD卡", output);
        Assert.EndsWith("the app quit\n", output);
    }

    [Fact]
    public void ExpansionFileAskedForByTheLicenceKeyIsFoundThenTheUpdateGoesOn()
    {
        Directory.CreateDirectory(m_Folder + "/obb");
        // The expansion file placed in the obb folder that the example is pointed at with --obb.
        File.WriteAllText(m_Folder + "/obb/main.1.game.obb", "");
        string output;
        Assert.Equal(0, Run("", out output, "--lvl", "licence-key", "--obb", m_Folder + "/obb"));
        Assert.Contains("The obb ressource download end!!!", output);
    }

    [Fact]
    public void ConvertVersionWeighsEachPart()
    {
        // Each part weighs a thousand times the next: 1.7.8 gives 1×1000000 + 7×1000 + 8 =
        // 1007008.
        Assert.Equal(1007008, GTLogoAndUpdater.ConvertVersion("1.7.8"));
        // 1.10.0 gives 1010000 and 1.9.99 gives 1009099, so the numeric weights order the versions
        // correctly, unlike a string comparison.
        Assert.True(GTLogoAndUpdater.ConvertVersion("1.10.0") > GTLogoAndUpdater.ConvertVersion("1.9.99"));
    }

    [Fact]
    public void HttpGetReturnsTheBodyOrTheError()
    {
        string error;
        Assert.Contains("\"result\":0", GTLogoAndUpdater.HttpGet("http://" + m_Address + "/def/res_update.php?version=1.7.8", out error));
        Assert.Null(error);
        // Nothing listens on a fresh free port, so the call returns an empty string and sets
        // error.
        Assert.Equal(string.Empty, GTLogoAndUpdater.HttpGet("http://127.0.0.1:" + DownloaderTests.FreePort() + "/", out error));
        Assert.NotNull(error);
    }
}
