// Stand-in for UnityEngine's Renderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter, LODGroup and LOD: state only, with Unity's per-renderer material and mesh copies.
using System;

namespace UnityEngine
{
    public enum SkinQuality
    {
        Bone4 = 4
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        bool? m_Visible;

        public bool enabled { get; set; } = true;
        public int lightmapIndex { get; set; } = -1;

        public bool isVisible
        {
            get
            {
                if (m_Visible.HasValue)
                {
                    return m_Visible.Value;
                }
                // With no pinned value, a renderer counts as seen when any enabled camera has its
                // transform position in view. Unity instead tests the renderer's bounds.
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (enabled && gameObject.activeInHierarchy && c.enabled && c.Sees(transform.position))
                    {
                        return true;
                    }
                }
                return false;
            }
            // Writable here, unlike Unity, where isVisible is read-only; a set value pins every
            // later read and sends OnBecameVisible or OnBecameInvisible when it differs.
            set
            {
                bool was = isVisible;
                m_Visible = value;
                if (was != value)
                {
                    gameObject.SendMessage(value ? "OnBecameVisible" : "OnBecameInvisible");
                }
            }
        }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set => SetFirst(value);
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
        }

        public Material material
        {
            get => m_Materials.Length > 0 ? Own(0) : null;
            set => SetFirst(value);
        }

        void SetFirst(Material m)
        {
            m_Materials = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
            m_Materials[0] = m;
        }

        Material Own(int i)
        {
            Material m = m_Materials[i];
            if (m != null && !ReferenceEquals(m.m_Owner, this))
            {
                m = new Material(m) { name = m.name + " (Instance)", m_Owner = this };
                m_Materials = (Material[])m_Materials.Clone();
                m_Materials[i] = m;
            }
            return m;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public SkinQuality quality { get; set; }

        public void BakeMesh(Mesh mesh)
        {
            if (sharedMesh != null)
            {
                mesh.CopyFrom(sharedMesh);
            }
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        public Mesh mesh
        {
            get
            {
                Mesh m = sharedMesh;
                if (m == null || !ReferenceEquals(m.m_Owner, this))
                {
                    m = new Mesh { m_Owner = this };
                    if (sharedMesh != null)
                    {
                        m.CopyFrom(sharedMesh);
                        m.name = sharedMesh.name + " Instance";
                    }
                    sharedMesh = m;
                }
                return m;
            }
            set
            {
                sharedMesh = value;
                if (value != null)
                {
                    value.m_Owner = this;
                }
            }
        }
    }

    public struct LOD
    {
        public Renderer[] renderers;
    }

    public class LODGroup : Component
    {
        LOD[] m_LODs = new LOD[0];

        public bool enabled { get; set; } = true;

        public LOD[] GetLODs() => (LOD[])m_LODs.Clone();
    }
}
