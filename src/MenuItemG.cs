/*
 * A menu slot that shows one weapon item. On enable it loads the shared WeaponItems asset into a
 * static field if it is not loaded yet. A slot with SelectItem unset then reads the weapon id
 * saved under "inventory" plus its index and passes it to Set, which fills the background, the
 * sprite and the texts. Select hands the id last given to Set, and the Exist flag, to
 * WeaponDetails.Show.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuItemG : MonoBehaviour
{
	public bool Exist=true;
	public int index;
	public bool SelectItem;

	/// <summary>
	/// Id last passed to Set (-1 for an empty slot); Select reports it.
	/// </summary>
	private int sid;

	/// <summary>
	/// Shared by every slot and loaded by the first OnEnable that finds it unset; Set reads it, so
	/// a load must have happened before Set is called.
	/// </summary>
	private static WeaponItems weaponItems;

	public Image ItemImage;
	public Color notExistColor;
	public Image itembg;
	public Image itemsprite;

	public Text ButtonText;
	public Text ButtonText2;
    public Text ButtonText3;

	public void Set(int id)
	{
		sid = id;
		// -1 marks an empty slot: it gets the first background, the sprite is hidden, a
		// placeholder label is shown, and the item lookup below is skipped.
		if(id==-1)
		{
			itembg.GetComponent<Image>().sprite = weaponItems.ItemBgs[0];
			itemsprite.gameObject.SetActive(false);
			ButtonText.text = "空";
			return;
		}
		if(!Exist)
		{
			ItemImage.color = notExistColor;
		}
		Item item = weaponItems.Items[id];

		itembg.sprite = weaponItems.GetItemBG(id);
		itemsprite.gameObject.SetActive(true);
		itemsprite.sprite = weaponItems.GetItemSprite(id);
	
		ButtonText.text = item.replacedName;

	    if (SelectItem)
	    {
	        var rar = item.rarity;
	        // Known rarity names map to short display strings; any other rarity text is shown
	        // unchanged.
	        switch (rar)
	        {
	            case "Common":
	                rar = "低";
	                break;
	            case "Uncommon":
	                rar = "中";
	                break;
	            case "Rare":
	                rar = "高";
	                break;
	            case "Epic":
	                rar = "极";
	                break;
	            case "Legendary":
	                rar = "Gold";
	                break;
	        }
	        ButtonText2.text = rar;
            ButtonText3.text = "伤害: " + item.damage;
        }
	}

	private void OnEnable()
	{
		if (!weaponItems)
		{
			weaponItems = Resources.Load("WeaponItems") as WeaponItems;
		}

		if (!SelectItem)
		{
			// A missing key yields -1, so an unsaved slot shows as empty.
			int weapon = PlayerPrefs.GetInt("inventory"+index, -1);
			Set(weapon);
		}
	}

	public void Select()
	{
		WeaponDetails.Show(sid, Exist);
	}
}
