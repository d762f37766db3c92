// Stand-in for the Android device behind
// new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"):
// the activity's calls that the launcher makes, on settings that the host sets.
using System;
using UnityEngine;

public class UnityPlayer
{
    public static UnityPlayerActivity currentActivity = new UnityPlayerActivity();
}

public class UnityPlayerActivity
{
    /// <summary>
    /// 0 none, 1 Wi-Fi, 2 mobile.
    /// </summary>
    public int netState = 1;
    public string internalPath = string.Empty;

    public string GetDeviceID()
    {
        return Environment.MachineName;
    }

    public int GetNetState()
    {
        return netState;
    }

    public string GetInternalPath()
    {
        return internalPath;
    }

    /// <summary>
    /// Shows the dialog on the console and answers it with the OK button, as the user would.
    /// </summary>
    public void OpenDialog(string title, string text, AndroidJavaProxy listener)
    {
        Console.WriteLine("[dialog] " + title + " " + text);
        const int BUTTON_POSITIVE = -1;
        listener.GetType().GetMethod("onClick").Invoke(listener, new object[] { null, BUTTON_POSITIVE });
    }

    public void Exit()
    {
        Application.Quit();
    }
}
