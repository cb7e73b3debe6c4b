/*
 * Keeps the networked state of a player or bot character. Awake uses the PhotonView to decide
 * whether this copy is a bot, the local player or a remote player. Start then registers it in
 * IngameManager's lists and in the owner dictionary keyed by GetMyID, and OnDestroy takes those
 * entries out again. Emoji calls also serve as the revive request and the start of the skydive,
 * and OnEmoji and OffEmoji send themselves to other clients through EmojiPhoton. Weapon slots are
 * numbered from 1 in CurrentWeapon and InputWeapon, where 0 means no weapon, but DropWeapon takes
 * array indices from 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CoverShooter
{
    public class CharacterMotor : Photon.MonoBehaviour
    {
        /// <summary>
        /// Set in Awake for the local non-bot copy, and cleared in OnDestroy only when it still
        /// points to this motor.
        /// </summary>
        public static CharacterMotor myPlayer;
        public static Transform myPlayerT;

        public bool IsAlive = true;
        public bool isFriend;
        public bool isRevive;
        public bool isEmoji;
        public bool isRun;
        public bool isGigant;
        public int Potion;
        public bool VehicleMode;
        public int VehicleID = -1;
        public bool HorseStart;
        public bool Falling;
        public bool Parachute;
        public string PlayerName;

        [Tooltip("Horse the player rides before the jump; spawned in Start.")]
        public GameObject HorsePrefab;
        public HorseScript HorseScript;

        /// <summary>
        /// Six slots. Array entry i is weapon number i+1 in InputWeapon and CurrentWeapon.
        /// </summary>
        public WeaponDescription[] Weapons = new WeaponDescription[6];
        public int CurrentWeapon;
        public Gun Gun;
        /// <summary>
        /// True while any slot has no Item. RefreshSlots recomputes it after every equip or drop.
        /// </summary>
        public bool emptySlot = true;
        public Actor _actor;

        [Tooltip("Seconds the revive button must be held on a downed teammate.")]
        public float ReviveDuration = 3;

        [Tooltip("Seconds before a dead character comes back, when the rules allow it.")]
        public float RespawnTime = 5;

        [Tooltip("Seconds of falling before the parachute opens.")]
        public float ParachuteDelay = 2;

        private Animator _animator;
        private RuntimeAnimatorController _realController;
        private GameObject _reviveCollider;
        private GameObject _trail;
        private GameObject _parachute;
        private float _fallStart;
        private float _reviveProgress;
        private float _lastRevivePress;
        private MiniMapScript _miniMap;
        /// <summary>
        /// int.MinValue means Start never registered this motor, and OnDestroy then skips the
        /// IngameManager cleanup.
        /// </summary>
        private int _registeredID = int.MinValue;
        /// <summary>
        /// Holds only the renderers that Hide switched off, so Show does not turn on renderers that
        /// were already off.
        /// </summary>
        private List<Renderer> _hiddenRenderers = new List<Renderer>();
        private bool _isHidden;

        public bool hasPhoton
        {
            get { return photonView != null; }
        }

        /// <summary>
        /// A bot is recognised by instantiation data with more than seven entries. For example,
        /// data of length 8 makes a bot, and entry 7 holds its id.
        /// </summary>
        public bool isBot
        {
            get
            {
                object[] data = hasPhoton ? photonView.instantiationData : null;
                return data != null && data.Length > 7;
            }
        }

        public bool isMyPlayer
        {
            get { return hasPhoton && photonView.isMine && !isBot; }
        }

        /// <summary>
        /// Bots return entry 7 of the instantiation data, which must be a boxed int. Other
        /// networked copies return the owner id, and copies with no PhotonView return the local
        /// player's ID.
        /// </summary>
        public int GetMyID()
        {
            if (isBot)
            {
                return (int)photonView.instantiationData[7];
            }

            return hasPhoton ? photonView.ownerId : PhotonNetwork.player.ID;
        }

        /// <summary>
        /// After these lines _actor is never null. Without a PhotonView the method returns before
        /// any name, bot brain or myPlayer is set.
        /// </summary>
        void Awake()
        {
            _animator = GetComponent<Animator>();
            _actor = GetComponent<Actor>();
            if (!_actor)
            {
                _actor = gameObject.AddComponent<Actor>();
            }

            if (!hasPhoton)
            {
                return;
            }

            if (isBot)
            {
                if (!GetComponent<FighterBrain>())
                {
                    gameObject.AddComponent<FighterBrain>();
                }
                // The name is the id minus 3000, so id 3005 gives "Bot 5".
                PlayerName = "Bot " + (GetMyID() - 3000);
            }
            else if (photonView.isMine)
            {
                // Falls back to the saved "yourname" setting, and then to "Player" when that is
                // missing.
                PlayerName = !string.IsNullOrEmpty(PhotonNetwork.playerName) ? PhotonNetwork.playerName : PlayerPrefs.GetString("yourname", "Player");
                myPlayer = this;
                myPlayerT = transform;
            }
            else
            {
                PhotonPlayer owner = PhotonPlayer.Find(photonView.ownerId);
                PlayerName = owner != null ? owner.NickName : "Player " + photonView.ownerId;
                // Remote players count as friends when the saved "Mode" (default 1) is 8 or
                // GameModes.BreadinfectionParty is set.
                isFriend = PlayerPrefs.GetInt("Mode", 1) == 8 || GameModes.BreadinfectionParty;
            }
        }

        /// <summary>
        /// Returns at once when there is no PhotonView or no IngameManager. _registeredID then
        /// stays at int.MinValue, so OnDestroy leaves the manager alone.
        /// </summary>
        void Start()
        {
            IngameManager manager = IngameManager.instance;
            if (!hasPhoton || !manager)
            {
                return;
            }

            // The Contains checks keep the lists free of duplicates. The dictionary assignment
            // replaces any earlier owner registered with the same id.
            _registeredID = GetMyID();
            if (!manager.CharacterMotors.Contains(this))
            {
                manager.CharacterMotors.Add(this);
            }
            manager.CharacterOwners[_registeredID] = transform;
            if (isFriend && !manager.TeamMate.Contains(this))
            {
                manager.TeamMate.Add(this);
            }

            if (isMyPlayer)
            {
                HealthGui.characterHealth = GetComponent<CharacterHealth>();
                // A camera that is spectating as a kill cam keeps its current target.
                if (manager.Camera && !manager.Camera.isKillCam)
                {
                    manager.Camera.Target = this;
                }
            }

            // In the lobby the copy gets no minimap entry, no player counter entry and no horse.
            if (manager.isLobby)
            {
                return;
            }

            // Only bots register on the minimap. LeaveMiniMap treats a non-null _miniMap as the
            // sign that this transform is registered.
            _miniMap = isBot ? FindObjectOfType<MiniMapScript>() : null;
            if (_miniMap)
            {
                MiniMapScript.Register(transform);
            }

            if (isBot || PhotonNetwork.offlineMode)
            {
                PlayerCounterGui counter = FindObjectOfType<PlayerCounterGui>();
                if (counter)
                {
                    counter.Add(_registeredID);
                }
            }

            // Spawns a horse only for a non-bot that has no horse yet and has a prefab, and points
            // the horse at this transform.
            if (!isBot && !HorseScript && HorsePrefab)
            {
                HorseScript = Instantiate(HorsePrefab, transform.position, transform.rotation).GetComponent<HorseScript>();
                HorseScript.Target = transform;
            }
        }

        /// <summary>
        /// Opens the parachute once the fall has lasted longer than ParachuteDelay. For example,
        /// with a delay of 2 and a fall starting at time 10, it opens on the first frame after 12.
        /// Parachute is set even when no prefab exists, so the check stops after that.
        /// </summary>
        void Update()
        {
            if (Falling && !Parachute && Time.time - _fallStart > ParachuteDelay)
            {
                Parachute = true;
                IngameManager manager = IngameManager.instance;
                if (manager && manager.ParachuteModelPrefab)
                {
                    _parachute = Instantiate(manager.ParachuteModelPrefab, transform);
                }
            }
        }

        void OnDestroy()
        {
            // The cast to object compares references directly and skips Unity's overloaded ==.
            if ((object)myPlayer == this)
            {
                myPlayer = null;
                myPlayerT = null;
            }

            LeaveMiniMap();

            IngameManager manager = IngameManager.instance;
            if (!manager || _registeredID == int.MinValue)
            {
                return;
            }

            manager.CharacterMotors.Remove(this);
            manager.TeamMate.Remove(this);
            Transform owner;
            // Removes the owner entry only if it still points to this transform, because another
            // motor with the same id may have replaced it in Start.
            if (manager.CharacterOwners.TryGetValue(_registeredID, out owner) && owner == transform)
            {
                manager.CharacterOwners.Remove(_registeredID);
            }
        }

        /// <summary>
        /// Clears the revive and emoji state, drops the revive collider and the minimap entry, and
        /// starts the death animation.
        /// </summary>
        public void OnDead()
        {
            IsAlive = false;
            isRevive = false;
            isEmoji = false;
            ClearRevive();
            LeaveMiniMap();
            if (_animator)
            {
                _animator.SetBool("Death", true);
            }
        }

        private void LeaveMiniMap()
        {
            if (_miniMap)
            {
                _miniMap = null;
                MiniMapScript.UnRegister(transform);
            }
        }

        /// <summary>
        /// slot counts from 1, and any number outside 0..Length becomes 0, which hides every
        /// weapon. For example, slot 2 activates only Weapons[1]. Gun is null when the slot is 0 or
        /// empty.
        /// </summary>
        public void InputWeapon(int slot)
        {
            if (slot < 0 || slot > Weapons.Length)
            {
                slot = 0;
            }

            for (int i = 0; i < Weapons.Length; i++)
            {
                if (Weapons[i].Item)
                {
                    Weapons[i].Item.SetActive(i == slot - 1);
                }
            }

            CurrentWeapon = slot;
            Gun = slot > 0 && Weapons[slot - 1].Item ? Weapons[slot - 1].Item.GetComponent<Gun>() : null;
            RefreshSlots();
        }

        public void DropWeapon(int index)
        {
            if (index < 0 || index >= Weapons.Length || !Weapons[index].Item)
            {
                return;
            }

            GameObject weapon = Weapons[index].Item;
            Gun gun = weapon.GetComponent<Gun>();
            Item[] items = IngameScript.weaponItems ? IngameScript.weaponItems.Items : null;
            int id = -1;
            if (items != null)
            {
                // Takes the Gun's weaponID when it is set. Otherwise it takes the index of the
                // first item whose name equals the weapon object's name, and -1 when none matches.
                id = gun && gun.weaponID >= 0 ? gun.weaponID : Array.FindIndex(items, x => x.name == weapon.name);
            }

            // A pickup is spawned only for a valid id, a weapon that is not a ChainSaw, and the
            // owning copy. Its data is a rarity code (Rare 2, Uncommon 1, anything else 0), then
            // the reserve and clip counts, with -1 when there is no Gun. It appears 1 unit up and
            // 1.5 units ahead.
            if (id >= 0 && id < items.Length && Weapons[index].Type != WeaponType.ChainSaw && (!hasPhoton || photonView.isMine))
            {
                string rarity = items[id].rarity;
                object[] data = { rarity == "Rare" ? 2 : rarity == "Uncommon" ? 1 : 0, gun ? gun.AllClip : -1, gun ? gun.Clip : -1 };
                PhotonNetwork.Instantiate(items[id].name, transform.position + Vector3.up + transform.forward * 1.5f, Quaternion.identity, 0, data);
            }

            // The local weapon is destroyed whether or not a pickup was spawned.
            Destroy(weapon);
            Weapons[index].Item = null;
            // CurrentWeapon counts from 1, so array index 0 is weapon 1.
            if (CurrentWeapon == index + 1)
            {
                Gun = null;
            }
            RefreshSlots();
        }

        private void RefreshSlots()
        {
            emptySlot = false;
            for (int i = 0; i < Weapons.Length; i++)
            {
                if (!Weapons[i].Item)
                {
                    emptySlot = true;
                }
            }
        }

        /// <summary>
        /// The revive emoji id comes from the manager, or 48 when there is none. That id starts a
        /// revive request, unless one is already active. The next id, 49 when the base is 48,
        /// starts the fall. The revive collider is created only on copies other than the local
        /// player's.
        /// </summary>
        public void OnEmoji(int id)
        {
            IngameManager manager = IngameManager.instance;
            int reviveEmoji = manager ? manager.reviveEmoji : 48;
            isEmoji = true;

            if (id == reviveEmoji && !isRevive)
            {
                isRevive = true;
                GameObject prefab = Resources.Load<GameObject>("ReviveCollider");
                if (prefab && !isMyPlayer)
                {
                    _reviveCollider = Instantiate(prefab, transform);
                }
            }
            else if (id == reviveEmoji + 1)
            {
                Falling = true;
                // A non-kinematic Rigidbody lets physics drive the fall, and _fallStart sets the
                // time for the parachute in Update.
                GetComponent<Rigidbody>().isKinematic = false;
                _fallStart = Time.time;
                if (manager)
                {
                    // Records each non-bot id in Jumped once.
                    if (!isBot && !manager.Jumped.Contains(GetMyID()))
                    {
                        manager.Jumped.Add(GetMyID());
                    }
                    if (manager.FallingTrail)
                    {
                        _trail = Instantiate(manager.FallingTrail, transform);
                    }
                }
            }

            PlayEmote(manager, id);

            // Only the owner sends the RPC while online. Receivers run OnEmoji through
            // EmojiPhoton, and because they are not the owner they do not send it on again.
            if (hasPhoton && photonView.isMine && !PhotonNetwork.offlineMode)
            {
                photonView.RPC("EmojiPhoton", PhotonTargets.Others, id);
            }
        }

        /// <summary>
        /// Loads the clip "E_" plus the emoji name and puts it in place of the controller's second
        /// clip (index 1). The original controller is stored once, so later emotes build their
        /// overrides on it and not on the previous override. The Emoji trigger fires even when no
        /// clip is found.
        /// </summary>
        private void PlayEmote(IngameManager manager, int id)
        {
            if (!_animator)
            {
                return;
            }

            Emojitems emojis = manager ? manager.emojitems : null;
            AnimationClip clip = emojis && id >= 0 && id < emojis.names.Length ? Resources.Load<AnimationClip>("E_" + emojis.names[id]) : null;
            if (clip && _animator.runtimeAnimatorController)
            {
                if (!_realController)
                {
                    _realController = _animator.runtimeAnimatorController;
                }

                AnimatorOverrideController overrides = new AnimatorOverrideController(_realController);
                if (overrides.animationClips.Length > 1)
                {
                    overrides.ApplyOverrides(new List<KeyValuePair<AnimationClip, AnimationClip>> { new KeyValuePair<AnimationClip, AnimationClip>(overrides.animationClips[1], clip) });
                    _animator.runtimeAnimatorController = overrides;
                }
            }
            _animator.SetTrigger("Emoji");
        }

        /// <summary>
        /// restore puts the original controller back. dead also cancels a pending revive. While a
        /// revive request is still pending, its collider stays. The -1 sent to others makes
        /// EmojiPhoton call OffEmoji(true, false), and nothing is sent on death.
        /// </summary>
        public void OffEmoji(bool restore, bool dead)
        {
            isEmoji = false;
            Falling = false;
            Parachute = false;
            if (_trail)
            {
                Destroy(_trail);
            }
            if (_parachute)
            {
                Destroy(_parachute);
            }

            if (dead)
            {
                isRevive = false;
            }
            if (!isRevive)
            {
                ClearRevive();
            }

            if (restore && _animator && _realController)
            {
                _animator.runtimeAnimatorController = _realController;
                _realController = null;
            }

            if (!dead && hasPhoton && photonView.isMine && !PhotonNetwork.offlineMode)
            {
                photonView.RPC("EmojiPhoton", PhotonTargets.Others, -1);
            }
        }

        [PunRPC]
        public void EmojiPhoton(int id)
        {
            if (id < 0)
            {
                OffEmoji(true, false);
            }
            else
            {
                OnEmoji(id);
            }
        }

        private void ClearRevive()
        {
            _reviveProgress = 0;
            if (_reviveCollider)
            {
                Destroy(_reviveCollider);
                _reviveCollider = null;
            }
        }

        /// <summary>
        /// Called once per frame while the button is held. A gap of more than 0.5 s starts the
        /// progress over. Progress adds up deltaTime, so with ReviveDuration 3 at 60 fps it takes
        /// about 180 calls. The progress bar is clamped to 1. When it completes, online games send
        /// the RPC to all clients including this one, and offline games revive locally.
        /// </summary>
        public void PressRevive()
        {
            if (!isRevive || !IsAlive)
            {
                return;
            }

            if (Time.time - _lastRevivePress > 0.5f)
            {
                _reviveProgress = 0;
            }
            _lastRevivePress = Time.time;
            _reviveProgress += Time.deltaTime;

            if (GuiManager.instance)
            {
                GuiManager.instance.ShowTreeHealth(Mathf.Min(_reviveProgress / ReviveDuration, 1), transform, transform.position + Vector3.up * 1.5f, false, true);
            }

            if (_reviveProgress < ReviveDuration)
            {
                return;
            }

            _reviveProgress = 0;
            if (hasPhoton && !PhotonNetwork.offlineMode)
            {
                photonView.RPC("RevivePhoton", PhotonTargets.All);
            }
            else
            {
                Revive();
            }
        }

        [PunRPC]
        public void RevivePhoton()
        {
            // The check on isRevive makes repeated or late RPCs do nothing.
            if (isRevive)
            {
                Revive();
            }
        }

        public void Revive()
        {
            isRevive = false;
            OffEmoji(true, false);

            CharacterHealth health = GetComponent<CharacterHealth>();
            health.ResetRevive();
            // Only the owner sets health, to a quarter of MaxHealth rounded, so 100 gives 25.
            if (!hasPhoton || photonView.isMine)
            {
                health.SetHealth(Mathf.RoundToInt(health.MaxHealth / 4));
            }
        }

        public void AddPotion()
        {
            Potion++;
            GuiManager gui = GuiManager.instance;
            // Shows and refreshes the potion button only for the local player.
            if (isMyPlayer && gui && gui.potionButton)
            {
                gui.potionButton.gameObject.SetActive(true);
                gui.potionButton.Refresh();
            }
        }

        public void Show()
        {
            if (!_isHidden)
            {
                return;
            }

            _isHidden = false;
            foreach (Renderer r in _hiddenRenderers)
            {
                if (r)
                {
                    r.enabled = true;
                }
            }
            _hiddenRenderers.Clear();
        }

        /// <summary>
        /// Records only renderers that were enabled, and the _isHidden guard makes a second Hide do
        /// nothing until Show runs.
        /// </summary>
        public void Hide()
        {
            if (_isHidden)
            {
                return;
            }

            _isHidden = true;
            foreach (Renderer r in GetComponentsInChildren<Renderer>())
            {
                if (r.enabled)
                {
                    r.enabled = false;
                    _hiddenRenderers.Add(r);
                }
            }
        }

        /// <summary>
        /// Counts down CeilToInt(RespawnTime) whole seconds, so 5 shows 5 through 1 and 2.5 runs
        /// three steps. After that a bot is spawned again from its own instantiation data and this
        /// copy is destroyed over the network. The local player respawns at its current position,
        /// and remote players do nothing.
        /// </summary>
        public IEnumerator RespawnWait()
        {
            Text text = isMyPlayer && GuiManager.instance ? GuiManager.instance.RespawnText : null;
            for (int left = Mathf.CeilToInt(RespawnTime); left > 0; left--)
            {
                if (text)
                {
                    text.gameObject.SetActive(true);
                    text.text = left.ToString();
                }
                yield return new WaitForSeconds(1);
            }
            if (text)
            {
                text.gameObject.SetActive(false);
            }

            IngameManager manager = IngameManager.instance;
            if (!manager)
            {
                yield break;
            }

            if (isBot)
            {
                if (manager.spawnEnemies)
                {
                    manager.spawnEnemies.SpawnEnemy(photonView.instantiationData);
                }
                PhotonNetwork.Destroy(gameObject);
            }
            else if (isMyPlayer)
            {
                manager.Respawn(transform.position);
            }
        }
    }
}
