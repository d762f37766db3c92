using UnityEngine;

/// <summary>
/// Holds objects for a prefab's users, such as the fonts of the updater's labels.
/// </summary>
public class SharedObjects : MonoBehaviour
{
    public UnityEngine.Object[] objects;
}
