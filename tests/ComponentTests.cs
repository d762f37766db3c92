using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

/// <summary>
/// Added by name through GTParamComponent and GTComponent.
/// </summary>
public class ParamReceiver : MonoBehaviour
{
    /// <summary>
    /// Each handler appends its argument here, so the test can see which handlers were called and
    /// in what order.
    /// </summary>
    public List<object> got = new List<object>();

    /// <summary>
    /// The handlers are private, so the component can reach them only by message name.
    /// </summary>
    void getObjParam(GameObject[] p) { got.Add(p); }
    void getIntParam(int[] p) { got.Add(p); }
    void getStrParam(string[] p) { got.Add(p); }
    void getParams(GTParamComponent p) { got.Add(p); }
}

public class ComponentTests : SceneTest
{
    [Fact]
    public void NamedComponentsAreAddedAndGetTheirParameters()
    {
        GameObject go = Node("go", null);
        GameObject[] objs = { go };
        int[] ints = { 7 };
        GTParamComponent param = go.AddComponent<GTParamComponent>();
        param.m_ComponentName = "ParamReceiver";
        param.m_ObjParams = objs;
        param.m_IntParams = ints;
        // With this flag set, the test expects the parameter holder's own object to be inactive
        // after it has handed out its parameters.
        param.m_AutoDisabele = true;
        GTComponent named = Node("named", null, typeof(GTComponent)).GetComponent<GTComponent>();
        // The empty entry sits in the list on purpose: the test expects exactly one ParamReceiver
        // under named, so the blank name must add nothing and stop nothing.
        named.components = new List<string> { "", "ParamReceiver" };
        Frames(1);
        // No string parameters were set, so the expected order is objects, then ints, then the
        // holder itself through getParams, with no string call.
        Assert.Equal(new object[] { objs, ints, param }, go.GetComponent<ParamReceiver>().got);
        Assert.False(go.activeSelf);
        Assert.Single(named.GetComponentsInChildren<ParamReceiver>(true));
    }

    [Fact]
    public void BattleUiPlugTurnsOnLinkedObjectsAndReportsOnce()
    {
        List<GameObject> linked = new List<GameObject> { Node("a", null), Node("b", null) };
        // The linked objects start inactive, so being active after one frame shows that the plug
        // turned them on.
        linked.ForEach(go => go.SetActive(false));
        BattleUiPlug plug = Node("plug", null, typeof(BattleUiPlug)).GetComponent<BattleUiPlug>();
        plug.m_LinkObjs = linked;
        int finished = 0;
        plug.finishCallback = delegate { finished++; };
        Frames(1);
        Assert.True(linked.TrueForAll(go => go.activeSelf));
        // Counted rather than flagged, so a second report in the same frame would fail the test.
        Assert.Equal(1, finished);
    }

    [Fact]
    public void BattleUiPlugLoadsThePrefabUnderTheAnchorAndReportsOnce()
    {
        GameObject prefab = Node("Hud", null);
        Node("bar", prefab);
        EngineHost.resources["ui/Hud"] = prefab;
        GameObject anchor = Node("anchor", null);
        BattleUiPlug plug = Node("plug", null, typeof(BattleUiPlug)).GetComponent<BattleUiPlug>();
        plug.RunLoad = true;
        plug.PrefabName = "ui/Hud";
        plug.BelongAnChor = anchor;
        int finished = 0;
        plug.finishCallback = delegate { finished++; };
        // Four frames leave the load time to finish. The copy is named "Hud(Clone)" as Instantiate
        // names it, and its child bar must come with it.
        Frames(4);
        Assert.NotNull(anchor.transform.Find("Hud(Clone)/bar"));
        Assert.Equal(1, finished);
    }

