using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The engine stand-in's scene and the launcher's statics are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty scene of the engine stand-in.
/// </summary>
public class SceneTest
{
    public SceneTest()
    {
        Application.LoadLevel("test");
        EngineHost.Frame();
    }

    protected static GameObject Node(string name, GameObject parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent == null ? null : parent.transform;
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineHost.Frame();
        }
    }
}

/// <summary>
/// Records the messages that the launcher's scripts send it.
/// </summary>
public class Recorder : MonoBehaviour
{
    public List<string> calls = new List<string>();
    public GTUIEventDispatcher.Event last;

    void Clicked(GTUIEventDispatcher.Event e) { calls.Add("Clicked"); last = e; }
    void Pressed(GTUIEventDispatcher.Event e) { calls.Add("Pressed " + e.press_is_down); }
    void Dragged(GTUIEventDispatcher.Event e) { calls.Add("Dragged " + e.drag_delta.x); }
    void DragEnded(GTUIEventDispatcher.Event e) { calls.Add("DragEnded"); }
    void onGTWindowButtonClick(GTUIEventDispatcher.Event e) { calls.Add("onGTWindowButtonClick"); }
    void AnimEvent(GTUIAnimEffect.Event e) { calls.Add(e.eveId.ToString()); }
}

/// <summary>
/// Stands for one of the game's windows, which the game hands to the dispatcher.
/// </summary>
public class TestWindow : GTWindowBase
{
    public bool animating;
    public bool loaded = true;

    public override bool IsAnimating() { return animating; }
    public override bool IsLoadComplete() { return loaded; }
}
