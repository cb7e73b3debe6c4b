/*
 * Drives the on-screen ammo counter for the local player. A single instance registers itself in
 * Awake. While enabled, a coroutine polls every 0.15 seconds for the player's CharacterMotor and
 * current gun. It hides the counter when there is no gun, the gun is a chainsaw or the player is
 * dead; otherwise it shows the counter and writes clip and reserve counts through the static Set.
 * Show and Hide use the text object's active state as the visible flag, so repeated calls change
 * nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AmmoGui : MonoBehaviour
{
    [SerializeField]
    private Text text;
    [SerializeField]
    private Text textAll;
    /// <summary>
    /// Static calls go to the most recently awakened AmmoGui and are ignored while none exists.
    /// </summary>
    private static AmmoGui instance;

    private Image image;
    private CoverShooter.CharacterMotor motor;
    private int currentWeapon;
    private CoverShooter.Gun gun;
    private WaitForSeconds w015 = new WaitForSeconds(0.15f);
    private static Color noammo = new Color(1f, 0.4858491f, 0.5250441f);

    private void Awake()
    {
        instance = this;
        image = GetComponent<Image>();
        Hide();
    }

    void Start()
    {

    }
    private void OnEnable()
    {
        StartCoroutine(Check());
    }
    private void OnDisable()
    {
        Hide();
    }

    public static void Set(int ammo, int all)
    {
        if (instance)
        {
            instance.text.text = ammo + "|";
            instance.textAll.text = all.ToString();
            // Uses the no-ammo color only when clip and reserve are both empty: Set(0, 0) tints
            // both texts, while Set(0, 30) stays white.
            if(ammo+all==0)
            {
                instance.text.color = noammo;
                instance.textAll.color = noammo;
            }
            else
            {
                instance.text.color = Color.white;
                instance.textAll.color = Color.white;
            }
        }
    }

    public static void Show()
    {
        if (instance && !instance.text.gameObject.activeSelf)
        {
            for (int i = 0; i < instance.transform.childCount; i++)
            {
                instance.transform.GetChild(i).gameObject.SetActive(true);
            }

            instance.text.gameObject.SetActive(true);
            // In these modes the reserve count is shown and the background image hidden; in other
            // modes only the clip text and its image appear.
            if (IngameManager.isBattleRoyale == true || GameModes.Breadinfection == true || GameModes.BreadinfectionParty == true)
            {
                instance.image.enabled = false;
                instance.textAll.gameObject.SetActive(true);
            }
            else
            {
                instance.image.enabled = true;
                instance.textAll.gameObject.SetActive(false);
            }
        }
    }

    public static void Hide()
    {
        if (instance)
        {
            if (instance.image)
            {
                if (instance.text.gameObject.activeSelf)
                {
                    instance.image.enabled = false;

                    instance.text.gameObject.SetActive(false);
                    instance.textAll.gameObject.SetActive(false);
                    for (int i = 0; i < instance.transform.childCount; i++)
                    {
                        instance.transform.GetChild(i).gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    IEnumerator Check()
    {
        while (true)
        {
            yield return w015;
            // Keeps looking up the player motor while it is missing or destroyed.
            if (!motor)
            {
                motor = CoverShooter.CharacterMotor.myPlayer;
            }
            if (motor != null)
            {
                gun = motor.Gun;
                if (gun == null || gun.isChainSaw || !motor.IsAlive)
                {
                    Hide();
                    // Skips Set, so a hidden counter keeps its last values.
                    continue;
                }
                else
                {
                    Show();
                }

                Set(gun.Clip, gun.AllClip);
            }
        }
    }
}
