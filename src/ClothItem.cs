/*
 * Shows one shop item tile and handles its press. Each live tile subscribes to a static refresh
 * event in Start and unsubscribes in OnDestroy, so RefreshItems redraws every tile after a
 * selection changes. Owned or zero-cost items are selected directly. Other items are offered
 * through MenuScript's buy button when the money covers the cost.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClothItem : MonoBehaviour
{
    public GameObject Selected;
    public Text Cost;
    public int id,cost;

    private delegate void Refresh();
    private static Refresh RefreshEvent;
    public Image image;
    public void Set(int _id,int _cost,Sprite sprite)
    {
        image.sprite = sprite;
        id = _id;
        cost = _cost;
       

    }
    public static void RefreshItems()
    {
        if (RefreshEvent != null)
            RefreshEvent();

    }

    // Start is called before the first frame update
    void Start()
    {
        RefreshEvent += RefreshItem;
        RefreshItem();
        Cost.text = cost.ToString();

    }

    private void OnDestroy()
    {
        RefreshEvent -= RefreshItem;
    }

    public void RefreshItem()
    {
        MenuScript menuScript = MenuScript.instatiate;
        // The selected item shows its marker and hides the price. Owned or zero-cost items hide
        // both, and any other item shows only its price.
        if (SaveSystem.GetInt(menuScript.SelectedPrefName) == id)
        {
            Selected.SetActive(true);
            Cost.gameObject.SetActive(false);
        }
        else
        {
            if (SaveSystem.HasKey(menuScript.AvailablePrefName + id.ToString())|| cost==0)
            {
                Selected.SetActive(false);
                Cost.gameObject.SetActive(false);
            }
            else
            {
                Selected.SetActive(false);
                Cost.gameObject.SetActive(true);
            }
        }
    }

    public void Press()
    {
        MenuScript menuScript = MenuScript.instatiate;
        if (SaveSystem.HasKey(menuScript.AvailablePrefName + id.ToString())|| cost == 0)
        {
            menuScript.SetShopItem(id);
            RefreshItems();
            menuScript.Donthaveenught.SetActive(false);
            menuScript.BuyButton.SetActive(false);
        }
        else
        {
            // Stores id and cost on MenuScript for the buy button. The preview below is shown
            // whether or not there is enough money.
            if (MoneyPanelScript.GetMoney() >= cost)
            {
                menuScript.selectedID = id;
                menuScript.selectedcost = cost;
                menuScript.Donthaveenught.SetActive(false);
                menuScript.BuyButton.SetActive(true);
            }
            else
            {
                menuScript.BuyButton.SetActive(false);
                menuScript.Donthaveenught.SetActive(true);
            }
            menuScript.ShowShopItem(id);
            
        }
    }
}
