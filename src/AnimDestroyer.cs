/*
 * Destroyer refreshes the money panel's level text when isLevelUp is set, or its XP text
 * otherwise, if the panel exists, and then destroys this object.
 */
using UnityEngine;

public class AnimDestroyer : MonoBehaviour
{

    [SerializeField]
    private bool isLevelUp;

    public void Destroyer()
    {
        if (MoneyPanelScript.instance)
        {
            if (isLevelUp == true)
            {
                MoneyPanelScript.instance.RefreshLevelText();
            }
            else
            {
                MoneyPanelScript.instance.RefreshXPText();
            }
        }
        Destroy(gameObject);
    }
}
