// The engine's part for the updater scene: makes the app package that the device has installed,
// builds the scene's objects, adds GTLogoAndUpdater and runs frames until a level is loaded or the
// app ends. The active labels are printed when they change; while the dialog shows, Enter presses
// its button. Exits 0 when "defenders" is loaded, else 1.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;
using UnityEngine;

public class Example
{
    /// <summary>
    /// Options from the command line, keyed by name without its leading dashes; a name given twice
    /// keeps its last value.
    /// </summary>
    private static Dictionary<string, string> s_Options = new Dictionary<string, string>();

    private static string Option(string name, string otherwise)
    {
        string value;
        return s_Options.TryGetValue(name, out value) ? value : otherwise;
    }

    public static int Main(string[] args)
    {
        // Arguments are read in pairs while a value follows the name, so an odd last argument is
        // dropped: "--server h:1 --data d --net" sets server and data only. TrimStart removes
        // every leading dash, so "-net" and "--net" are the same key.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            s_Options[args[i].TrimStart('-')] = args[i + 1];
        }
        // Server and data are required; the other options fall back to the defaults below.
        if (!s_Options.ContainsKey("server") || !s_Options.ContainsKey("data"))
        {
            Console.Error.WriteLine("usage: Example --server HOST:PORT --data DATA_FOLDER [--assets FOLDER] [--version 1.7.8]"
                + " [--app-version V] [--channel C] [--language Chinese|English] [--net 0|1|2] [--lvl LICENCE_KEY] [--obb FOLDER]");
            return 2;
        }
        // The stubs read these settings when the launcher calls them, so they are set before the
        // scene is built.
        ZSInterface.server = Option("server", null);
        ZSInterface.gameVersion = Option("version", "1.7.8");
        ZSInterface.appVersion = Option("app-version", string.Empty);
        ZSInterface.channel = Option("channel", string.Empty);
        ZSInterface.licenceKey = Option("lvl", string.Empty);
        GooglePlayDownloader.expansionFolder = Option("obb", null);
        // Defaults to 1, which the activity stub reports as Wi-Fi; a value that is not a number
        // makes int.Parse throw before anything runs.
        UnityPlayer.currentActivity.netState = int.Parse(Option("net", "1"));
        Language.languageName = Option("language", Language.languageName);

