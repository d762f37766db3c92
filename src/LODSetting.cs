/*
 * Drives a level-of-detail switcher component through reflection: its type is looked up by name
 * through GTLauncher.GetType, so callers need no compile-time reference to it. The static
 * constructor resolves each method once. Every wrapper then checks that the switcher is non-null,
 * that its exact runtime type is the resolved type, and that the method was found. If any check
 * fails, it does nothing or returns a fallback (null, 0, 0f or Vector3.zero). AddComponent
 * attaches a switcher and resets its screen sizes, and the shared character handler toggles
 * shadows by LOD level.
 */
using System;
using System.Reflection;
using UnityEngine;

public static class LODSetting
{
    /// <summary>
    /// Null when the type name is not found; every wrapper below then takes its fallback path.
    /// </summary>
    private static Type _lodType = null;
    /// <summary>
    /// Each MethodInfo stays null if GetMethod finds no public method of that name, which disables
    /// only the matching wrapper.
    /// </summary>
    private static MethodInfo _SetLodLevelChangedHandler = null;
    private static MethodInfo _GetLodScreenSizes = null;
    private static MethodInfo _SetLodScreenSizes = null;
    private static MethodInfo _ComputeDimensions = null;
    private static MethodInfo _SetCustomCamera = null;
    private static MethodInfo _SetFixedLODLevel = null;
    private static MethodInfo _ReleaseFixedLODLevel = null;
    private static MethodInfo _GetLODLevel = null;
    private static MethodInfo _MaxLODLevel = null;
    private static MethodInfo _GetMesh = null;
    private static MethodInfo _SetMesh = null;
    private static MethodInfo _SetRelativeScreenSize = null;
    private static MethodInfo _NearestCameraPositionForLOD = null;
    private static MethodInfo _ScreenPortion = null;
    private static MethodInfo _SetLODLevel = null;

    /// <summary>
    /// Levels 0 and 1 cast shadows and level 2 and above do not; for example, level 3 gives Off.
    /// The property is written only when it differs, so repeated calls at the same level change
    /// nothing.
    /// </summary>
    private static Action<int, Renderer> _CharacterlodLevelChanged = delegate(int lodLevel, Renderer renderer)
    {
        if (renderer == null)
        {
            return;
        }

        var shadowMode = (lodLevel >= 2) ? UnityEngine.Rendering.ShadowCastingMode.Off : UnityEngine.Rendering.ShadowCastingMode.On;
        if(renderer.shadowCastingMode != shadowMode)
        {
            renderer.shadowCastingMode = shadowMode;
        }
    };

    /// <summary>
    /// Returns the same delegate instance each time, ready to pass to SetLodLevelChangedHandler.
    /// </summary>
    public static Action<int, Renderer> ChanracterLODLevelChanged
    {
        get { return _CharacterlodLevelChanged; }
    }

    /// <summary>
    /// One zero-length array shared by every switcher that AddComponent creates.
    /// </summary>
    static float[] _nullSizes = new float[0];

    /// <summary>
    /// Runs once before the first member access, so every later call sees the same resolved type
    /// and methods.
    /// </summary>
    static LODSetting()
    {
        _lodType = GTLauncher.GetType("LODSwitcher");
        if (_lodType != null)
        {
            _SetLodLevelChangedHandler = _lodType.GetMethod("SetLodLevelChangedHandler");
            _GetLodScreenSizes = _lodType.GetMethod("GetLodScreenSizes");
            _SetLodScreenSizes = _lodType.GetMethod("SetLodScreenSizes");
            _ComputeDimensions = _lodType.GetMethod("ComputeDimensions");
            _SetCustomCamera = _lodType.GetMethod("SetCustomCamera");
            _SetFixedLODLevel = _lodType.GetMethod("SetFixedLODLevel");
            _ReleaseFixedLODLevel = _lodType.GetMethod("ReleaseFixedLODLevel");
            _GetLODLevel = _lodType.GetMethod("GetLODLevel");
            _MaxLODLevel = _lodType.GetMethod("MaxLODLevel");
            _GetMesh = _lodType.GetMethod("GetMesh");
            _SetMesh = _lodType.GetMethod("SetMesh");
            _SetRelativeScreenSize = _lodType.GetMethod("SetRelativeScreenSize");
            _NearestCameraPositionForLOD = _lodType.GetMethod("NearestCameraPositionForLOD");
            _ScreenPortion = _lodType.GetMethod("ScreenPortion");
            _SetLODLevel = _lodType.GetMethod("SetLODLevel");
        }
    }

    /// <summary>
    /// Returns null when go is null or the type is missing. The SetLodScreenSizes call passes its
    /// exact-type check because the component was created from _lodType.
    /// </summary>
    public static Component AddComponent(GameObject go)
    {
        Component component = null;
        
        if (go != null && _lodType != null)
        {
            component = go.AddComponent(_lodType);
            if (component != null)
            {               
                SetLodScreenSizes(component, _nullSizes);
            }
        }
        return component;
    }

    /// <summary>
    /// Returns the first switcher on the object, or null.
    /// </summary>
    public static Component GetComponent(GameObject go)
    {
        if (go != null && _lodType != null)
        {
            return go.GetComponent(_lodType);
        }
        return null;
    }

    public static Component GetComponent(Component component)
    {
        if (component != null && _lodType != null)
        {
            return component.GetComponent(_lodType);
        }
        return null;
    }

