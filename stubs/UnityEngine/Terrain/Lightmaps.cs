// Stand-in for UnityEngine's LightmapSettings and LightmapData: the scene's lightmap list, handed out and stored as copies like Unity.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class LightmapData
    {
        public Texture2D lightmapColor { get; set; }
    }

    public static class LightmapSettings
    {
        static LightmapData[] maps = new LightmapData[0];

        static LightmapSettings()
        {
            Player.Resetting += () => maps = new LightmapData[0];
        }

        public static LightmapData[] lightmaps
        {
            get { return Copy(maps); }
            set { maps = Copy(value); }
        }

        static LightmapData[] Copy(LightmapData[] a)
        {
            return Array.ConvertAll(a, d => d == null ? null : new LightmapData { lightmapColor = d.lightmapColor });
        }
    }
}
