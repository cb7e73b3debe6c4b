/*
 * Saves money and XP changes through SaveSystem at once. When a panel exists, it then runs a
 * delayed coroutine that spawns an animation prefab, or refreshes the text directly when no prefab
 * is set. The static Add methods also work with no panel; only the display is skipped. The level
 * is derived from XP, so AddXp compares the level before and after saving to detect a level-up.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Money and XP balances kept in SaveSystem. Changes show a popup after their delay; the popup's
/// animation end refreshes the matching text.
/// </summary>
public class MoneyPanelScript : MonoBehaviour
{
    public static MoneyPanelScript instance;

    // Every 100 XP is one level: level = XP / 100 + 1.
    private const int XpPerLevel = 100;

    [SerializeField]
    private Text MoneyText, XPText, LevelText;
    [SerializeField]
    private GameObject MoneyAnim, XPAnim, LevelUpAnim;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        RefreshMoneyText();
        RefreshXPText();
        RefreshLevelText();
    }

    public static int GetMoney()
    {
        return SaveSystem.GetInt("Money");
    }

    public static int GetLevel()
    {
        // Integer division, so 250 XP gives 250 / 100 + 1 = 3, and 0 XP gives level 1.
        return SaveSystem.GetInt("XP") / XpPerLevel + 1;
    }

    public static void AddMoney(int amount, float delay)
    {
        SaveSystem.SetInt("Money", GetMoney() + amount);
        if (instance)
        {
            // The coroutine runs on the panel, so destroying the panel during the delay drops the
            // display but not the saved balance.
            instance.StartCoroutine(instance.ShowMoney(amount, delay));
        }
    }

    public static void AddXp(int amount, float delay)
    {
        // Read before the XP is saved, so that comparing it with GetLevel afterwards shows whether
        // this gain crossed a multiple of 100. For example, 180 + 40 goes from level 2 to level 3.
        int level = GetLevel();
        SaveSystem.SetInt("XP", SaveSystem.GetInt("XP") + amount);
        if (instance)
        {
            instance.StartCoroutine(instance.ShowXp(amount, GetLevel() > level, delay));
        }
    }

    IEnumerator ShowMoney(int amount, float delay)
    {
        // The value is already saved before this wait; only its display is delayed.
        yield return new WaitForSeconds(delay);
        if (MoneyAnim)
        {
            Instantiate(MoneyAnim, transform).GetComponent<AddmoneyAnim>().Set(amount);
        }
        else
        {
            RefreshMoneyText();
        }
    }

    IEnumerator ShowXp(int amount, bool levelUp, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (XPAnim)
        {
            Text text = Instantiate(XPAnim, transform).GetComponentInChildren<Text>();
            if (text)
            {
                text.text = "+" + amount + " XP";
            }
        }
        else
        {
            RefreshXPText();
        }

        if (levelUp)
        {
            if (LevelUpAnim)
            {
                Instantiate(LevelUpAnim, transform);
            }
            else
            {
                RefreshLevelText();
            }
        }
    }

    public void RefreshMoneyText()
    {
        MoneyText.text = GetMoney().ToString();
    }

    public void RefreshXPText()
    {
        // Shows progress within the current level: 250 XP shows "50/100".
        XPText.text = SaveSystem.GetInt("XP") % XpPerLevel + "/" + XpPerLevel;
    }

    public void RefreshLevelText()
    {
        LevelText.text = GetLevel().ToString();
    }
}
