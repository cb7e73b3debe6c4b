namespace CoverShooter
{
    public enum WeaponType
    {
        Pistol,
        Rifle,
        Tool,
        ChainSaw,
        Medkit
    }
}
