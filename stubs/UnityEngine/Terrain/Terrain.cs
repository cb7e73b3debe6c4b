// Stand-in for UnityEngine's Terrain, TerrainData, TreeInstance and TreePrototype: tree data kept as Unity hands it out (arrays are copies).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Holds state only: unlike Unity's Terrain, nothing here renders the terrain or its trees.
    /// </summary>
    [Serializable]
    public struct TreeInstance
    {
        public Vector3 position;
        public float widthScale;
        public float heightScale;
        public float rotation;
        public Color32 color;
        public Color32 lightmapColor;
        public int prototypeIndex;
    }

    public sealed class TreePrototype
    {
        public GameObject prefab { get; set; }
    }

    public sealed class TerrainData : Object
    {
        TreeInstance[] trees = new TreeInstance[0];
        TreePrototype[] prototypes = new TreePrototype[0];

        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);

        public TreeInstance[] treeInstances
        {
            get { return (TreeInstance[])trees.Clone(); }
            set { trees = (TreeInstance[])value.Clone(); }
        }

        public int treeInstanceCount
        {
            get { return trees.Length; }
        }

        public TreePrototype[] treePrototypes
        {
            get { return Array.ConvertAll(prototypes, p => new TreePrototype { prefab = p.prefab }); }
            set { prototypes = Array.ConvertAll(value, p => new TreePrototype { prefab = p.prefab }); }
        }
    }

    public sealed class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
        public int lightmapIndex { get; set; } = -1;

        public static Terrain activeTerrain
        {
            get { return Array.Find(FindObjectsOfType<Terrain>(), t => t.enabled); }
        }

        public Vector3 GetPosition()
        {
            return transform.position;
        }
    }
}
