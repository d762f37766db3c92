/*
 * Tests GTUIEventDispatcher on a button under a TestWindow. A Recorder on the window, a separate
 * receiver and a normal receiver log what reaches each of them, and events are sent by message
 * name as the UI system sends them. Further tests cover the two-label button, GTUIAnimEffect's
 * reports, the clip region GTUIEffectClip gives particle materials, ChangeRenderQueue's ordering,
 * and the camera and background scaling for the screen and VR. The constructor names the
 * dispatcher's handlers and targets the window before running one frame.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class UiTests : SceneTest
{
    private GTUIEventDispatcher m_Dispatcher;
    private TestWindow m_Window;
    private Recorder m_AtWindow;
    private Recorder m_Receiver;
    private Recorder m_Normal;

    public UiTests()
    {
        m_Window = Node("window", null, typeof(TestWindow), typeof(Recorder)).GetComponent<TestWindow>();
        m_AtWindow = m_Window.GetComponent<Recorder>();
        m_Dispatcher = Node("button", m_Window.gameObject, typeof(GTUIEventDispatcher)).GetComponent<GTUIEventDispatcher>();
        m_Receiver = Node("receiver", null, typeof(Recorder)).GetComponent<Recorder>();
        m_Normal = Node("normal", null, typeof(Recorder)).GetComponent<Recorder>();
        m_Dispatcher.onClick = "Clicked";
        m_Dispatcher.onPress = "Pressed";
        m_Dispatcher.onDrag = "Dragged";
        m_Dispatcher.onDragEnd = "DragEnded";
        m_Dispatcher.normal_receiver = m_Normal.gameObject;
        // Points every dispatcher under the window at it as target; this must come before the
        // frame that follows.
        GTUIEventDispatcher.SetAllEventTargetToWindow(m_Window);
        Frames(1);
    }

    [Fact]
    public void ClickReachesTheReceiverAndListenersOnlyWhileTheWindowIsReady()
    {
        List<GTUIEventDispatcher.Event> heard = new List<GTUIEventDispatcher.Event>();
        m_Dispatcher.RegisterEvent(heard.Add);
        m_Dispatcher.receiver = m_Receiver.gameObject;
        // While the window is animating, and then while it is not loaded, clicks must reach
        // neither the receiver nor the listeners.
        m_Window.animating = true;
        m_Dispatcher.gameObject.SendMessage("OnClick");
        m_Window.animating = false;
        m_Window.loaded = false;
        m_Dispatcher.gameObject.SendMessage("OnClick");
        Assert.Empty(m_Receiver.calls);
        Assert.Empty(heard);
        // The normal receiver hears both clicks whatever the window's state.
        Assert.Equal(2, m_Normal.calls.Count);

        m_Window.loaded = true;
        m_Dispatcher.gameObject.SendMessage("OnClick");
        Assert.Equal(new[] { "Clicked" }, m_Receiver.calls);
        Assert.Same(m_Dispatcher.gameObject, Assert.Single(heard).sender);
        // When a receiver is set, the window's own recorder gets nothing.
        Assert.Empty(m_AtWindow.calls);

        // Without a receiver the window itself gets the click, first as a window button click.
        m_Dispatcher.receiver = null;
        m_Dispatcher.UnregisterEvent(heard.Add);
        m_Dispatcher.gameObject.SendMessage("OnClick");
        Assert.Equal(new[] { "onGTWindowButtonClick", "Clicked" }, m_AtWindow.calls);
        Assert.Single(heard);
        // One more click under each of the two states above: the normal receiver has heard all
        // four.
        Assert.Equal(4, m_Normal.calls.Count);
    }

    [Fact]
    public void PressAndDragReachTheWindowAndTheirListenersOnce()
    {
        List<string> heard = new List<string>();
        m_Dispatcher.RegisterPressEvent(delegate(GTUIEventDispatcher.Event e) { heard.Add("press " + e.press_is_down); });
        m_Dispatcher.RegisterDragEvent(delegate(GTUIEventDispatcher.Event e) { heard.Add("drag " + e.drag_delta.y); });
        m_Dispatcher.gameObject.SendMessage("OnPress", true);
        m_Dispatcher.gameObject.SendMessage("OnDrag", new Vector2(3, 4));
        m_Dispatcher.gameObject.SendMessage("OnDragEnd");
        // The window gets press, drag and drag end under the handler names set in the constructor.
        Assert.Equal(new[] { "Pressed True", "Dragged 3", "DragEnded" }, m_AtWindow.calls);
        // Only press and drag listeners are registered, so drag end adds nothing here.
        Assert.Equal(new[] { "press True", "drag 4" }, heard);
        // Of these three events the normal receiver hears only the press.
        Assert.Equal(new[] { "Pressed True" }, m_Normal.calls);
    }

    [Fact]
    public void CloneAndWindowTargetsCarryTheEventsOver()
    {
        TestWindow other = Node("other", null, typeof(TestWindow)).GetComponent<TestWindow>();
        GTUIEventDispatcher kept = Node("kept", m_Window.gameObject, typeof(GTUIEventDispatcher)).GetComponent<GTUIEventDispatcher>();
        // A dispatcher with its own target keeps it through SetAllEventTargetToWindow; only the
        // new one gets the window.
        kept.SetTarget(other);
        GTUIEventDispatcher added = Node("added", m_Window.gameObject, typeof(GTUIEventDispatcher)).GetComponent<GTUIEventDispatcher>();
        GTUIEventDispatcher.SetAllEventTargetToWindow(m_Window);
        Assert.Same(other, kept.target);
        Assert.Same(m_Window, added.target);

        int heard = 0;
        m_Dispatcher.RegisterEvent(delegate { heard++; });
        // After the clone, clicking added reaches the listener registered on m_Dispatcher once.
        // self is the clicked dispatcher, while sender is m_Dispatcher's object.
        added.clone(m_Dispatcher);
        added.gameObject.SendMessage("OnClick");
        Assert.Equal(1, heard);
        Assert.Same(added, m_AtWindow.last.self);
        Assert.Same(m_Dispatcher.gameObject, m_AtWindow.last.sender);
        m_Dispatcher.gameObject.SendMessage("OnClick");
        Assert.Same(m_Dispatcher, m_AtWindow.last.self);
    }

    [Fact]
    public void MultiLabelButtonShowsThePressLabelWhilePressedOrDraggedOver()
    {
        GameObject button = Node("button", null);
        GTButtonMutiLabel multi = button.AddComponent<GTButtonMutiLabel>();
        multi.NormalLabel = Node("normal", button, typeof(UILabel)).GetComponent<UILabel>();
        multi.PressLabel = Node("press", button, typeof(UILabel)).GetComponent<UILabel>();
        Frames(1);
        Assert.False(multi.PressLabel.gameObject.activeSelf);
        // Each step pairs a message with the label expected to show: drag over shows the press
        // label, drag out the normal one, and a press the press label again.
        foreach (string[] step in new[] { new[] { "OnDragOver", "press" }, new[] { "OnDragOut", "normal" }, new[] { "OnPress", "press" } })
        {
            button.SendMessage(step[0], true);
            Assert.Equal(step[1] == "press", multi.PressLabel.gameObject.activeSelf);
            Assert.Equal(step[1] == "normal", multi.NormalLabel.gameObject.activeSelf);
        }
        button.SendMessage("OnPress", false);
        Assert.True(multi.NormalLabel.gameObject.activeSelf);

        // With no press label the normal one stays, so the button is never blank.
        multi.PressLabel = null;
        button.SendMessage("OnPress", true);
        Assert.True(multi.NormalLabel.gameObject.activeSelf);
    }

    [Fact]
    public void AnimEffectReportsReadyBeginAndStopsAfterOnePlay()
    {
        Recorder receiver = Node("receiver", null, typeof(Recorder)).GetComponent<Recorder>();
        GTUIAnimEffect effect = Node("effect", null, typeof(GTUIAnimEffect)).GetComponent<GTUIAnimEffect>();
        effect.m_Receiver = receiver.gameObject;
        effect.m_Del = "AnimEvent";
        // The clip is 0.1 long, and ten frames are expected to be enough to finish it.
        effect.m_Clip = new AnimationClip();
        effect.m_Clip.name = "fade";
        effect.m_Clip.length = 0.1f;
        Frames(1);
        effect.begin();
        Assert.True(effect.GetComponent<Animation>().enabled);
        Frames(10);
        // A single play reports Ready, Begin and Stop in that order, then turns the Animation off.
        Assert.Equal(new[] { "Ready", "Begin", "Stop" }, receiver.calls);
        Assert.False(effect.GetComponent<Animation>().enabled);

        effect.m_Clip.wrapMode = WrapMode.Loop;
        effect.begin();
        Frames(10);
        // A looping clip never stops, so the last report stays Begin.
        Assert.Equal("Begin", receiver.calls[receiver.calls.Count - 1]);
    }

    [Fact]
    public void EffectClipSetsTheClipRegionOnItsRenderersInClipSpace()
    {
        Camera camera = Node("camera", null, typeof(Camera)).GetComponent<Camera>();
        // Projection scales are 0.01 for x and 0.02 for y, and the view matrix moves x by 10,
        // which gives the trace in the comment below.
        camera.projectionMatrix.m00 = 0.01f;
        camera.projectionMatrix.m11 = 0.02f;
        camera.worldToCameraMatrix.m03 = 10f;
        UIPanel panel = Node("panel", null, typeof(UIPanel)).GetComponent<UIPanel>();
        panel.transform.localScale = new Vector3(2, 2, 1);
        panel.anchorCamera = camera;
        panel.finalClipRegion = new Vector4(10, 20, 100, 50);
        GameObject effect = Node("effect", panel.gameObject, typeof(GTUIEffectClip));
        Renderer renderer = Node("particles", effect, typeof(Renderer)).GetComponent<Renderer>();
        renderer.sharedMaterials = new[] { new Material() };
        Frames(2);
        // Corners (-40, -5) and (60, 45), doubled by the panel, moved by the camera, then scaled.
        Vector4 clip = renderer.sharedMaterials[0].GetVector("_Clip");
        Assert.Equal(new[] { -0.7f, -0.2f, 1.3f, 1.8f }, new[] { clip.x, clip.y, clip.z, clip.w }, new FloatEq());

        GameObject orphan = Node("orphan", null, typeof(GTUIEffectClip));
        Frames(1);
        // A clip object with no panel above it turns itself off.
        Assert.False(orphan.activeSelf);
    }

    [Fact]
    public void ChangeRenderQueueDrawsItsMaterialsAfterTheOtherRenderers()
    {
        Material[] shared = { new Material(), new Material() };
        shared[0].renderQueue = 2990;
        shared[1].renderQueue = 3005;
        Renderer other = Node("other", null, typeof(Renderer)).GetComponent<Renderer>();
        other.sharedMaterials = new[] { new Material(), new Material() };
        other.sharedMaterials[0].renderQueue = 3000;
        other.sharedMaterials[1].renderQueue = 2500;
        GameObject go = Node("go", null);
        // Kept inactive so that the component acts only on activation, after _render and the
        // materials are in place.
        go.SetActive(false);
        go.AddComponent<ChangeRenderQueue>()._render = other;
        go.GetComponent<Renderer>().sharedMaterials = shared;
        go.SetActive(true);
        // The other renderer's highest queue is 3000, and the lowest of these is 2990, so both are
        // moved up by 11: 2990 to 3001 and 3005 to 3016, keeping their gap.
        Assert.Equal(new[] { 3001, 3016 }, System.Array.ConvertAll(go.GetComponent<Renderer>().sharedMaterials, m => m.renderQueue));
        // The shared materials keep their queues, so the change is made on the renderer's own
        // materials only.
        Assert.Equal(new[] { 2990, 3005 }, System.Array.ConvertAll(shared, m => m.renderQueue));
    }

    /// <summary>
    /// At 1000 by 700 the camera size is 1. With VR on the size doubles, and the background scales
    /// by 700 × 2 / 768.
    /// </summary>
    [Theory]
    [InlineData(800, 600, false, 1.2f, 1f)]
    [InlineData(1000, 700, false, 1f, 1f)]
    [InlineData(2048, 1536, false, 0.5f, 1f)]
    [InlineData(1000, 700, true, 2f, 700f * 2f / 768f)]
    public void ScreenScaleFollowsTheDesignWindowAndDoublesInVR(int width, int height, bool vr, float camera, float background)
    {
        Screen.width = width;
        Screen.height = height;
        UnityEngine.VR.VRSettings.enabled = vr;
        GameObject ui = Node("ui", null, typeof(GTUICameraResizer), typeof(GTVRBGScaler));
        Frames(1);
        // VR is switched off right after the frame because the setting is a static that the other
        // tests share.
        UnityEngine.VR.VRSettings.enabled = false;
        Assert.Equal(camera, ui.GetComponent<Camera>().orthographicSize, 4);
        Assert.Equal(background, ui.transform.localScale.x, 4);
    }

    private class FloatEq : IEqualityComparer<float>
    {
        public bool Equals(float a, float b) { return System.Math.Abs(a - b) < 1e-4; }
        /// <summary>
        /// A constant hash leaves the comparison to Equals alone, which accepts values less than
        /// 1e-4 apart.
        /// </summary>
        public int GetHashCode(float f) { return 0; }
    }
}
