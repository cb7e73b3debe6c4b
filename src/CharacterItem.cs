/// <summary>
/// An entry of the shop's character tab: showing it puts the shop on the character keys.
/// </summary>
public class CharacterItem : ClothItem
{
    void OnEnable()
    {
        MenuScript.instatiate.CurrentShopType = MenuScript.ShopType.Character;
        RefreshItem();
    }
}
