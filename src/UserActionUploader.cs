/*
 * Builds one GET address for a launcher step from the user-action host, the device ID, the
 * action's name and the values joined by commas, and starts the request without keeping it; with
 * no host set, nothing is sent.
 */
using System;
using UnityEngine;

/// <summary>
/// Reports the player's steps through the launcher to the user-action server without waiting.
/// </summary>
public class UserActionUploader
{
    public enum Action
    {
        GameBegin,
        ExtractBegin,
        ExtractEnd,
        UpdateCheckBegin,
        UpdateCheckEnd,
        UpdateBegin,
        UpdateEnd
    }

    public static void uploadAction(Action action, string[] values = null)
    {
        string server = Hosts.userActionServer;
        if (string.IsNullOrEmpty(server))
        {
            return;
        }
        // With action UpdateBegin and values {"a", "b"}, the query ends
        // "action=UpdateBegin&values=a%2Cb"; null values give an empty values parameter.
        string url = string.Format("http://{0}/def/user_action.php?device_id={1}&action={2}&values={3}", server,
            Uri.EscapeDataString(GTLogoAndUpdater.GetDeviceID()), action,
            Uri.EscapeDataString(values == null ? string.Empty : string.Join(",", values)));
        new WWW(url);
    }
}
