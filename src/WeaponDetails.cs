using UnityEngine;

/// <summary>
/// Details popup of a weapon, shown through a MenuItemG with SelectItem set. Equip puts the shown
/// weapon into the inventory slot chosen with MenuScript.ChangeItem.
/// </summary>
public class WeaponDetails : MonoBehaviour
{
    static WeaponDetails instance;

    [SerializeField]
    private GameObject panel;
    [SerializeField]
    private MenuItemG item;
    [SerializeField]
    private GameObject equipButton;

    private int shownId;

    void Awake()
    {
        instance = this;
    }

    public static void Show(int id, bool exist)
    {
        if (!instance)
        {
            return;
        }
        instance.shownId = id;
        instance.panel.SetActive(true);
        instance.item.Set(id);
        instance.equipButton.SetActive(exist);
    }

    public void Equip()
    {
        PlayerPrefs.SetInt("inventory" + MenuScript.ChangeItemIndex, shownId);
        // Active slots show the new weapon now; inactive ones read it in their OnEnable.
        foreach (MenuItemG slot in FindObjectsOfType<MenuItemG>())
        {
            if (!slot.SelectItem && slot.index == MenuScript.ChangeItemIndex)
            {
                slot.Set(shownId);
            }
        }
        panel.SetActive(false);
    }
}
