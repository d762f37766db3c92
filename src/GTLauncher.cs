using System;
using System.Reflection;

public class GTLauncher
{
    /// <summary>
    /// The type of that name among the loaded assemblies, or null.
    /// </summary>
    public static Type GetType(string name)
    {
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            Type type = assembly.GetType(name);
            if (type != null)
            {
                return type;
            }
        }
        return null;
    }

    public static bool IsVRMode()
    {
        return UnityEngine.VR.VRSettings.enabled;
    }
}