    /// <summary>
    /// Returns null, not an empty array, when trans or the type is missing, so callers must
    /// null-check before iterating.
    /// </summary>
    public static Component[] GetComponentsInChildren(Transform trans, bool includeInactive = false)
    {
        if (trans != null && _lodType != null)
        {
            return trans.GetComponentsInChildren(_lodType, includeInactive);
        }
        return null;
    }

    public static Component[] GetComponentsInChildren(GameObject go, bool includeInactive = false)
    {
        if (go != null && _lodType != null)
        {
            return go.GetComponentsInChildren(_lodType, includeInactive);
        }
        return null;
    }

    public static void SetLodLevelChangedHandler(Component switcher, Action<int, Renderer> lodLevelChanged)
    {
        // The check uses exact type equality, so a subclass of the switcher type is ignored just
        // like an unrelated component.
        if (switcher == null || switcher.GetType() != _lodType || _SetLodLevelChangedHandler == null) return;
        // The handler, even a null one, is passed through unchanged as the single argument.
        _SetLodLevelChangedHandler.Invoke(switcher, new object[] { lodLevelChanged });
    }

    public static float[] GetLodScreenSizes(Component switcher)
    {
        if (switcher == null || switcher.GetType() != _lodType || _GetLodScreenSizes == null) return null;
        // The "as" cast gives null if the method returns anything other than a float array.
        return _GetLodScreenSizes.Invoke(switcher, null) as float[];
    }

    public static void SetLodScreenSizes(Component switcher, float[] sizes)
    {
        if (switcher == null || switcher.GetType() != _lodType || _SetLodScreenSizes == null) return;
        _SetLodScreenSizes.Invoke(switcher, new object[] { sizes });
    }

    public static void ComputeDimensions(Component switcher)
    {
        if (switcher == null || switcher.GetType() != _lodType || _ComputeDimensions == null) return;
        _ComputeDimensions.Invoke(switcher, null);
    }

    public static void SetCustomCamera(Component switcher, Camera aCamera)
    {
        if (switcher == null || switcher.GetType() != _lodType || _SetCustomCamera == null) return;
        _SetCustomCamera.Invoke(switcher, new object[] { aCamera });
    }

    public static void SetFixedLODLevel(Component switcher, int aLevel)
    {
        if (switcher == null || switcher.GetType() != _lodType || _SetFixedLODLevel == null) return;
        _SetFixedLODLevel.Invoke(switcher, new object[] { aLevel });
    }

    public static void ReleaseFixedLODLevel(Component switcher)
    {
        if (switcher == null || switcher.GetType() != _lodType || _ReleaseFixedLODLevel == null) return;
        _ReleaseFixedLODLevel.Invoke(switcher, null);
    }

    public static int GetLODLevel(Component switcher)
    {
        if (switcher == null || switcher.GetType() != _lodType || _GetLODLevel == null) return 0;
        object obj = _GetLODLevel.Invoke(switcher, null);
        // A null or non-int result also gives 0, so a return of 0 does not separate level 0 from a
        // failed call.
        return (obj is int) ? (int)obj : 0;
    }

    public static int MaxLODLevel(Component switcher)
    {
        if (switcher == null || switcher.GetType() != _lodType || _MaxLODLevel == null) return 0;
        object obj = _MaxLODLevel.Invoke(switcher, null);
        // Uses the same fallback as GetLODLevel: 0 on any failed check or non-int result.
        return (obj is int) ? (int)obj : 0;
    }

    public static Mesh GetMesh(Component switcher, int aLevel)
    {
        if (switcher == null || switcher.GetType() != _lodType || _GetMesh == null) return null;
        return _GetMesh.Invoke(switcher, new object[] { aLevel }) as Mesh;
    }

    public static Mesh SetMesh(Component switcher, Mesh aMesh, int aLevel)
    {
        if (switcher == null || switcher.GetType() != _lodType || _SetMesh == null) return null;
        // Returns whatever the switcher method returns, cast to Mesh; a null or non-Mesh result
        // gives null.
        return _SetMesh.Invoke(switcher, new object[] { aMesh, aLevel }) as Mesh;
    }

    public static void SetRelativeScreenSize(Component switcher, float aValue, int aLevel)
    {
        if (switcher == null || switcher.GetType() != _lodType || _SetRelativeScreenSize == null) return;
        // Arguments are boxed in the order value then level, and Invoke needs this to match the
        // target method's parameter list.
        _SetRelativeScreenSize.Invoke(switcher, new object[] { aValue, aLevel });
    }

    public static Vector3 NearestCameraPositionForLOD(Component switcher, int aLevel)
    {
        if (switcher == null || switcher.GetType() != _lodType || _NearestCameraPositionForLOD == null) return Vector3.zero;
        object obj = _NearestCameraPositionForLOD.Invoke(switcher, new object[] { aLevel });
        // Only a null result maps to Vector3.zero; any other result is unboxed as a Vector3.
        return (obj != null) ? (Vector3)obj : Vector3.zero;
    }

    public static float ScreenPortion(Component switcher)
    {
        if (switcher == null || switcher.GetType() != _lodType || _ScreenPortion == null) return 0f;
        object obj = _ScreenPortion.Invoke(switcher, null);
        // A non-float or null result gives 0f, the same value as a failed check.
        return (obj is float) ? (float)obj : 0f;
    }

    public static void SetLODLevel(Component switcher, int newLodLevel)
    {
        if (switcher == null || switcher.GetType() != _lodType || _SetLODLevel == null) return;
        // The level is passed through without clamping against MaxLODLevel.
        _SetLODLevel.Invoke(switcher, new object[] { newLodLevel });
    }
}
