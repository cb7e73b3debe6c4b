/*
 * Builds the weapon menu at start from the WeaponItems asset in Resources. It first adds one entry
 * set to -1, then one entry per item that has a prefab, in index order. Afterwards the template
 * object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnWeaponItem : MonoBehaviour
{
    public GameObject Item;
    private WeaponItems weaponItems;

    private void Start()
    {
        weaponItems = Resources.Load("WeaponItems") as WeaponItems;

        List<int> prefabItems = new List<int>();
        List<int> noPrefabItems = new List<int>();
        for (int i = 0; i < weaponItems.Items.Length; i++)
        {

            if (weaponItems.Items[i].prefab)
                prefabItems.Add(i);
            else
            {
                noPrefabItems.Add(i);
            }
        }
        MenuItemG mItem = Instantiate<GameObject>(Item, transform).GetComponent<MenuItemG>();
        mItem.Set(-1);
        foreach (int p in prefabItems)
        {
            mItem = Instantiate<GameObject>(Item, transform).GetComponent<MenuItemG>();
            mItem.Set(p);
        }
        Destroy(Item);
    }

    private void Update()
    {
    }
}
