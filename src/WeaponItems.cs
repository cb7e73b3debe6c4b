using UnityEngine;

[CreateAssetMenu(fileName = "WeaponItems", menuName = "GameObject/WeaponItems")]
public class WeaponItems : ScriptableObject
{
    public Item[] Items;

    /// <summary>
    /// [0] is the empty-slot background, then one per rarity in the order of Rarities.
    /// </summary>
    public Sprite[] ItemBgs;

    private static readonly string[] Rarities = { "Common", "Uncommon", "Rare", "Epic", "Legendary" };

    public Sprite GetItemBG(int id)
    {
        // An unknown rarity gives -1, so the empty-slot background.
        return ItemBgs[System.Array.IndexOf(Rarities, Items[id].rarity) + 1];
    }

    public Sprite GetItemSprite(int id)
    {
        return Items[id].sprite;
    }
}
