/*
 * Equips an AI character with one weapon at start. Start either keeps the inspector's WeaponID or
 * draws one at random from the shared weapon item list. SetWeapon then spawns that item's prefab
 * under a hand transform, puts it in slot 0 of the CharacterMotor's weapon array and tells the
 * motor to select it. SetWeapon reads characterMotor, so Start must fetch that component first.
 */
using CoverShooter;
using UnityEngine;

public class AIInventory : MonoBehaviour
{

    private CharacterMotor characterMotor;
    [SerializeField]
    private Transform WeaponPlaceTransform;

    public int WeaponID;
    public bool RandomWeapon = true;

    void Start()
    {
        characterMotor = GetComponent<CharacterMotor>();

        if (RandomWeapon == true)
        {
            // Redraws until the drawn item has a prefab and is not a chainsaw type; the integer
            // Random.Range excludes its upper bound, so WeaponID is always a valid index.
            do
            {
                WeaponID = Random.Range(0, IngameScript.weaponItems.Items.Length);
            }
            while (IngameScript.weaponItems.Items[WeaponID].prefab == null || IngameScript.weaponItems.Items[WeaponID].type == WeaponType.ChainSaw);
            SetWeapon(WeaponID, 0);
        }
        else
        {
            SetWeapon(WeaponID, 0);
        }
    }
    private void SetWeapon(int id, int index)
    {
        Item itemb = IngameScript.weaponItems.Items[id];
        WeaponDescription[] weapons = characterMotor.Weapons;
        // Falls back to the Animator's right-hand bone when no mount point was assigned in the
        // inspector.
        if (WeaponPlaceTransform == null)
        {
            WeaponPlaceTransform = GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightHand);
        }
        GameObject weapon = Object.Instantiate(itemb.prefab, WeaponPlaceTransform);
        Gun gun = weapon.GetComponent<Gun>();
        if (gun)
        {
            gun.weaponID = id;
        }
        weapon.name = itemb.name;
        // Destroys the slot's previous weapon object, so only the new one stays parented to the
        // hand.
        if (weapons[index].Item)
        {
            Object.Destroy(weapons[index].Item);
        }
        weapons[index].Item = weapon;
        weapons[index].Type = itemb.type;
        characterMotor.Weapons = weapons;
        // InputWeapon takes the 1-based slot, so the weapon just placed at index is slot index + 1.
        characterMotor.InputWeapon(index + 1);
    }
}
