// Stand-in for LODSwitcher, the level-of-detail component that LODSetting reaches by name: a mesh
// for each level, and the level chosen each frame from the portion of the screen that the object
// covers in its camera.
using System;
using UnityEngine;

public class LODSwitcher : MonoBehaviour
{
    private Mesh[] m_Meshes = new Mesh[0];
    /// <summary>
    /// The portion of the screen below which each level begins, largest first.
    /// </summary>
    private float[] m_ScreenSizes = new float[0];
    private float m_Size;
    private Camera m_Camera;
    private int m_Level;
    private int m_FixedLevel = -1;
    private Action<int, Renderer> m_LevelChanged;

    void Update()
    {
        if (m_FixedLevel < 0 && m_Camera != null)
        {
            int level = LevelFor(ScreenPortion());
            if (level != m_Level)
            {
                SetLODLevel(level);
            }
        }
    }

    private int LevelFor(float portion)
    {
        int level = 0;
        for (int i = 0; i < m_ScreenSizes.Length; i++)
        {
            if (portion < m_ScreenSizes[i])
            {
                level = i;
            }
        }
        return level;
    }

    public void SetLodLevelChangedHandler(Action<int, Renderer> lodLevelChanged)
    {
        m_LevelChanged = lodLevelChanged;
    }

    public float[] GetLodScreenSizes()
    {
        return m_ScreenSizes;
    }

    public void SetLodScreenSizes(float[] sizes)
    {
        m_ScreenSizes = sizes;
    }

    public void ComputeDimensions()
    {
        Vector3 scale = transform.localScale;
        m_Size = Mathf.Max(scale.x, Mathf.Max(scale.y, scale.z));
    }

    public void SetCustomCamera(Camera aCamera)
    {
        m_Camera = aCamera;
    }

    public void SetFixedLODLevel(int aLevel)
    {
        m_FixedLevel = aLevel;
        SetLODLevel(aLevel);
    }

    public void ReleaseFixedLODLevel()
    {
        m_FixedLevel = -1;
    }

    public int GetLODLevel()
    {
        return m_Level;
    }

    public int MaxLODLevel()
    {
        return m_ScreenSizes.Length - 1;
    }

    public Mesh GetMesh(int aLevel)
    {
        return aLevel < m_Meshes.Length ? m_Meshes[aLevel] : null;
    }

    /// <summary>
    /// Returns the mesh that the level had before.
    /// </summary>
    public Mesh SetMesh(Mesh aMesh, int aLevel)
    {
        if (aLevel >= m_Meshes.Length)
        {
            Array.Resize(ref m_Meshes, aLevel + 1);
        }
        Mesh old = m_Meshes[aLevel];
        m_Meshes[aLevel] = aMesh;
        return old;
    }

    public void SetRelativeScreenSize(float aValue, int aLevel)
    {
        if (aLevel >= m_ScreenSizes.Length)
        {
            Array.Resize(ref m_ScreenSizes, aLevel + 1);
        }
        m_ScreenSizes[aLevel] = aValue;
    }

    /// <summary>
    /// The camera position nearest the object, on the line from it to the camera, at which the
    /// level is chosen: just past the distance where the object covers that level's screen size.
    /// </summary>
    public Vector3 NearestCameraPositionForLOD(int aLevel)
    {
        Vector3 toCamera = m_Camera.transform.position - transform.position;
        float distance = aLevel == 0 ? 0f : m_Size / (2f * HalfViewTan() * m_ScreenSizes[aLevel]) * 1.001f;
        return transform.position + toCamera * (distance / toCamera.magnitude);
    }

    /// <summary>
    /// The object's size over the height that the camera sees at the object's distance.
    /// </summary>
    public float ScreenPortion()
    {
        if (m_Camera == null)
        {
            return 0f;
        }
        float distance = Vector3.Distance(transform.position, m_Camera.transform.position);
        return m_Size / (2f * distance * HalfViewTan());
    }

    private float HalfViewTan()
    {
        return Mathf.Tan(m_Camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
    }

    public void SetLODLevel(int newLodLevel)
    {
        m_Level = newLodLevel;
        if (m_LevelChanged != null)
        {
            m_LevelChanged(newLodLevel, GetComponent<Renderer>());
        }
    }
}