    /// <summary>
    /// Scales the object to 2 before ComputeDimensions so the measured size includes the scale,
    /// then sets the screen-size thresholds 1, 0.5 and 0.1 for levels 0, 1 and 2.
    /// </summary>
    private static Component Switcher(GameObject go, Camera camera)
    {
        Component switcher = LODSetting.AddComponent(go);
        go.transform.localScale = new Vector3(2, 2, 2);
        LODSetting.ComputeDimensions(switcher);
        LODSetting.SetCustomCamera(switcher, camera);
        LODSetting.SetRelativeScreenSize(switcher, 1f, 0);
        LODSetting.SetRelativeScreenSize(switcher, 0.5f, 1);
        LODSetting.SetRelativeScreenSize(switcher, 0.1f, 2);
        return switcher;
    }

    [Fact]
    public void LODSettingReachesTheSwitcher()
    {
        GameObject parent = Node("parent", null);
        GameObject go = Node("go", parent);
        Component switcher = LODSetting.AddComponent(go);
        // A fresh switcher has no thresholds until SetRelativeScreenSize fills them.
        Assert.Empty(LODSetting.GetLodScreenSizes(switcher));
        Assert.Same(switcher, LODSetting.GetComponent(go));
        Assert.Same(switcher, Assert.Single(LODSetting.GetComponentsInChildren(parent)));
        Mesh near = new Mesh();
        // Gives null for this first mesh set on level 1; GetMesh then hands back the same object.
        Assert.Null(LODSetting.SetMesh(switcher, near, 1));
        Assert.Same(near, LODSetting.GetMesh(switcher, 1));
        // Three thresholds mean levels 0 to 2, so the highest level is 2.
        Assert.Equal(2, LODSetting.MaxLODLevel(Switcher(go, null)));
    }

    [Fact]
    public void CharacterHandlerTurnsShadowsOffFromLevelTwo()
    {
        GameObject go = Node("character", null, typeof(Renderer));
        Component switcher = LODSetting.AddComponent(go);
        // With this handler, level 2 turns shadow casting off and going back to level 1 turns it
        // on again.
        LODSetting.SetLodLevelChangedHandler(switcher, LODSetting.ChanracterLODLevelChanged);
        LODSetting.SetLODLevel(switcher, 2);
        Assert.Equal(ShadowCastingMode.Off, go.GetComponent<Renderer>().shadowCastingMode);
        LODSetting.SetLODLevel(switcher, 1);
        Assert.Equal(ShadowCastingMode.On, go.GetComponent<Renderer>().shadowCastingMode);
        Assert.Equal(1, LODSetting.GetLODLevel(switcher));
    }

    [Fact]
    public void LevelFollowsTheCameraUnlessFixed()
    {
        Camera camera = Node("camera", null, typeof(Camera)).GetComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -1);
        Component switcher = Switcher(Node("go", null), camera);
        // At distance 1 the camera alone would pick level 0, as the step after the release shows,
        // so level 2 here comes only from the fixed setting.
        LODSetting.SetFixedLODLevel(switcher, 2);
        Frames(1);
        Assert.Equal(2, LODSetting.GetLODLevel(switcher));
        LODSetting.ReleaseFixedLODLevel(switcher);
        Frames(1);
        Assert.Equal(0, LODSetting.GetLODLevel(switcher));
        camera.transform.position = new Vector3(0, 0, -10);
        Frames(1);
        Assert.Equal(1, LODSetting.GetLODLevel(switcher));
        // At distance 10 with the 60 degree field of view, the portion is 2 / (20 × tan 30°) ≈
        // 0.173. That lies between the thresholds 0.5 and 0.1, which gives level 1.
        Assert.Equal(2f / (20f * Mathf.Tan(30f * Mathf.Deg2Rad)), LODSetting.ScreenPortion(switcher), 4);

