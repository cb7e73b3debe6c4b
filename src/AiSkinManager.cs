/*
 * Gives this AI a random skin material from those listed for its character ID, taking the first
 * child SkinnedMeshRenderer when none is assigned.
 */
using UnityEngine;

public class AiSkinManager : MonoBehaviour
{
    [SerializeField]
    private SkinnedMeshRenderer renderer;
    [SerializeField]
    private ClothItems clothItems;

    [SerializeField]
    private int characterID;

    void Start()
    {
        if (renderer == null)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                renderer = transform.GetChild(i).GetComponent<SkinnedMeshRenderer>();
                if (renderer)
                {
                    break;
                }
            }
        }

        ClothItems.SkinDat[] newten = clothItems.CharacterSkins[characterID].skinDats;

        // The integer Random.Range excludes its upper bound, so the index stays within skinDats.
        int rngskin = Random.Range(0, newten.Length);
        renderer.sharedMaterial = newten[rngskin].SkinMaterial;
    }
}
