using UnityEngine;

/// <summary>
/// Emote catalogue: names[id] names the Resources clip "E_" + name, sprites[id] its button icon.
/// </summary>
[CreateAssetMenu(fileName = "Emojitems", menuName = "GameObject/Emojitems")]
public class Emojitems : ScriptableObject
{
    public string[] names;
    public Sprite[] sprites;

    public Sprite GetSprite(int id)
    {
        return sprites[id];
    }
}
