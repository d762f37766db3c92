/*
 * Resolves server addresses in priority order: s_DefaultHost when non-empty, then a temporary
 * value from setTmpHosts, then an SDK query through ZSInterface.Dispatch. Empty strings count as
 * unset at each step. The update server skips the default-host check.
 */
using UnityEngine;

public class Hosts
{
    private static string s_DefaultHost = string.Empty;
    private static string s_TmpAccountServer = string.Empty;
    private static string s_TmpBackGroundServer = string.Empty;
    private static string s_TmpUserActionServer = string.Empty;
    private static string s_TmpUpdateServer = string.Empty;

    public static AppStorePackType appstorePackType
    {
        // Fixed at One.
        get { return AppStorePackType.One; }
    }

    /// <summary>
    /// The argument order is account, background, update, action. Passing empty strings brings back
    /// the SDK lookup for those servers.
    /// </summary>
    public static void setTmpHosts(string accountServer, string bgServer, string updateServer, string actionServer)
    {
        s_TmpAccountServer = accountServer;
        s_TmpBackGroundServer = bgServer;
        s_TmpUpdateServer = updateServer;
        s_TmpUserActionServer = actionServer;
    }

    public static string accountServer
    {
        get
        {
            // A Dispatch result that is not a string becomes null through the as cast.
            return string.IsNullOrEmpty(s_DefaultHost)
                ? string.IsNullOrEmpty(s_TmpAccountServer)
                    ? ZSInterface.Dispatch(ZSInterface.SdkFuncID.PanGetServer, new string[0]) as string
                    : s_TmpAccountServer
                : s_DefaultHost;
        }
    }

    public static string backGroundServer
    {
        get
        {
            return string.IsNullOrEmpty(s_DefaultHost)
                ? string.IsNullOrEmpty(s_TmpBackGroundServer)
                    ? ZSInterface.Dispatch(ZSInterface.SdkFuncID.PanGetBGServer, new string[0]) as string
                    : s_TmpBackGroundServer
                : s_DefaultHost;
        }
    }

    public static string updateServer
    {
        get
        {
            // Ignores s_DefaultHost, so only a temporary update server overrides the SDK value.
            return string.IsNullOrEmpty(s_TmpUpdateServer)
                ? ZSInterface.Dispatch(ZSInterface.SdkFuncID.PanGetAppGameServer, new string[0]) as string
                : s_TmpUpdateServer;
        }
    }

    public static string userActionServer
    {
        get
        {
            return string.IsNullOrEmpty(s_DefaultHost)
                ? (string.IsNullOrEmpty(s_TmpUserActionServer)
                    ? ZSInterface.Dispatch(ZSInterface.SdkFuncID.PangetRecordServer, new string[0]) as string
                    : s_TmpUserActionServer)
                : s_DefaultHost;
        }
    }

    public enum AppStorePackType
    {
        Zero,
        One,
        Two
    }
}
