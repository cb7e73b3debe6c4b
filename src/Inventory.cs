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
        Item itemb = IngameScript.weaponItems.Items[weaponId];
        WeaponDescription[] array = characterMotor.Weapons;
        int index = -1;
        for (int i = 0; i < array.Length; i++)
        {
            if (!array[i].Item)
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
            array = characterMotor.Weapons;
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
        GameObject gameObject = (GameObject)Object.Instantiate(itemb.prefab, WeaponPlaceTransform);
        Gun component = gameObject.GetComponent<Gun>();
        if (component)
        {
            component.weaponID = weaponId;
            if (allclip != -1)
            {
                component.AllClip = allclip;
            }
            if (clip != -1)
            {
                component.Clip = clip;
            }
        }
        gameObject.name = itemb.name;
        if (array[index].Item)
        {
            Object.Destroy(array[index].Item);
        }
        array[index].Item = gameObject;
        array[index].Type = itemb.type;
        characterMotor.Weapons = array;
        // An automatic pick-up fills a free slot and keeps the held weapon in hand.
        bool select = !autoPickUp || replaced || characterMotor.CurrentWeapon == 0;
        characterMotor.InputWeapon(select ? index + 1 : characterMotor.CurrentWeapon);
    }
}
