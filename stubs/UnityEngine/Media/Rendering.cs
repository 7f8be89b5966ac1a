// Stand-in for the engine's renderers, materials, shaders and meshes (the engine is not rebuilt here): nothing is
// drawn, each keeps its state; renderer.material gives the renderer's own copy of its shared material.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum LightProbeUsage
    {
        Off = 0,
        BlendProbes = 1
    }

    public enum ReflectionProbeUsage
    {
        Off = 0,
        BlendProbes = 1
    }

    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }
}

namespace UnityEngine
{
    public enum MotionVectorGenerationMode
    {
        Camera = 0,
        Object = 1,
        ForceNoMotion = 2
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
        public Texture mainTexture;
        public Vector2 mainTextureOffset;
        internal Renderer Owner;
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        // Stand-in-only: the engine loads materials from assets.
        public Material(string name)
        {
            this.name = name;
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            floats = new Dictionary<string, float>(source.floats);
            vectors = new Dictionary<string, Vector4>(source.vectors);
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public void SetVector(string name, Vector4 value)
        {
            vectors[name] = value;
        }

        public float GetFloat(string name)
        {
            return floats.TryGetValue(name, out float value) ? value : 0f;
        }

        public Vector4 GetVector(string name)
        {
            return vectors.TryGetValue(name, out Vector4 value) ? value : default;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public LightProbeUsage lightProbeUsage = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage = ReflectionProbeUsage.BlendProbes;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public bool receiveShadows = true;
        public MotionVectorGenerationMode motionVectorGenerationMode = MotionVectorGenerationMode.Object;
        private Material[] slots = new Material[0];

        public Material sharedMaterial
        {
            get { return slots.Length > 0 ? slots[0] : null; }
            set { slots = slots.Length > 1 ? new[] { value }.Concat(slots.Skip(1)).ToArray() : new[] { value }; }
        }

        public Material material
        {
            get { return materials.FirstOrDefault(); }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                if (slots.Any(m => m != null && m.Owner != this))
                {
                    slots = slots.Select(m => m == null || m.Owner == this ? m : Instance(m)).ToArray();
                }
                return (Material[])slots.Clone();
            }
            set { slots = (Material[])value.Clone(); }
        }

        private Material Instance(Material shared)
        {
            return new Material(shared) { name = shared.name + " (Instance)", Owner = this };
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        public Color endColor = new Color(1f, 1f, 1f, 1f);
        private Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            // Any index past the end grows the list, and no position count is kept, where the
            // engine rejects an index beyond positionCount.
            Vector3[] copy = new Vector3[System.Math.Max(positions.Length, index + 1)];
            positions.CopyTo(copy, 0);
            copy[index] = position;
            positions = copy;
        }
    }

    public class Mesh : Object
    {
        private Vector3[] vertexArray = new Vector3[0];
        private int[] triangleArray = new int[0];
        private Vector2[] uvArray = new Vector2[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])vertexArray.Clone(); }
            set { vertexArray = (Vector3[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])triangleArray.Clone(); }
            // Unlike the engine, no index is checked against the vertex count, and uv is not
            // checked against it either.
            set { triangleArray = (int[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])uvArray.Clone(); }
            set { uvArray = (Vector2[])value.Clone(); }
        }
    }

    public class MeshFilter : Component
    {
        /// <summary>
        /// A plain field: the engine's mesh getter gives this filter its own copy of the shared
        /// mesh, while this stub gives back the mesh as set.
        /// </summary>
        public Mesh mesh;
    }
}
