/*
 * Appends one lightmap made from the assigned texture to the scene's lightmaps on Start and points
 * this object's skinned mesh renderer at it. Without that renderer nothing changes.
 */
using UnityEngine;

public class AddLightMap : MonoBehaviour {
    public LightmapData lightmapData;
    public Texture2D texture;

    public void Start() {
        SkinnedMeshRenderer rend = GetComponent<SkinnedMeshRenderer>();
        if (rend) {
            lightmapData = new LightmapData();
            lightmapData.lightmapColor = texture;
            LightmapData[] datas = LightmapSettings.lightmaps;
            LightmapData[] newdatas = new LightmapData[datas.Length + 1];
            for (int i = 0; i < datas.Length; i++) {
                newdatas[i] = datas[i];
            }
            newdatas[datas.Length] = lightmapData;
            LightmapSettings.lightmaps = newdatas;
            // The old length is the new entry's index, e.g. 3 existing maps put it at index 3.
            rend.lightmapIndex = datas.Length;
        }
    }
}
