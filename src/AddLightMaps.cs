/*
 * On Awake, appends one lightmap per serialized texture after the scene's existing ones and stores
 * the old count in the static originalLenght. Texture i lands at originalLenght + i, so with 4
 * existing maps texture 0 sits at index 4.
 */
using UnityEngine;

public class AddLightMaps : MonoBehaviour {

    [SerializeField]
    private Texture2D[] textures;
    public static int originalLenght;

    void Awake() {
        LightmapData[] OriginalLightmaps = LightmapSettings.lightmaps;
        originalLenght = OriginalLightmaps.Length;
        LightmapData[] lightmaps = new LightmapData[OriginalLightmaps.Length + textures.Length];
        for (int i = 0; i < OriginalLightmaps.Length; i++) {
            lightmaps[i] = OriginalLightmaps[i];
        }
        for (int i = 0; i < textures.Length; i++) {
            LightmapData newdata = new LightmapData();
            newdata.lightmapColor = textures[i];
            lightmaps[OriginalLightmaps.Length + i] = newdata;
        }
        LightmapSettings.lightmaps = lightmaps;
    }
}
