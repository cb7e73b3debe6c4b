// Stand-in for UnityEngine's Material (colour, shader, main texture, per-property texture offset/scale) and Shader (a name).
using System;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader and never null, unlike Unity, which returns null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        struct TexST
        {
            public string name;
            public Vector2 offset;
            public Vector2 scale;
        }

        TexST[] m_TexST = new TexST[0];
        internal Object m_Owner;

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            m_TexST = (TexST[])source.m_TexST.Clone();
        }

        int Find(string name)
        {
            int i = Array.FindIndex(m_TexST, t => t.name == name);
            if (i < 0)
            {
                Array.Resize(ref m_TexST, m_TexST.Length + 1);
                i = m_TexST.Length - 1;
                m_TexST[i] = new TexST { name = name, scale = Vector2.one };
            }
            return i;
        }

        public Vector2 GetTextureOffset(string name) => Array.Find(m_TexST, t => t.name == name).offset;

        public Vector2 GetTextureScale(string name)
        {
            int i = Array.FindIndex(m_TexST, t => t.name == name);
            return i < 0 ? Vector2.one : m_TexST[i].scale;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            int i = Find(name);
            m_TexST[i].offset = value;
        }

        public void SetTextureScale(string name, Vector2 value)
        {
            int i = Find(name);
            m_TexST[i].scale = value;
        }
    }
}
