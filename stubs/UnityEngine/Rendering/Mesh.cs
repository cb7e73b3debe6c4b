// Stand-in for UnityEngine's Mesh (vertex data and sub-meshes as index arrays; getters hand out copies like Unity) and UnityEngine.Rendering.IndexFormat.
using System;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum IndexFormat
    {
        UInt16 = 0
    }
}

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_UV = new Vector2[0];
        Vector2[] m_UV2 = new Vector2[0];
        Vector2[] m_UV3 = new Vector2[0];
        int[][] m_SubMeshes = { new int[0] };
        internal Object m_Owner;

        public IndexFormat indexFormat { get; set; } = IndexFormat.UInt16;
        /// <summary>
        /// Always true here, unlike Unity, where a mesh imported without read/write access reports
        /// false.
        /// </summary>
        public bool isReadable => true;
        public int vertexCount => m_Vertices.Length;

        public Vector3[] vertices
        {
            get => Copy(m_Vertices);
            set => m_Vertices = Copy(value);
        }

        public Vector3[] normals
        {
            get => Copy(m_Normals);
            set => m_Normals = Copy(value);
        }

        public Vector2[] uv
        {
            get => Copy(m_UV);
            set => m_UV = Copy(value);
        }

        public Vector2[] uv2
        {
            get => Copy(m_UV2);
            set => m_UV2 = Copy(value);
        }

        public Vector2[] uv3
        {
            get => Copy(m_UV3);
            set => m_UV3 = Copy(value);
        }

        public int subMeshCount
        {
            get => m_SubMeshes.Length;
            set
            {
                int[][] s = new int[Math.Max(value, 0)][];
                for (int i = 0; i < s.Length; i++)
                {
                    s[i] = i < m_SubMeshes.Length ? m_SubMeshes[i] : new int[0];
                }
                m_SubMeshes = s;
            }
        }

        public int[] triangles
        {
            get
            {
                int n = 0;
                foreach (int[] s in m_SubMeshes)
                {
                    n += s.Length;
                }
                int[] all = new int[n];
                n = 0;
                foreach (int[] s in m_SubMeshes)
                {
                    s.CopyTo(all, n);
                    n += s.Length;
                }
                return all;
            }
            // Indices are not checked against vertexCount here, unlike Unity, which rejects
            // triangles that point past the last vertex.
            set => m_SubMeshes = new[] { Copy(value) };
        }

        public int[] GetTriangles(int submesh) => Copy(m_SubMeshes[Check(submesh)]);

        public void SetTriangles(int[] triangles, int submesh) => m_SubMeshes[Check(submesh)] = Copy(triangles);

        int Check(int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Length)
            {
                throw new IndexOutOfRangeException("Failed getting triangles. Submesh index is out of bounds.");
            }
            return submesh;
        }

        internal void CopyFrom(Mesh source)
        {
            m_Vertices = Copy(source.m_Vertices);
            m_Normals = Copy(source.m_Normals);
            m_UV = Copy(source.m_UV);
            m_UV2 = Copy(source.m_UV2);
            m_UV3 = Copy(source.m_UV3);
            m_SubMeshes = Array.ConvertAll(source.m_SubMeshes, Copy);
            indexFormat = source.indexFormat;
        }

        static T[] Copy<T>(T[] a) => a != null ? (T[])a.Clone() : new T[0];
    }
}
