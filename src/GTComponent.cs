/*
 * On start, adds one component for each non-empty type name in components, resolving each name
 * through GTLauncher.GetType.
 */
using System.Collections.Generic;
using UnityEngine;

public class GTComponent : MonoBehaviour {

    public List<string> components;

    void Start()
    {
        if (components != null)
        {
            for (int i=0; i<components.Count; i++)
            {
                if(!string.IsNullOrEmpty(components[i]))
                    gameObject.AddComponent(GTLauncher.GetType(components[i]));
            }
        }
    }
}