        foreach (int level in new[] { 2, 1 })
        {
            // Each position is the closest the camera can be while still giving that level, so the
            // level must hold there.
            camera.transform.position = LODSetting.NearestCameraPositionForLOD(switcher, level);
            Frames(1);
            Assert.Equal(level, LODSetting.GetLODLevel(switcher));
        }
        // After the loop the camera sits at the nearest point for level 1; coming 1% closer
        // crosses the 0.5 threshold, and the level drops to 0.
        camera.transform.position = camera.transform.position * 0.99f;
        Frames(1);
        Assert.Equal(0, LODSetting.GetLODLevel(switcher));
    }

    [Fact]
    public void ExtPathIsTheDataFolderElseTheDevicesAndBundlesGoByPlatform()
    {
        // The persistent path is normalized to a full path, taken against the current directory.
        Application.persistentDataPath = "data/../data";
        Assert.Equal(Path.GetFullPath("data"), GTResourceManagerBase.GetExtPath());
        // An empty data path makes GetExtPath fall back to the Android activity's internal path.
        Application.persistentDataPath = string.Empty;
        UnityPlayer.currentActivity.internalPath = "/internal";
        Assert.Equal("/internal", GTResourceManagerBase.GetExtPath());
        // The Windows editor builds for the Android bundle folder, and an unknown platform value
        // such as 99 has no folder.
        Assert.Equal("Android", GTResourceManagerBase.GetPlatformFolderForAssetBundles(RuntimePlatform.WindowsEditor));
        Assert.Equal("iOS", GTResourceManagerBase.GetPlatformFolderForAssetBundles(RuntimePlatform.IPhonePlayer));
        Assert.Null(GTResourceManagerBase.GetPlatformFolderForAssetBundles((RuntimePlatform)99));
    }

    [Fact]
    public void CoroutineManagerIsTheLastOneStarted()
    {
        Node("first", null, typeof(GTCoroutineManager));
        Frames(1);
        GTCoroutineManager second = Node("second", null, typeof(GTCoroutineManager)).GetComponent<GTCoroutineManager>();
        // The second manager has been created but has not yet run a frame, so the instance is
        // still the first one.
        Assert.NotSame(second, GTCoroutineManager.GetInstance());
        Frames(1);
        Assert.Same(second, GTCoroutineManager.GetInstance());
    }
}

public class SdkTests
{
    [Fact]
    public void HostsTakeTheTemporaryAddressesFirstElseTheSdks()
    {
        // Each host set to "" below falls back to this SDK server, and each non-empty temporary
        // address wins.
        ZSInterface.server = "sdk:80";
        Hosts.setTmpHosts("account:1", "", "update:3", "");
        Assert.Equal(new[] { "account:1", "sdk:80", "update:3", "sdk:80" },
            new[] { Hosts.accountServer, Hosts.backGroundServer, Hosts.updateServer, Hosts.userActionServer });
        Hosts.setTmpHosts("", "bg:2", "", "action:4");
        Assert.Equal(new[] { "sdk:80", "bg:2", "sdk:80", "action:4" },
            new[] { Hosts.accountServer, Hosts.backGroundServer, Hosts.updateServer, Hosts.userActionServer });
        // Both statics are cleared, since the other tests share them.
        Hosts.setTmpHosts("", "", "", "");
        ZSInterface.server = string.Empty;
    }

    [Fact]
    public void BackKeyAsksTheSdkToCloseTheApp()
    {
        GTLogoAndUpdater.OnBackKeyDown();
        Assert.True(EngineHost.quit);
        EngineHost.quit = false;
    }

    [Fact]
    public void AppListenerKeepsEachPurchaseOnceWhileCreated()
    {
        GTAppListener.create();
        // A second create must not add a second listener, or the purchase below would be recorded
        // twice.
        GTAppListener.create();
        GTAppListener listener = GTAppListener.getInstance();
        ZSTransaction bought = new ZSTransaction();
        // Billing answers unpaid: the test alone stands for a paid purchase.
        ZSChannelListener.productPurchaseSuccess(bought);
        Assert.Same(bought, Assert.Single(listener.transaction_list));
        GTAppListener.release();
        Assert.Null(GTAppListener.getInstance());
        // After release the old listener no longer hears purchases, so its list keeps its single
        // entry.
        ZSChannelListener.productPurchaseSuccess(new ZSTransaction());
        Assert.Single(listener.transaction_list);
    }
}
