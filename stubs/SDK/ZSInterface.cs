// Stand-in for the channel SDK's interface (ZSInterface): its answers are settings that the host
// sets. One server address answers all four server look-ups.
using UnityEngine;

public class ZSInterface
{
    public enum SdkFuncID
    {
        PanGetServer,
        PanGetBGServer,
        PanGetAppGameServer,
        PangetRecordServer,
        HANDLE_PRESS_ESC
    }

    public static string gameVersion = "1.0.0";
    public static string channel = string.Empty;
    public static string appVersion = string.Empty;
    public static string server = string.Empty;
    /// <summary>
    /// The store licence key that asks for an expansion file; empty unless set.
    /// </summary>
    public static string licenceKey = string.Empty;

    public static void init(AndroidJavaObject activity)
    {
    }

    public static string getGameVersion()
    {
        return gameVersion;
    }

    public static string getChannel()
    {
        return channel;
    }

    public static string getIosIDFA()
    {
        return string.Empty;
    }

    public static bool isIosFeiLiuAppStore()
    {
        return false;
    }

    /// <summary>
    /// GetLVL answers the licence key; the logo background, zipStart and zipEnd answer empty.
    /// </summary>
    public static string Dispatch(string func, string[] args)
    {
        return func == "GetLVL" ? licenceKey : string.Empty;
    }

    public static object Dispatch(SdkFuncID func, string[] args)
    {
        if (func == SdkFuncID.HANDLE_PRESS_ESC)
        {
            UnityPlayer.currentActivity.Exit();
            return null;
        }
        return server;
    }
}
