/*
 * Attaches a prebaked lightmap texture to this object's renderer by matching the object's name
 * against the names in a PreLightMaps asset. Awake either points the renderer at a lightmap
 * already in LightmapSettings, or it reserves an index past the end and queues the texture ID in a
 * static list shared by all instances. The first Start after those Awakes appends every queued
 * texture to the scene lightmaps and clears the list. The reserved indices only line up if all
 * Awakes run before that Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class AddPreLightmaps : MonoBehaviour
{
    [SerializeField]
    private PreLightMaps preLightMaps;
    private static List<int> AddIDs = new List<int>();

    private void Start()
    {
        if (AddIDs.Count > 0)
        {
            LightmapData[] lightmapDatas = LightmapSettings.lightmaps;

            LightmapData[] combinedLightmaps = new LightmapData[lightmapDatas.Length + AddIDs.Count];

            for (int i = 0; i < lightmapDatas.Length; i++)
            {
                combinedLightmaps[i] = lightmapDatas[i];
            }
            for (int i = 0; i < AddIDs.Count; i++)
            {
                LightmapData data = new LightmapData();
                data.lightmapColor = preLightMaps.lightMaps[AddIDs[i]];
                combinedLightmaps[lightmapDatas.Length + i] = data;
            }

            LightmapSettings.lightmaps = combinedLightmaps;

            // Clearing makes any later Start in the same pass skip, and the next batch of Awakes
            // queues from zero.
            AddIDs.Clear();
        }
    }

    private void Awake()
    {
        int id = -1;

        // Walks LightMapNames with the lightMaps bound, so the two arrays are treated as parallel;
        // the first name equal to this object's name wins.
        for (int i = 0; i < preLightMaps.lightMaps.Length; i++)
        {
            if (preLightMaps.LightMapNames[i] == transform.name)
            {
                id = i;
                break;
            }
        }

        if (id != -1)
        {
            Texture2D lightmapPresent = preLightMaps.lightMaps[id];
            LightmapData[] lightmapDatas = LightmapSettings.lightmaps;
            int lmID = -1;
            for (int i = 0; i < lightmapDatas.Length; i++)
            {
                if (lightmapDatas[i].lightmapColor == lightmapPresent)
                {
                    lmID = i;
                    break;
                }
            }

            if (lmID == -1)
            {
                // Example: with 3 scene lightmaps and 2 IDs already queued, this renderer gets
                // index 5, which is where Start appends its texture as the third added entry.
                GetComponent<Renderer>().lightmapIndex = LightmapSettings.lightmaps.Length + AddIDs.Count;

                AddIDs.Add(id);
                
            }
            else
            {
                GetComponent<Renderer>().lightmapIndex = lmID;
            }
        }
        else
        {
            Debug.LogError("Not exist PreLightMap: " + transform.name, transform);
        }
    }
}
