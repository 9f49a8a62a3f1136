// Stand-in for the Unity engine's rendering types: inert objects that keep what the scripts set and read back.
// Nothing is drawn; textures and shaders are named placeholders.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
        }

        public void SetColor(string propertyName, Color value)
        {
            if (propertyName == "_Color")
                color = value;
        }
    }

    public class Renderer : Component
    {
        public bool receiveShadows = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        Material[] mats = new Material[0];

        public Material sharedMaterial
        {
            get { return mats.Length > 0 ? mats[0] : null; }
            set { mats = value == null ? new Material[0] : new[] { value }; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])mats.Clone(); }
            set { mats = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        // As in Unity, reading materials gives this renderer its own copies of the shared ones.
        [NonSerialized]
        bool ownMaterials;

        public Material[] materials
        {
            get
            {
                if (!ownMaterials)
                {
                    for (int i = 0; i < mats.Length; i++)
                        mats[i] = mats[i] == null ? null : new Material(mats[i]);
                    ownMaterials = true;
                }
                return (Material[])mats.Clone();
            }
            set
            {
                sharedMaterials = value;
                ownMaterials = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Skybox : Behaviour
    {
        public Material material;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 1f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        // The enabled camera on an object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.Objects)
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy)
                        continue;
                    var cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled)
                        return cam;
                }
                return null;
            }
        }

        // No projection here: a world point is its own screen point, and the other way round.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return position;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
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
