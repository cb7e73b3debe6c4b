using CoverShooter;
using UnityEngine;

/// <summary>
/// One weapon of the WeaponItems catalogue. name is the Resources prefab name; replacedName is
/// the name shown.
/// </summary>
[System.Serializable]
public class Item
{
    public string name;
    public GameObject prefab;
    public WeaponType type;
    public string rarity;
    public string replacedName;
    public int damage;
    public Sprite sprite;
}
