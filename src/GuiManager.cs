/*
 * Runs the in-game HUD as a scene singleton: other scripts reach it through the static instance
 * and call its Show, Hide and Set methods to switch screens, control sets, scope, emoji, winner
 * and kill messages. Each LateUpdate it also moves three kinds of world-anchored overlay: a small
 * pool of floating damage texts, pickup buttons that are paired by list index with the world items
 * they belong to, and a health bar that follows a target. A pickup press goes through PickUp,
 * which opens doors, starts revives, or adds wood or a weapon, and then destroys the item's
 * network object. Awake must run first, because it sizes the damage arrays and finds the health
 * bar parent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ControlFreak2;
using CoverShooter;

public class GuiManager : MonoBehaviour
{
	public GameObject endScreenGui;
	public GameObject ResetButton;
	public GameObject MenuButton;
	public GameObject EnterButton;
	/// <summary>
	/// Assigned in Awake, so the most recently woken GuiManager is the one other scripts reach.
	/// </summary>
	public static GuiManager instance;
	public BuildBtn buildBtn;
	public Text TimeText;
	[SerializeField]
	GameObject[] EndScreenHide;
	[SerializeField]
	Text KilledText;
    [SerializeField]
    Text WinnerText;
	[SerializeField]
	GameObject[] PlayerControllsG;
	[SerializeField]
	GameObject[] VehicleControllsG;
	[SerializeField]
	TouchJoystickSpriteAnimator JoystickHat;
	[SerializeField]
	TouchButtonSpriteAnimator FireHat;
	[SerializeField]
	Sprite JoystickHatImage;
	[SerializeField]
	Sprite RunImage;
	[SerializeField]
	Sprite[] FireHatImages;
	[SerializeField]
	Sprite WormImage;
	[SerializeField]
	HitMarker hitmarker;
	public Transform StartWaveText;
	public GameObject[] EditModeOn;
	public GameObject[] EditModeOff;
	public GameObject EndRevival;
	public InventoryGui inventoryGui;
	public Text EmojiText;
	public PotionButton potionButton;
	public Text WoodText;
	public GameObject OneMore;
    public BuildObjGui BuildItems;
	List<Transform> PickUpButtons = new List<Transform>();
	List<Transform> PickUpItem = new List<Transform>();
	GameObject TreeHealthParent;
	RectTransform THParentRect;
	public RectTransform BuildTick;

	[SerializeField]
	Image TreeHealth;

	[SerializeField]
	GameObject EmojisPrefab;

	[SerializeField]
	Transform ButtonBlocker;

	[SerializeField]
	Text[] DamageTexts;

	public ReviveGui Revive;
	public Image Scope;
	public Animator ScopeAnimator;
	public GameObject FireButton;
	/// <summary>
	/// Holds the fire button's visibility from before the scope opened, so that closing the scope
	/// can restore it.
	/// </summary>
	bool lastfireActive;
	public Text RespawnText;
	public GameObject Emojis;
	public Emojitems emojitems;
	Transform FollowTreeHealth;
	Vector3 FollowPoint;

	public void ScopeSetActive(bool active)
	{
		
		if (active)
		{
			// Two calls with true in a row would store the state that was already forced on, and
			// closing the scope would then leave the fire button shown.
			lastfireActive = FireButton.activeSelf;
			FireButton.SetActive(true);
		}
		else
		{
			FireButton.SetActive(lastfireActive);
		}
		Scope.gameObject.SetActive(active);
		
	}

	public void ScopeShotAnim()
	{
		if (Scope.gameObject.activeSelf)
		{
			ScopeAnimator.SetTrigger("Shot");

		}
	}

	public void ShowButtonBlocker(bool state)
	{
		if(state)
		{
			// The blocker is moved to the last sibling so it draws over the other children of its
			// parent and catches their clicks.
			ButtonBlocker.transform.SetAsLastSibling();
		}
		ButtonBlocker.gameObject.SetActive(state);
	}

	public void ShowEmojiText(int id)
	{
		// -1 and the two revive emoji ids, reviveEmoji and the one after it, do not bring up the emoji text.
		if (id != -1 && id!= IngameManager.instance.reviveEmoji&& id != IngameManager.instance.reviveEmoji+1)
		{
			EmojiText.gameObject.SetActive(true);
			EmojiText.text = "";
		}
	}

	public void ShowHitmarker(Transform Target)
	{
		// Switching the marker off and on runs its OnEnable again, which resets the alpha to 1, so
		// a new hit shows at full opacity even while an earlier one is still fading.
		hitmarker.gameObject.SetActive(false);
		hitmarker.gameObject.SetActive(true);
		hitmarker.Target = Target;
	}
	bool isBossHealth;
	public void ShowTreeHealth(float value, Transform follow, Vector3 _FollowPoint,bool _isBoss = false,bool _isRevive=false)
	{
		isBossHealth = _isBoss;
		// The bar shrinks to 0.8 of its current scale and tweens back to one with an elastic ease,
		// which makes a pop on every call.
		TreeHealthParent.transform.localScale *= 0.8f;
		TreeHealthParent.transform.DOScale(Vector3.one, 1).SetEase(Ease.OutElastic);
		TreeHealthParent.SetActive(true);
		if(_isBoss)
		{
			TreeHealth.color = new Color(1, 0.1464f, 0.172f, 0.5647f);
			// LateUpdate overwrites this position every frame while a follow target and the local
			// player both exist.
			THParentRect.anchoredPosition = new Vector3(0, 164.7f, 0);
		}
		else if(_isRevive)
		{
			TreeHealth.color = new Color(1, 1, 1, 0.6f);
		}
		else
		{
			TreeHealth.color = new Color(0.6382f, 1, 0.523f, 0.5294f);
		}
		// Image.fillAmount is a fraction from 0 to 1, so value is the share of health that
		// remains.
		TreeHealth.fillAmount = value;
		FollowTreeHealth = follow;
		FollowPoint = _FollowPoint;
	}
	public void ShowEmojis()
	{
		// Acts as a toggle: the first call creates the panel under the first child, and the next
		// call destroys it. After the destroy, Unity's overloaded == reports the field as null, so
		// the call after that creates a new panel.
		if (Emojis == null)
		{
			Emojis = Instantiate(EmojisPrefab, this.transform.GetChild(0));
		}
		else
		{
			Destroy(Emojis);
		}
	}
	private void Awake()
	{
		instance = this;
		ScopeAnimator = Scope.GetComponent<Animator>();
		// The mode is read from PlayerPrefs and defaults to 1 when unset. A value of 4 hides the
		// reset button.
		if (PlayerPrefs.GetInt("Mode", 1) == 4)
		{
			FindObjectOfType<GuiManager>().ResetButton.SetActive(false);
		}
		if (TreeHealth)
		{
			// TreeHealthParent and THParentRect are only set when a TreeHealth image is assigned.
			TreeHealthParent = TreeHealth.transform.parent.gameObject;
			THParentRect = TreeHealthParent.GetComponent<RectTransform>();
		}
		// These four arrays run in parallel with DamageTexts, one slot per text.
		DamageFollows = new Transform[DamageTexts.Length];
		DamageFollowPoints = new Vector3[DamageTexts.Length];
		DamageTimers = new float[DamageTexts.Length];
		DamageBools = new bool[DamageTexts.Length];
		for (int i = 0; i < DamageBools.Length; i++)
		{
			DamageBools[i] = false;
		}
	}
	/// <summary>
	/// Index of the next damage slot to use, taken round-robin. With three texts the slots go 0, 1,
	/// 2, 0, so the fourth hit reuses the oldest text even if it is still showing.
	/// </summary>
	int dn = 0;
	Transform[] DamageFollows;
	Vector3[] DamageFollowPoints;
	float[] DamageTimers;
	bool[] DamageBools;
    /// <summary>
    /// Counts ShowEnter calls that have not yet been matched by HideEnter.
    /// </summary>
    int entercount = 0;
	public void ShowDamage(string text, Transform follow, Vector3 _FollowPoint)
	{
		DamageTexts[dn].text = text;
		DamageFollows[dn] = follow;
		// A random vertical offset of up to ±0.5 units keeps repeated hits on one target from
		// stacking exactly on top of each other.
		_FollowPoint.y += Random.Range(-0.5f, 0.5f);
		DamageFollowPoints[dn] = _FollowPoint;
		DamageTimers[dn] = 0;
		DamageBools[dn] = true;
		DamageTexts[dn].gameObject.SetActive(true);

		c = DamageTexts[dn].color;
		// The alpha starts at 1 here, but on the next LateUpdate it becomes 0.8 minus the elapsed
		// time, so it drops to about 0.8 right away.
		c.a = 1;
		DamageTexts[dn].color = c;
		dn = (dn + 1) % DamageTexts.Length;
	}

	public void SetJoystickHatImage(int id)
	{
		// An id of 1 shows the run sprite and 2 shows the worm sprite; any other id restores the
		// default hat.
		if (id == 1)
		{
			JoystickHat.SetSprite(RunImage);
		}
		else if (id == 2)
		{
			JoystickHat.SetSprite(WormImage);
		}
		else
		{
			JoystickHat.SetSprite(JoystickHatImage);
		}
	}
	public void SetFireHatImage(int id)
	{
		// The id is used directly as an index, so it must be a valid index into FireHatImages.
		FireHat.SetSprite(FireHatImages[id]);
	}

	public void ShowEndScreen()
	{
        Debug.LogError("########ShowEndScreen");
		endScreenGui.SetActive(true);

		
		// Because check50Show alternates its results, an end screen that calls the static
		// ShowInsert Java method is followed by one that does not, and so on.
		if (check50Show())
        {
            Debug.LogError("########died");
           

            AndroidJavaClass jo = new AndroidJavaClass("com.xiaomiad.ADManager");

            jo.CallStatic("ShowInsert");
        }

    }
	public void HideEndScreen()
	{
		endScreenGui.SetActive(false);
	}

	public void EndScreenHider()
	{
		foreach (GameObject EndScreen in EndScreenHide)
		{
			// Unassigned or destroyed entries are skipped.
			if (EndScreen)
			{
				EndScreen.SetActive(false);
			}
		}
	}
	public void ShowWinner(string WinnerName)
	{
		WinnerText.gameObject.SetActive(true);
        WinnerText.text = "获胜者: " + WinnerName;
	}

	public void ShowEnter()
	{
		EnterButton.SetActive(true);
        entercount ++;
  }
	public void HideEnter()
	{
        entercount --;
        // The count is decremented first, so the button hides only once every ShowEnter has been
        // matched. Extra HideEnter calls push the count below zero, and later ShowEnter calls are
        // then absorbed by that deficit.
        if (entercount < 1 )
        {
            if (EnterButton)
            {
				EnterButton.SetActive(false);
			}
		}
	}
	public void ShowKilled(string PlayerName)
	{
		KilledText.gameObject.SetActive(false);
		KilledText.gameObject.SetActive(true);
		KilledText.text = "你杀死: " + PlayerName;
	}
	public void VehicleControlls()
	{
		foreach (GameObject item in PlayerControllsG)
		{
			item.SetActive(false);
		}
		foreach (GameObject item in VehicleControllsG)
		{
			item.SetActive(true);
		}
	}
	public void PlayerControlls()
	{
		foreach (GameObject item in PlayerControllsG)
		{
			item.SetActive(true);
		}
		foreach (GameObject item in VehicleControllsG)
		{
			item.SetActive(false);
		}
	}
	public void AddPickUpButton(Transform Item)
	{
		// A button and its item are added to two lists at the same index; LateUpdate,
		// RemovePickUpButton and PressPickUp all depend on that pairing.
		Transform t = Instantiate(PickUpButtonPrefab, this.transform.GetChild(0)).GetComponent<Transform>();
		PickUpButtons.Add(t);
		PickUpItem.Add(Item);
		t.position = Camera.main.WorldToScreenPoint(Item.position);
	}
	public void RemovePickUpButton(Transform Item)
	{
		// The item must already be registered: IndexOf returns -1 for an unknown item, and
		// indexing with -1 throws.
		int index = PickUpItem.IndexOf(Item);

		if(PickUpButtons[index]!=null)
		 {
			Destroy(PickUpButtons[index].gameObject);
			PickUpButtons.RemoveAt(index);
		}
		PickUpItem.RemoveAt(index);
	}
	public void RemoveAll()
	{
		for (int i = 0; i < PickUpButtons.Count; i++)
		{
			Destroy(PickUpButtons[i].gameObject);
		}
		PickUpButtons.Clear();
		PickUpItem.Clear();
	}
	public GameObject PickUpButtonPrefab;
	public void PickUp(Transform Item,bool autoPickUp)
	{
		// Nothing happens unless a local player exists and is alive.
		if (!CharacterMotor.myPlayer || !CharacterMotor.myPlayer.IsAlive) return;
		if (Item.name == "Door")
		{
			Item.parent.GetComponent<DoorScript>().ChangeState();
			return;
		}
		if(Item.name== "ReviveCollider(Clone)")
		{
			// The revive target is stored so that LateUpdate keeps pressing revive every frame
			// while the target reports isRevive.
			RevivePlayer= Item.root.GetComponent<CharacterMotor>();
			RevivePlayer.PressRevive();
			return;
		}
		PickUpWeapon pickupweapon = Item.GetComponent<PickUpWeapon>();
		int WeaponID = pickupweapon.weaponID;
		if (WeaponID == -1)
		{
			// Weapon id -1 marks wood, which adds 3 wood instead of a weapon.
			BuildSystem.instantiate.SetWood(3);
		}
		else
		{
			CharacterMotor.myPlayer.GetComponent<Inventory>().PickUpWeapon(WeaponID, pickupweapon.allclip, pickupweapon.clip, autoPickUp);
		}
		PhotonView photonView = Item.GetComponent<PhotonView>();
		// The view is taken over by the local player before PhotonNetwork.Destroy, because Photon
		// only lets the owner or the master client destroy a networked object.
		photonView.TransferOwnership(PhotonNetwork.player);
		PhotonNetwork.Destroy(photonView);
	}

	CharacterMotor RevivePlayer;
	public void PressPickUp(Transform t)
	{
		// The pressed button's index in PickUpButtons gives the index of its item.
		PickUp(PickUpItem[PickUpButtons.IndexOf(t)],false);
	}

	public void PressPickUpOff(Transform t)
	{
		// Releasing the button of the item that belongs to the player being revived stops the
		// continuous revive.
		if (RevivePlayer && PickUpItem[PickUpButtons.IndexOf(t)].root == RevivePlayer.transform)
		{
			RevivePlayer = null;
		}
	}

	float dist;
	Vector3 fp;
	/// <summary>
	/// An off-screen position used to park a button whose item is behind the camera.
	/// </summary>
	Vector3 endScreen = new Vector3(-2000, -2000, -2000);
	Color c;
    /// <summary>
    /// These counters are static, so the alternation in check50Show carries across instances and
    /// scenes.
    /// </summary>
    public static int failnum = 0;
    public static int successNum = 0;

	private void LateUpdate()
	{
		if (RevivePlayer)
		{
			if (RevivePlayer.isRevive)
			{
				RevivePlayer.PressRevive();
			}
			else
			{
				RevivePlayer = null;
			}
		}
		for (int i = 0; i < DamageTexts.Length; i++)
		{
			if (DamageBools[i])
			{
				DamageTimers[i] += Time.deltaTime;
				// A damage text lives for one second, or ends sooner if its follow target is
				// destroyed. At t = 0.5 its alpha is 0.8 − 0.5 = 0.3, and it has risen 0.5 × 0.5 =
				// 0.25 units above its follow point.
				if (DamageTimers[i] < 1 && DamageFollows[i]) {

					c = DamageTexts[i].color;
					c.a = 0.8f - DamageTimers[i] / 1;
					DamageTexts[i].color = c;
					DamageTexts[i].transform.position = Camera.main.WorldToScreenPoint(DamageFollows[i].position + DamageFollowPoints[i] + Vector3.up * 0.5f * (DamageTimers[i] / 1));
				}
				else
				{
					DamageTexts[i].gameObject.SetActive(false);
					DamageBools[i] = false;
				}
			}
		}
		for (int i = 0; i < PickUpButtons.Count; i++)
		{
			fp = Camera.main.WorldToScreenPoint(PickUpItem[i].position);
			// A negative z means the point is behind the camera, where the screen projection would
			// mirror onto the view, so the button is parked off-screen instead.
			if (fp.z < 0)
			{
				PickUpButtons[i].position = endScreen;
			}
			else
			{
				PickUpButtons[i].position = fp;
			}
		}
		if (TreeHealthParent.activeSelf)
		{
			if (FollowTreeHealth && CharacterMotor.myPlayerT)
			{
				dist = Vector3.Distance(CharacterMotor.myPlayerT.position, FollowTreeHealth.position);
				// When the target is more than 30 units from the local player, the bar docks at a
				// fixed anchored position instead of following the target.
				if(dist > 30)
				{
					THParentRect.anchoredPosition = new Vector3(0, -108.7f, 0);
				}
				else
				{
					fp = Camera.main.WorldToScreenPoint(FollowPoint);

					if (fp.z < 0)
					{
						THParentRect.anchoredPosition = new Vector3(0, -300, 0);
					}
					else
					{
						THParentRect.position = fp;
					}
				}
			}
			else
			{
				// The bar hides once the follow target or the local player no longer exists.
				TreeHealthParent.SetActive(false);
			}
		}
	}

    /// <summary>
    /// Random.Range(0,10) returns an integer from 0 to 9, and 1 to 5 sets bro, so bro is true with
    /// a one-in-two chance. After a true result successNum is 1 and failnum is 0, and after a false
    /// result successNum is 0 and failnum is at least 1. Working through both branches, the call
    /// after a true always returns false and the call after a false always returns true. Only the
    /// very first call, with both counters at zero, follows bro.
    /// </summary>
    public static bool check50Show()
    {
        bool bro = false;
        int i = UnityEngine.Random.Range(0,10);
        if (i > 0 && i <= 5)
        {
            bro = true;
        }

        if (bro)
        {
            if (successNum >= 1)
            {
                successNum = 0;
                failnum++;
                return false;
            }
            else
            {
                failnum = 0;
                successNum++;
                return true;
            }
            
        }
        else
        {
            if (failnum >= 1)
            {
                successNum++;
                failnum = 0;
                return true;
            }
            else
            {
                failnum++;
                successNum = 0;
                return false;
            }
        }
    }
}
