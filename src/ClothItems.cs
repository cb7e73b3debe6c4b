/*
 * Asset holding the shop catalog: sprite, cost and model arrays for hats, chainsaws and horses,
 * plus per-character skin lists.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "ClothItems", menuName = "GameObject/ClothItems")]
public class ClothItems : ScriptableObject
{
    /// <summary>
    /// Each character has its own array of skins, each pairing an icon, a price and a material.
    /// </summary>
    [System.Serializable]
    public class CharacterSkin
    {
        public SkinDat[] skinDats;
    }

    
    [System.Serializable]
    public class SkinDat
    {
        public Sprite sprites;
        public int cost;
        public Material SkinMaterial;
    }
    public Sprite[] HatSprites;
    public int[] HatCost;
    public GameObject[] HatModels;

    public Sprite[] ChainSawSprites;
    public int[] ChainSawCost;
    public GameObject[] ChainSawModels;

    
    public CharacterSkin[] CharacterSkins;

    public Sprite[] HorseSprites;
    public int[] HorseCost;
    public GameObject[] HorseModels;
}
