using CoverShooter;
using UnityEngine;

/// <summary>
/// The local player's weapon slots. A picked-up weapon goes into the first empty slot; with none
/// empty it replaces the held one, which is dropped. allclip and clip are -1 for a fresh weapon.
/// </summary>
public class Inventory : MonoBehaviour
{
    private CharacterMotor characterMotor;
    [SerializeField]
    private Transform WeaponPlaceTransform;

    public void PickUpWeapon(int weaponId, int allclip, int clip, bool autoPickUp)
    {
        if (!characterMotor)
        {
            characterMotor = GetComponent<CharacterMotor>();
        }
        Item item = IngameScript.weaponItems.Items[weaponId];
        WeaponDescription[] weapons = characterMotor.Weapons;
        int index = -1;
        for (int i = 0; i < weapons.Length; i++)
        {
            if (!weapons[i].Item)
            {
                index = i;
                break;
            }
        }
        bool replaced = index == -1;
        if (replaced)
        {
            index = Mathf.Max(characterMotor.CurrentWeapon - 1, 0);
            characterMotor.DropWeapon(index);
            weapons = characterMotor.Weapons;
        }
        if (WeaponPlaceTransform == null)
        {
            Animator animator = GetComponent<Animator>();
            WeaponPlaceTransform = animator ? animator.GetBoneTransform(HumanBodyBones.RightHand) : null;
            if (WeaponPlaceTransform == null)
            {
                WeaponPlaceTransform = transform;
            }
        }
        GameObject weaponObject = Object.Instantiate(item.prefab, WeaponPlaceTransform);
        Gun gun = weaponObject.GetComponent<Gun>();
        if (gun)
        {
            gun.weaponID = weaponId;
            if (allclip != -1)
            {
                gun.AllClip = allclip;
            }
            if (clip != -1)
            {
                gun.Clip = clip;
            }
        }
        weaponObject.name = item.name;
        if (weapons[index].Item)
        {
            Object.Destroy(weapons[index].Item);
        }
        weapons[index].Item = weaponObject;
        weapons[index].Type = item.type;
        characterMotor.Weapons = weapons;
        // An automatic pick-up fills a free slot and keeps the held weapon in hand.
        bool select = !autoPickUp || replaced || characterMotor.CurrentWeapon == 0;
        characterMotor.InputWeapon(select ? index + 1 : characterMotor.CurrentWeapon);
    }
}
