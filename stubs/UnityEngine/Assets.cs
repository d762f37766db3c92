// Stand-in for the Unity engine (UnityEngine): renderers, materials, cameras, animation and the
// asset types that the launcher's scripts hold. Nothing is drawn or played.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Material : Object
    {
        private Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        public int renderQueue;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            renderQueue = source.renderQueue;
            m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
        }

        public void SetVector(string propertyName, Vector4 vector)
        {
            m_Vectors[propertyName] = vector;
        }

        public Vector4 GetVector(string propertyName)
        {
            Vector4 vector;
            m_Vectors.TryGetValue(propertyName, out vector);
            return vector;
        }
    }

    public class Renderer : Component
    {
        private bool m_Instanced;
        public Material[] sharedMaterials = new Material[0];
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;

        /// <summary>
        /// The first use puts copies of the shared materials on this renderer, as the engine does.
        /// </summary>
        public Material[] materials
        {
            get
            {
                if (!m_Instanced)
                {
                    m_Instanced = true;
                    sharedMaterials = System.Array.ConvertAll(sharedMaterials, m => new Material(m));
                }
                return sharedMaterials;
            }
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        /// <summary>
        /// Both matrices stay identity whatever fieldOfView, orthographicSize or the transform are,
        /// unlike Unity, which derives them from the camera's settings and position until they are
        /// set.
        /// </summary>
        public Matrix4x4 projectionMatrix = Matrix4x4.identity;
        public Matrix4x4 worldToCameraMatrix = Matrix4x4.identity;
    }

    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2
    }

    public class AnimationClip : Object
    {
        public float length;
        public WrapMode wrapMode;
    }

    public class Animation : Behaviour
    {
        private Dictionary<string, AnimationClip> m_Clips = new Dictionary<string, AnimationClip>();

        public void AddClip(AnimationClip clip, string newName)
        {
            m_Clips[newName] = clip;
        }

        /// <summary>
        /// Only reports whether a clip of that name was added; unlike Unity, nothing plays, so Stop
        /// has nothing to stop.
        /// </summary>
        public bool Play(string animation)
        {
            return m_Clips.ContainsKey(animation);
        }

        public void Stop()
        {
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }
    }

    public class Texture : Object
    {
    }

    public enum TextureFormat
    {
        ARGB32 = 5
    }

    /// <summary>
    /// Nothing is drawn, so the pixels are not kept.
    /// </summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
        }

        public void SetPixels(Color[] colors)
        {
        }

        public void Apply()
        {
        }
    }

    public class Mesh : Object
    {
    }

    public class Font : Object
    {
    }

    public class TextAsset : Object
    {
        private byte[] m_Bytes;

        public TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(m_Bytes); }
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On
    }
}

namespace UnityEngine.VR
{
    public static class VRSettings
    {
        public static bool enabled { get; set; }
    }
}
