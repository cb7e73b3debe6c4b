/*
 * Kinds of weapon. DropWeapon never spawns a pickup for ChainSaw.
 */
namespace CoverShooter
{
    public enum WeaponType
    {
        Pistol,
        ChainSaw,
        Medkit
    }
}
