/*
 * Tracks a networked character's health and turns damage into a downed, revive or death state.
 * Damage from bullet hits, Photon hit RPCs, the battle royale storm and the revive countdown all
 * goes through Deal, which lowers health and pushes health and revive time to other clients
 * through the SetHealth RPC. When health reaches zero, the owner broadcasts a buffered
 * OnDeadPhoton. Every client then records the death and updates kill counters and the event feed.
 * It then picks between respawning and the end screen. Start must run before any damage, because
 * it caches the motor and GUI manager that later methods use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CoverShooter
{
    public class CharacterHealth : MonoBehaviour
    {
        [Tooltip("Current health of the character.")]
        public float Health = 100;

        [Tooltip("Max health to regenerate to.")]
        public float MaxHealth = 100;

        /// <summary>
        /// Seconds of revive time left while downed; the current value travels with health in every
        /// SetHealth RPC.
        /// </summary>
        public float ReviveTimeOut;
        public float fullReviveTimeOut;

        [Tooltip("Amount of health regenerated per second.")]
        public float Regeneration = 0;

        [Tooltip("Does the component reduce damage on hits. Usually used for debugging purposes to make immortal characters.")]
        public bool IsTakingDamage = true;

        [Tooltip("Are bullet hits done to the main collider registered as damage.")]
        public bool IsRegisteringHits = true;

        /// <summary>
        /// Set only through the OnDead message that death sends.
        /// </summary>
        private bool _isDead;
        private CharacterMotor _motor;
        private GuiManager guiManager;
        private bool showedEndScreen;
        private bool killed;
        /// <summary>
        /// Set just before the local player broadcasts its own death, so OnDeadPhoton on this
        /// client accepts only a death this client started.
        /// </summary>
        private bool myDeathPhoton;

        /// <summary>
        /// Attacker id from the killing Deal call, or -1 when the damage had no networked attacker.
        /// </summary>
        public int killerID = -1;
        
        public void ResetRevive()
        {
            ReviveTimeOut = fullReviveTimeOut;
        }

        void OnValidate()
        {
            Health = Mathf.Max(0, Health);
            MaxHealth = Mathf.Max(0, MaxHealth);
        }

        void LateUpdate()
        {
            // Deal adds dt*10 and the downed branch takes amount/10, so ReviveTimeOut falls by one
            // per real second and the bar shows the remaining fraction.
            if (_motor.isRevive && _motor.isMyPlayer) {
                Deal(Time.deltaTime * 10, false, -1);
                guiManager.Revive.Set(ReviveTimeOut / fullReviveTimeOut);
            }
        }

        void Start()
        {
            if (IngameManager.isBattleRoyale && !IngameManager.instance.isLobby)
            {
                StartCoroutine(CheckStorm());
            }

            // Fixed at 30 seconds, which overrides any inspector value; ResetRevive restores this
            // value.
            ReviveTimeOut = 30;
            fullReviveTimeOut = ReviveTimeOut;
            guiManager = GuiManager.instance;
            _motor = GetComponent<CharacterMotor>();
        }

        /// <summary>
        /// Runs until the object is disabled or destroyed. Once a second it deals 10 to the local
        /// player and 6 to any other character standing in the storm, with no attacker id.
        /// </summary>
        IEnumerator CheckStorm()
        {
            while (true)
            {
                yield return new WaitForSeconds(1);
                if (IngameManager.isOnStorm(transform.position))
                {
                    if (CharacterMotor.myPlayer && transform == CharacterMotor.myPlayerT)
                    {
                        Deal(10, false, -1);
                    }
                    else
                        Deal(6, false, -1);
                }

            }
        }

        public void OnDead()
        {
            _isDead = true;
        }

        public void OnHit(Hit hit)
        {
            // Only the attacker-is-local-player flag differs, and it lets the kill counter count
            // this kill.
            if (CharacterMotor.myPlayer && hit.Attacker == CharacterMotor.myPlayer.gameObject)
            {
                Deal(hit.Damage, true, -1);
            }
            else
                Deal(hit.Damage, false, -1);

        }

        [PunRPC]
        public void OnHitPhoton(Vector3 hitpoint, float Damage,int AttackerOwnerId, PhotonMessageInfo info)
        {
            // hitpoint is added to the character position, so senders pass it relative to the
            // character.
            Pool.Spawn(0, hitpoint + transform.position);
            if (AttackerOwnerId != -1)
            {
                if (_motor.isMyPlayer)
                {
                    if(IngameManager.instance.CharacterOwners.TryGetValue(AttackerOwnerId, out SenderT))
                    {
                        SenderCM = SenderT.GetComponent<CharacterMotor>();
                        // A hit on the local player from a friend returns before Deal, so friendly
                        // fire does no damage here.
                        if (SenderCM && SenderCM.isFriend)
                        {
                            return;
                        }
                        else
                            GuiManager.instance.ShowHitmarker(IngameManager.instance.CharacterOwners[AttackerOwnerId]);
                    }
                }
            }

            // The attacker sees a floating damage number on enemies it hits, never on its own
            // character.
            if (AttackerOwnerId == PhotonNetwork.player.ID && !_motor.isMyPlayer)
            {
                if (!_motor.isFriend)
                {
                    GuiManager.instance.ShowDamage(Damage.ToString(),transform,hitpoint);
                }
            }
            // Deal drops this on clients that do not own the view, because the attacker id is not
            // -1.
            Deal(Damage, false, AttackerOwnerId);
        }

        private Transform SenderT;
        private CharacterMotor SenderCM;
        /// <summary>
        /// Waits one frame and then three more seconds before the end screen appears. The banner
        /// shows only if the character is dead by then.
        /// </summary>
        IEnumerator delayedEnd()
        {
            yield return new WaitForEndOfFrame();

            if (!GetComponent<CharacterMotor>().IsAlive)
            {
                AdScript.ShowBanner();
            }
            FindObjectOfType<GuiManager>().ResetButton.SetActive(false);
            FindObjectOfType<GuiManager>().MenuButton.SetActive(false);
            yield return new WaitForSeconds(3f);
            FindObjectOfType<GuiManager>().ShowEndScreen();
            PlayerPrefs.SetInt("showAds", 1);
        }

        /// <summary>
        /// When respawn is true, only the view owner starts the wait. Otherwise, the local player
        /// gets the delayed end screen the first time and the banner plus the hider on later calls.
        /// </summary>
        public void RespawnOrEndGame(bool respawn)
        {
            if (_motor.isMyPlayer) {
                if (GuiManager.instance.buildBtn.isOn) {
                    GuiManager.instance.buildBtn.Reset();
                }
            }


            if (respawn)
            {
                if (_motor.photonView.isMine)
                {
                    _motor.StartCoroutine(_motor.RespawnWait());
                }
            }
            else if (_motor.isMyPlayer)
            {
                if (!showedEndScreen)
                {
                    showedEndScreen = true;
                    StartCoroutine(delayedEnd());
                }
                else
                {
                    AdScript.ShowBanner();
                    GuiManager.instance.EndScreenHider();
                }

            }
        }
        
        [PunRPC]
        public void OnDeadPhoton(int senderID, int time, PhotonMessageInfo info)
        {
            // The local player ignores death RPCs it did not send itself.
            if (_motor.isMyPlayer && !myDeathPhoton) {
                return;
            }
            if (_motor.VehicleMode) _motor.VehicleID = -1;

            if (_motor.isEmoji)
            {
                _motor.OffEmoji(true, true);
            }
            
            _motor.isRun = true;
            bool addWard = true;
            IngameManager ingM = IngameManager.instance;
            // Outside modes 4 and 9, a character can respawn only on its first death, and only if
            // at least 60 seconds of match remain. For example, fullTime 300, StartTime 0 and time
            // 250000 leave 300-250=50, so the character does not respawn.
            if (PlayerPrefs.GetInt("Mode", 1) != 4 && PlayerPrefs.GetInt("Mode", 1) != 9)
            {
                if (ingM.DeathCount.Contains(_motor.GetMyID()))
                    addWard = false;
                else
                {
                    if (ingM.fullTime - (time - ingM.StartTime) / 1000 < 60) addWard = false;
                    ingM.DeathCount.Add(_motor.GetMyID());
                }
            }
            if (GameModes.Breadinfection || GameModes.BreadinfectionParty)
                addWard = false;
            SendMessage("OnDead");
            // A final death stores the server time of death and removes the id from the player
            // counter.
            if (!addWard) {
                if (IngameManager.instance.DeathTimes.ContainsKey(_motor.GetMyID()))
                {
                    IngameManager.instance.DeathTimes[_motor.GetMyID()] = time;
                }
                else
                {
                    IngameManager.instance.DeathTimes.Add(_motor.GetMyID(), time);
                }
                FindObjectOfType<PlayerCounterGui>().Del(_motor.GetMyID());
            }

            if (_motor.CurrentWeapon - 1 >= 0)
            {
                WeaponDescription weapon = _motor.Weapons[_motor.CurrentWeapon - 1];
                if (weapon.Item) weapon.Item.SetActive(false);
            }
            
            // -2 never matches a sender id, including -1, so no local player means no kill credit.
            int myid = -2;
            if (CharacterMotor.myPlayer) myid = CharacterMotor.myPlayer.GetMyID();
            
            RespawnOrEndGame(addWard);

            if (_motor.isBot)
            {
                // Once the player counter is empty, a dying bot announces itself as winner to all
                // clients, buffered for late joiners.
                if (FindObjectOfType<PlayerCounterGui>().counts.Count < 1)
                {
                    IngameManager.instance.GetComponent<PhotonView>().RPC("ShowWinner", PhotonTargets.AllBuffered,
                        _motor.PlayerName);
                }
            }
            KillAndDeathCounter.instance.AddKill(senderID);
            KillAndDeathCounter.instance.AddDeath(_motor.GetMyID());

            if (senderID == myid && !_motor.isMyPlayer)
                {
                    KillCounterGui.Add();

                    CharacterMotor.myPlayer.AddPotion();
                    GuiManager.instance.ShowKilled(_motor.PlayerName);
                }

            // IndexOf(")")+1 drops a bracketed prefix: "(3)Bob" gives "Bob", and a name without
            // ")" stays whole because IndexOf returns -1.
            if (PhotonNetwork.offlineMode)
            {
                if (senderID == -1)
                {
                    if (info.sender != null)
                        EventDisp.instance.ShowEvent(_motor.PlayerName.Substring(_motor.PlayerName.IndexOf(")") + 1) +
                                                     " 死亡");
                }
                else
                {
                    // Offline, the killer name comes from a linear search of motors and stays
                    // empty if no motor has that id.
                    string killer = string.Empty;
                    List<CharacterMotor> list = IngameManager.instance.CharacterMotors;
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i].GetMyID() == senderID)
                        {
                            killer = list[i].PlayerName;
                            break;
                        }
                    }

                    EventDisp.instance.ShowEvent(killer.Substring(killer.IndexOf(")") + 1) + " 杀死 " +
                                                 _motor.PlayerName.Substring(_motor.PlayerName.IndexOf(")") + 1));
                }
            }
            else
            {
                if (senderID == -1)
                {
                    if (info.sender !=null)
                    {   
                        EventDisp.instance.ShowEvent(info.sender.NickName.Substring(info.sender.NickName.IndexOf(")") + 1) + " 死亡");
                    }
                }
                else
                {
                    var killer = PhotonPlayer.Find(senderID);
                    if (info.sender != null && killer != null)
                    {
                        EventDisp.instance.ShowEvent(killer.NickName.Substring(killer.NickName.IndexOf(")") + 1) +
                                                     " 杀死 " +
                                                     info.sender.NickName.Substring(info.sender.NickName.IndexOf(")") +
                                                                                    1));
                    }   
                }
            }
            }
        
        public void SetHealth(int amount)
        {
            // -1 means refill to MaxHealth; any other value is used as given. The owner then
            // broadcasts the result.
            if (_motor.hasPhoton && !_motor.photonView.isMine) return;
            if (amount == -1)
            {
                Health = MaxHealth;
            }
            else
                Health = amount;

            
            if (_motor.photonView.isMine)
            {
                _motor.photonView.RPC("SetHealth", PhotonTargets.Others,Health,ReviveTimeOut);
            }
        }

        /// <summary>
        /// Receiver side: copies the owner's health and revive time without running damage logic.
        /// </summary>
        [PunRPC]
        public void SetHealth(float health, float _ReviveTimeOut, PhotonMessageInfo info)
        {
            Health = health;
            ReviveTimeOut = _ReviveTimeOut;
        }

        public void Deal(float amount, bool AttackerisMyPlayer, int senderID)
        {
            // Non-owners still apply damage with senderID -1 (storm, revive drain, local hits).
            // Damage carrying an attacker id is handled only by the owner.
            if (!_motor.photonView.isMine && senderID != -1) return;
            
                if (_motor.IsAlive == false) return;
            

            // Already at zero health: only a downed local player with revive time left goes on,
            // and it spends amount/10 of revive time. All others ignore further damage.
            if (Health <= 0)
            {
                if (ReviveTimeOut > 0 && _motor.isMyPlayer)
                {
                    ReviveTimeOut -= amount / 10;
                }
                else
                    return;
            }

            if (_motor.isBot)
            {
                // Bots take a third more damage, so 10 becomes 13.3. Range(0,3) returns 0, 1 or 2,
                // so one hit in three makes the bot target the local player whatever the real
                // attacker.
                amount *= 1.33f;
                if (UnityEngine.Random.Range(0, 3) == 0)
                {
                    if (CharacterMotor.myPlayer)
                    {
                        _motor.GetComponent<FighterBrain>().setThreat(CharacterMotor.myPlayer._actor, CharacterMotor.myPlayer.transform.position, CharacterMotor.myPlayer._actor.Cover);
                    }
                }
            }
            
            Health -= amount;

            if (_motor.photonView.isMine)
            {
                _motor.photonView.RPC("SetHealth", PhotonTargets.Others, Health, ReviveTimeOut);
            }

            if (Health <= 0)
            {
                // A local player with a living teammate is downed instead of killed. The revive
                // emoji shows once, and death waits until ReviveTimeOut runs out.
                bool teamMateAlive = false;
                if (_motor.isMyPlayer) {
                    foreach (CharacterMotor teamMate in IngameManager.instance.TeamMate) {
                        if (teamMate.IsAlive) {
                            teamMateAlive = true;
                            break;
                        }   
                    }
                    if (teamMateAlive) {
                        if (!_motor.isRevive) 
                        {
                            _motor.OnEmoji(IngameManager.instance.reviveEmoji);
                        }
                        if (ReviveTimeOut > 0) {
                            return;
                        }
                    }   
                }
                

                if (CharacterMotor.myPlayer && CharacterMotor.myPlayer.gameObject == this.gameObject)
                {

                }
                else
                {
                    // The killed flag lets a kill count once, even if further lethal calls arrive.
                    if (AttackerisMyPlayer && !killed)
                    {
                        KillCounterGui.Add();
                    }
                }

                // Every weapon slot is dropped except in mode 0.
                if (PlayerPrefs.GetInt("Mode", 1) != 0)
                {
                    for (int i = 0; i < _motor.Weapons.Length; i++)
                    {
                        _motor.DropWeapon(i);
                    }
                }
                killed = true;
                killerID = senderID;

                if (_motor.hasPhoton)
                {
                    if (_motor.isMyPlayer)
                    {
                        myDeathPhoton = true;
                    }
                    // The server timestamp lets each client work out remaining match time in
                    // OnDeadPhoton, and the buffered RPC replays for late joiners.
                    _motor.photonView.RPC("OnDeadPhoton", PhotonTargets.AllBuffered, senderID,
                        PhotonNetwork.ServerTimestamp);
                }
                else
                {
                    _motor.isRun = true;
                    SendMessage("OnDead");
                }
            }

            // A hit on the local player from a known attacker shows a hitmarker pointing at that
            // attacker.
            if (senderID != -1)
            {
                if (_motor.isMyPlayer && IngameManager.instance.CharacterOwners.TryGetValue(senderID, out SenderT))
                    GuiManager.instance.ShowHitmarker(SenderT);
            }
        }

    }
}
