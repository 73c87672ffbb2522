// Stand-in for the Unity engine's sound, lights, camera, meshes, materials and UI text (no Unity on this
// machine): state only, which the host prints where a screen and speakers would show it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length = 1;
    }

    public class Mesh : Object { }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
        }

        public void SetColor(string name, Color value) => m_Colors[name] = value;
        public Color GetColor(string name) => m_Colors.GetValueOrDefault(name);
    }

    /// <summary>
    /// A looping clip plays until stopped, any other for its length.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1;
        private double m_StartedAt = -1;

        public float time => m_StartedAt < 0 ? 0 : (float)(Time.s_Time - m_StartedAt);
        public bool isPlaying => m_StartedAt >= 0 && clip && (loop || time < clip.length);

        public void Play() => m_StartedAt = Time.s_Time;
        public void Stop() => m_StartedAt = -1;
    }

    public class Light : Behaviour
    {
        public Color color = new Color(1, 1, 1);
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) => m_Parameters[name] = value;
        public void SetFloat(string name, float value) => m_Parameters[name] = value;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        [SerializeField] private Material m_Material;
        private bool m_OwnsMaterial;

        public Material sharedMaterial { get => m_Material; set => m_Material = value; }

        /// <summary>
        /// The first read gives this renderer its own copy of its material.
        /// </summary>
        public Material material
        {
            get
            {
                if (!m_OwnsMaterial && m_Material)
                {
                    m_Material = new Material(m_Material);
                    m_OwnsMaterial = true;
                }
                return m_Material;
            }
            set => m_Material = value;
        }
    }

    public class MeshRenderer : Renderer { }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}
