/*
 * An asset, created from the asset menu, that holds lightmap textures next to an array of name
 * strings.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PreLightMaps", menuName = "GameObject/PreLightMaps")]
public class PreLightMaps : ScriptableObject
{
	public Texture2D[] lightMaps;

	public string[] LightMapNames;
}
