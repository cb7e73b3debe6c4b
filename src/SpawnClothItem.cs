/*
 * Rebuilds a shop list each time it is enabled. It sets the menu's current shop type, shows the
 * saved selection, refreshes item state, and removes old entries except the template. It then
 * builds one entry per item. Costs and sprites come from ClothItems according to the shop type;
 * skins come from the saved character's skin list.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SpawnClothItem : MonoBehaviour
{
    [SerializeField] ClothItems clothitems;
    public MenuScript.ShopType shopType;
    [SerializeField] GameObject Item;

    private void OnEnable()
    {
        MenuScript ms = MenuScript.instatiate;
        ms.CurrentShopType = shopType;
        ms.ShowShopItem(SaveSystem.GetInt(ms.SelectedPrefName));

        ClothItem.RefreshItems();

        Item.SetActive(true);
        foreach (Transform t in transform)
        {
            if (t != Item.transform)
            {
                Destroy(t.gameObject);
            }
        }
        StartCoroutine(SpawnItems());
    }

    IEnumerator SpawnItems()
    {
        // Waiting until the end of the frame lets the Destroy calls from OnEnable take effect
        // before new entries are added.
        yield return new WaitForEndOfFrame();
        int[] cost = null;
        Sprite[] sprites = null;
        if (shopType == MenuScript.ShopType.Hat)
        {
            cost = clothitems.HatCost;
            sprites = clothitems.HatSprites;
        }
        if (shopType == MenuScript.ShopType.ChainSaw)
        {
            cost = clothitems.ChainSawCost;
            sprites = clothitems.ChainSawSprites;
        }
        if (shopType == MenuScript.ShopType.Horse)
        {
            cost = clothitems.HorseCost;
            sprites = clothitems.HorseSprites;
        }
        if (shopType == MenuScript.ShopType.Skins)
        {
            ClothItems.SkinDat[] skins = clothitems.CharacterSkins[SaveSystem.GetInt("Character")].skinDats;
            cost = new int[skins.Length];
            sprites = new Sprite[skins.Length];
            for (int i = 0; i < cost.Length; i++)
            {
                cost[i] = skins[i].cost;
                sprites[i] = skins[i].sprites;
            }
        }
        for (int i = 0; i < sprites.Length; i++)
        {
            ClothItem s = Instantiate<GameObject>(Item, transform).GetComponent<ClothItem>();
            s.Set(i, cost[i], sprites[i]);
            // In the hat shop, entries at indices 1 through 7 get their first child's Image tinted
            // white.
            if (i > 0 && i < 8 && shopType == MenuScript.ShopType.Hat)
            {
                s.transform.GetChild(0).GetComponent<Image>().color = Color.white;
            }
        }
        // The template stays hidden after serving as the source for each copy.
        Item.SetActive(false);
    }
}