        // The package lives in the temp folder under the process id, so each run has its own file.
        string package = Path.Combine(Path.GetTempPath(), "launcher-" + Environment.ProcessId + ".apk");
        MakePackage(package, Option("assets", null));
        Application.dataPath = package;
        Application.streamingAssetsPath = "jar:file://" + package + "!/assets";
        Application.persistentDataPath = Option("data", null);
        // The engine makes the player's data folder before any script runs.
        if (Application.persistentDataPath != string.Empty)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
        }
        Screen.width = 1136;
        Screen.height = 640;
        // The finally block deletes the package whether Run returns its exit code or throws.
        try
        {
            return Run();
        }
        finally
        {
            File.Delete(package);
        }
    }

    private static void MakePackage(string path, string assets)
    {
        using (ZipArchive apk = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            // The bundle is a zip written into the entry's stream; its using block ends before the
            // outer archive closes, so its entries are complete inside the package.
            // Localization.txt comes from the program's own folder.
            using (ZipArchive bundle = new ZipArchive(apk.CreateEntry("assets/InterAssetBundles/Android/3d8d32f52957c85c3365ec4da9c587df").Open(), ZipArchiveMode.Create))
            {
                bundle.CreateEntryFromFile(Path.Combine(AppContext.BaseDirectory, "Localization.txt"), "Localization.txt");
            }
            if (assets != null)
            {
                foreach (string file in Directory.GetFiles(assets, "*", SearchOption.AllDirectories))
                {
                    apk.CreateEntryFromFile(file, "assets/" + Path.GetRelativePath(assets, file).Replace('\\', '/'));
                }
            }
        }
    }

    /// <summary>
    /// Makes a named child of parent with the given components and returns it.
    /// </summary>
    private static GameObject Node(Transform parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    private static int Run()
    {
        GameObject root = new GameObject("launcher");
        Transform camera = Node(root.transform, "Camera", typeof(Camera)).transform;
        Node(Node(camera, "logo").transform, "cover", typeof(UITexture));
        GameObject update = Node(camera, "update");
        // The update, dialog and progress nodes start inactive; GetComponentsInChildren(false)
        // skips inactive objects, so their labels print only once the updater activates them.
        update.SetActive(false);
        foreach (string name in new string[] { "cover", "bg" })
        {
            Node(update.transform, name, typeof(UITexture));
        }
        Node(update.transform, "label_state", typeof(UILabel));
        GameObject dialog = Node(update.transform, "dialog");
        dialog.SetActive(false);
        foreach (string name in new string[] { "label_0", "label_1", "label_2", "label_3", "label_button_beauty" })
        {
            Node(dialog.transform, name, typeof(UILabel));
        }
        // The dispatcher is given the method names to send and the root, which gets
        // GTLogoAndUpdater below, as its receiver.
        GameObject button = Node(dialog.transform, "button", typeof(UITexture), typeof(GTUIEventDispatcher));
        GTUIEventDispatcher dispatcher = button.GetComponent<GTUIEventDispatcher>();
        dispatcher.onClick = "OnClickButton";
        dispatcher.onPress = "OnPressButton";
        dispatcher.normal_receiver = root;
        GameObject progress = Node(update.transform, "progress");
        progress.SetActive(false);
        foreach (string name in new string[] { "progress", "bg", "poly", "malaysia_chinese_progress", "malaysia_chinese_bg", "malaysia_english_progress", "malaysia_english_bg" })
        {
            Node(progress.transform, name, typeof(UITexture)).GetComponent<UITexture>().width = 600;
        }
        foreach (string name in new string[] { "label_ver_progress", "label_ver_0", "label_ver_1" })
        {
            Node(progress.transform, name, typeof(UILabel));
        }
        // The updater is added last, once every node it may look for exists.
        root.AddComponent<GTLogoAndUpdater>();

        string screen = string.Empty;
        int dialogFrames = 0;
        while (true)
        {
            // A level loaded in this frame ends the run before the screen is printed: "defenders"
            // gives 0, any other level 1.
            EngineHost.Frame();
            if (Application.loadedLevelName != null)
            {
                Console.WriteLine("level loaded: " + Application.loadedLevelName);
                return Application.loadedLevelName == "defenders" ? 0 : 1;
            }
            string shown = string.Empty;
            // Each active label with text adds a line such as "  [label_state] text"; the block
            // prints only when it differs from the last one.
            foreach (UILabel label in root.GetComponentsInChildren<UILabel>(false))
            {
                if (!string.IsNullOrEmpty(label.text))
                {
                    shown += "  [" + label.name + "] " + label.text + "\n";
                }
            }
            if (shown != screen)
            {
                screen = shown;
                Console.Write("screen:\n" + shown);
            }
            if (EngineHost.quit || EngineHost.openedURL != null)
            {
                Console.WriteLine(EngineHost.quit ? "the app quit" : "opened " + EngineHost.openedURL);
                return 1;
            }
            // The button's dispatcher starts a frame after the dialog shows.
            dialogFrames = dialog.activeInHierarchy ? dialogFrames + 1 : 0;
            // dialogFrames counts frames in a row with the dialog active: shown in frame k gives
            // 1, frame k+1 gives 2 and the prompt.
            if (dialogFrames == 2)
            {
                Console.WriteLine("press Enter for the button");
                // ReadLine gives null once input has ended, and the run ends with 1.
                if (Console.ReadLine() == null)
                {
                    return 1;
                }
                // Press down, release, then click, as a touch does; DontRequireReceiver keeps a
                // message that nothing handles from logging an error.
                button.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                button.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                button.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
                // A dialog that shows again by the next frame counts as a new one.
                dialogFrames = 0;
            }
            // Integer division gives 16 ms, about 60 frames a second.
            Thread.Sleep(1000 / 60);
        }
    }
}
