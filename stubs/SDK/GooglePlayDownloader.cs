// Stand-in for the store's expansion-file (OBB) downloader. Its licence check always refuses, so
// FetchOBB fetches nothing; a main OBB already in the expansion folder is found.
using System.IO;

public class GooglePlayDownloader
{
    /// <summary>
    /// The expansion folder on the device's external storage; null where there is none.
    /// </summary>
    public static string expansionFolder;

    public static void InitService(string publicKey)
    {
    }

    public static string GetExpansionFilePath()
    {
        return expansionFolder;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        if (expansionFilePath == null || !Directory.Exists(expansionFilePath))
        {
            return null;
        }
        string[] found = Directory.GetFiles(expansionFilePath, "main.*.obb");
        return found.Length > 0 ? found[0] : null;
    }

    public static void FetchOBB()
    {
        // The licence check refuses, so there is nothing to fetch.
    }
}
