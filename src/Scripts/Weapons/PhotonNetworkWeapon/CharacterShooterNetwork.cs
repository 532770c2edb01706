/*
 * Keeps a shooter character's weapon state in step across a Photon room by turning local shooter
 * events into RPCs and replaying them on the other copies of the same character. On the owning
 * client, the base class's before/after hooks and the ammo and charge listeners send named RPCs to
 * the other players. On remote copies, the matching PunRPC methods run the same weapon logic
 * locally: equip, reload, shoot, charge and aim. Continuous aim data goes through
 * OnPhotonSerializeView into private fields, which Update then pushes into an AimingNetwork each
 * frame. A player who joins later gets one UpdateAll snapshot from the owner, which rebuilds the
 * equipped weapon, ammo, aim and charge state.
 */
using System;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.Events;
using GameCreator.Core;
using GameCreator.Characters;
using GameCreator.Shooter;


namespace MELNEDOR.PUN.Shooter
{
    /// <summary>
    /// Needs a PhotonView on the same object, because every RPC and the IsMine ownership checks go
    /// through it.
    /// </summary>
    [RequireComponent(typeof(PhotonView))]
    public class CharacterShooterNetwork : CharacterShooter, IPunObservable, IInRoomCallbacks
    {
        /// <summary>
        /// When set, every hook and RPC handler logs its inputs and the sender.
        /// </summary>
        public bool debug;
        
        /// <summary>
        /// Cache behind the photonView property, so the PhotonView lookup runs only when the cache
        /// is empty or its component was destroyed.
        /// </summary>
        private PhotonView pvCache;

        /// <summary>
        /// Created lazily, the first time a remote copy is told to aim, either by NStartAimining or
        /// by UpdateAll with aiming on; until then Update skips pushing aim data.
        /// </summary>
        private AimingNetwork aimingNetwork;

        /// <summary>
        /// Latest aim values received from the owner's stream; they are written only when reading
        /// and stay zero on the owning client.
        /// </summary>
        private Vector3 aimToVector, pointShootingWeapon, pointShootingRaycast;
        private AimingBase.AimTo aimTo;
        private float aimAngle;

        public PhotonView photonView
        {
            get
            {
                // Uses Unity's object truth test, so a destroyed PhotonView counts as missing and
                // is fetched again.
                if (!pvCache)
                {
                    pvCache = PhotonView.Get(this);
                }

                return pvCache;
            }
        }

        public virtual void OnEnable()
        {
            // Outside play mode there is no network session, so registration is skipped.
            if (!Application.isPlaying) return;

            if (PhotonNetwork.UseRpcMonoBehaviourCache)
            {
                photonView.RefreshRpcMonoBehaviourCache();
            }

            // Registers for Photon callbacks so that OnPlayerEnteredRoom is called and the
            // snapshot can be sent to newcomers.
            PhotonNetwork.AddCallbackTarget(this);
        }

        public virtual void OnDisable()
        {
            if (!Application.isPlaying) return;

            // Unregisters, so a disabled character gets no room callbacks.
            PhotonNetwork.RemoveCallbackTarget(this);
        }

        protected override void Update()
        {
            base.Update();

            // Only remote copies apply streamed aim data; the owner's own aiming is left
            // untouched.
            if (!Application.isPlaying || photonView.IsMine) return;

            if (aimingNetwork != null)
            {
                // The vector is assigned directly, while the other values go through SetValues.
                aimingNetwork.aimToVector = aimToVector;
                aimingNetwork.SetValues(pointShootingRaycast, pointShootingWeapon, aimAngle, aimTo);
            }
        }

        protected override void Start()
        {
            if (!Application.isPlaying) return;

            base.Start();
        }

        protected override void Awake()
        {
            // The base Awake runs in every mode, but the listeners below are added only in play
            // mode.
            base.Awake();

            if (!Application.isPlaying) return;

            // Add Events
            eventChargedShotStart.AddListener(this.OnChargedStart);
            eventChargedShotStop.AddListener(this.OnChargedStop);
            // Ammo clip and storage changes are sent as absolute amounts, not deltas, so a missed
            // message is corrected by the next one.
            ammoData.AddListenerStorageChange(this.OnAmmoStorageChange);
            ammoData.AddListenerClipChange(this.OnAmmoClipChange);
        }

        private void ResetFlags()
        {
            // Releases the locomotion lock and clears the reload, draw and holster flags before a
            // remote reload or weapon change starts its coroutine, so flags left by an earlier
            // action do not carry into the new one.
            character.characterLocomotion.isControllable = true;
            character.characterLocomotion.isBusy = false;
            isReloading = false;
            isDrawing = false;
            isHolstering = false;
        }

        private void OnAmmoClipChange(string ammoId, int amount)
        {
            if (debug)
            {
                Debug.LogFormat("OnAmmoClipChange isMine: {0} ammoId: {1} amount: {2}", photonView.IsMine, ammoId, amount);
            }

            // Only the owner broadcasts; on receiving copies IsMine is false, so amounts applied
            // there by AmmoClip are not sent back.
            if (photonView.IsMine)
            {
                photonView.RPC("AmmoClip", RpcTarget.Others, ammoId, amount);
            }
        }

        private void OnAmmoStorageChange(string ammoId, int amount)
        {
            if (debug)
            {
                Debug.LogFormat("OnAmmoStorageChange isMine: {0} ammoId: {1} amount: {2}", photonView.IsMine, ammoId, amount);
            }
            
            // Same owner-only rule as the clip handler, here for reserve ammo.
            if (photonView.IsMine)
            {
                photonView.RPC("AmmoStorage", RpcTarget.Others, ammoId, amount);
            }
        }

        private void OnDestroy()
        {
            // Remove events
            eventChargedShotStart.RemoveListener(this.OnChargedStart);
            eventChargedShotStop.RemoveListener(this.OnChargedStop);
            ammoData.RmvListenerStorageChange(this.OnAmmoStorageChange);
            ammoData.RmvListenerClipChange(this.OnAmmoClipChange);
        }

        private void OnChargedStop(Weapon weapon, Ammo ammo)
        {
            if (photonView.IsMine)
            {
                photonView.RPC("NChargedStop", RpcTarget.Others);
            }
        }

        private void OnChargedStart(Weapon weapon, Ammo ammo)
        {
            if (photonView.IsMine)
            {
                photonView.RPC("NChargedStart", RpcTarget.Others);
            }
        }

        protected override void OnBeforeShoot()
        {
            // A remote copy that shoots because of NShoot must not send the shot on again, so only
            // the owner sends it.
            if (!photonView.IsMine) return;

            if (debug)
            {
                Debug.LogWarningFormat("Send Shoot isMine: {0} isAiming: {1} canShot: {2}", photonView.IsMine, isAiming, currentAmmo.CanShoot(this, ShotType.NORMAL_SHOT, false));
            }

            photonView.RPC("NShoot", RpcTarget.Others);
        }

        protected override void OnBeforeExecuteChargedShot()
        {
            if (debug)
            {
                Debug.LogFormat("OnChargedShot isMine: {0} isAiming: {1} canChargeShot: {2}", photonView.IsMine, isAiming, currentAmmo.CanExecuteChargedShoot(this));
            }

            // The owner sends a charged shot only if it is aiming, has ammo and that ammo allows
            // the charged shot, so others are not told of shots that will not fire.
            if (photonView.IsMine && isAiming && currentAmmo && currentAmmo.CanExecuteChargedShoot(this))
            {
                photonView.RPC("NChargedShot", RpcTarget.Others);
            }
        }

        protected override void OnBeforeReload()
        {
            // These counts are read only for the debug log; the RPC carries no ammo values,
            // because clip and storage are synced on their own by AmmoClip and AmmoStorage.
            int currentClip = this.GetAmmoInClip(currentAmmo.ammoID);
            int currentStorage = this.GetAmmoInStorage(currentAmmo.ammoID);

            if (debug)
            {
                Debug.LogFormat("OnReload isMine: {0} isReloading: {1} currentClip: {2} currentStorage: {3}", photonView.IsMine, isReloading, currentClip, currentStorage);
            }

            if (photonView.IsMine)
            {
                photonView.RPC("NReload", RpcTarget.Others);
            }
        }

        protected override void OnBeforeEquipWeapon()
        {
            // Weapons and ammo cross the network as indexes into WeaponRegistry, so every client
            // needs the same list order. Example: if the weapon is at index 2 and the ammo at
            // index 0, NEquip(2, 0) is sent and remote copies look up weapons[2] and ammos[0].
            int indexWeapon = WeaponRegistry.Instance.weapons.IndexOf(this.currentWeapon);
            int indexAmmo = WeaponRegistry.Instance.ammos.IndexOf(this.currentAmmo);

            if (debug)
            {
                Debug.LogFormat("OnEquipWeapon currentWeapon: {0} = {1}, currentAmmo: {2} = {3}", currentWeapon, indexWeapon, currentAmmo, indexAmmo);
            }

            // An item missing from the registry has no index to send, so the equip stays local and
            // other clients are not told.
            if (indexWeapon == -1)
            {
                Debug.LogWarningFormat("Could not find weapon {0} in registry. Make sure to add to the WeaponRegistry component.", currentWeapon);
                return;
            }
            if (indexAmmo == -1)
            {
                Debug.LogWarningFormat("Could not find ammo {0} in registry. Make sure to add to the WeaponRegistry component.", currentAmmo);
                return;
            }

            if (photonView.IsMine)
            {
                photonView.RPC("NEquip", RpcTarget.Others, indexWeapon, indexAmmo);
            }
        }

        protected override void OnBeforeUnequipWeapon()
        {
            // Unequip is sent only while a weapon is equipped.
            if (photonView.IsMine && currentWeapon)
            {
                photonView.RPC("NUnequip", RpcTarget.Others);
            }
        }

        protected override void OnStartAimWeapon()
        {
            if (!photonView.IsMine) return;
            photonView.RPC("NStartAimining", RpcTarget.Others);
        }

        protected override void OnStopAimWeapon()
        {
            if (!photonView.IsMine) return;
            photonView.RPC("NStopAimining", RpcTarget.Others);
        }

        #region Network Methods

        [PunRPC]
        public void NStartAimining(PhotonMessageInfo info)
        {
            if (debug)
            {
                Debug.LogWarningFormat("Network StartAimining sender: {0}", info.Sender);
            }

            // Remote aiming reads its target from this AimingNetwork, which Update fills from the
            // stream, instead of from local input.
            if (aimingNetwork == null) aimingNetwork = new AimingNetwork(this);

            if (!currentWeapon) return;

            RequireAimIK();

            // Starting to aim cancels a charge in progress on this copy.
            if (isChargingShot)
            {
                currentAmmo.StopCharge(this);
            }

            isAiming = true;

            aiming = aimingNetwork;
            ChangeState(currentWeapon.aiming, CharacterAnimation.Layer.UPPER_BODY_ACTIONS);

            aimIK.SetState(currentWeapon.aiming);
            eventOnAim.Invoke(true);

            // Runs the aim hook for this copy; since IsMine is false here, that hook returns
            // before sending anything.
            OnStartAimWeapon();
        }

        [PunRPC]
        public void NStopAimining(PhotonMessageInfo info)
        {
            if (debug)
            {
                Debug.LogWarningFormat("Network NStopAimining sender: {0}", info.Sender);
            }
            
            StopAiming();
        }

        [PunRPC]
        public void NShoot(PhotonMessageInfo info)
        {
            if (debug)
            {
                Debug.LogWarningFormat("Network Shoot sender: {0}", info.Sender);
            }
            
            // The shot is replayed with aiming on and the aim IK set up, so it leaves from the
            // aimed pose; the deviation is computed on this client.
            isAiming = true;

            RequireAimIK();

            // OnAfterShoot runs only if the ammo reports that the shot was fired.
            if (currentAmmo.Shoot(this, this.GetShootDeviation(), ShotType.NORMAL_SHOT))
            {
                this.OnAfterShoot();
            }
        }

        [PunRPC]
        public void NChargedShot(PhotonMessageInfo info)
        {
            if (debug)
            {
                Debug.LogWarningFormat("Network Charged Shot sender: {0}", info.Sender);
            }
            
            RequireAimIK();

            if (currentAmmo.ExecuteChargedShot(this, this.GetShootDeviation()))
            {
                this.OnAfterShoot();
            }
        }

        [PunRPC]
        public void NReload(PhotonMessageInfo info)
        {
            if (debug)
            {
                int currentClip = this.GetAmmoInClip(currentAmmo.ammoID);
                int currentStorage = this.GetAmmoInStorage(currentAmmo.ammoID);
                Debug.LogWarningFormat("Network Reload sender: {0} currentClip: {1} currentStorage: {2}", info.Sender, currentClip, currentStorage);
            }
            
            // The reload coroutine starts with the busy flags cleared, so a reload or weapon
            // change that was still running does not leave stale flags.
            this.ResetFlags();
            StartCoroutine(Reload());
        }

        [PunRPC]
        public void NEquip(int weaponIndex, int ammoIndex, PhotonMessageInfo info)
        {
            if (debug)
            {
                Debug.LogWarningFormat("Network Equip sender: {0} weaponIndex: {1} ammoIndex: {2} isReloading: {3}, isDrawing: {4}, isHolstering: {5}", info.Sender, weaponIndex, ammoIndex, isReloading, isDrawing, isHolstering);
            }
            
            this.ResetFlags();
            // The indexes from the sender are used as given to look up the weapon and ammo in this
            // client's registry.
            StartCoroutine(this.ChangeWeapon(WeaponRegistry.Instance.weapons[weaponIndex], WeaponRegistry.Instance.ammos[ammoIndex]));
        }

        [PunRPC]
        public void NUnequip(PhotonMessageInfo info)
        {
            if (debug)
            {
                Debug.LogWarningFormat("Network Unequip sender: {0}", info.Sender);
            }
            
            this.ResetFlags();
            // Passing null for weapon and ammo makes ChangeWeapon holster to an empty hand.
            StartCoroutine(this.ChangeWeapon(null, null));
        }

        [PunRPC]
        public void NChargedStart(PhotonMessageInfo info)
        {
            if (debug)
            {
                Debug.LogWarningFormat("Network StartCharging sender: {0}", info.Sender);
            }
            
            this.RequireAimIK();
            currentAmmo.StartChargedShot(this);
        }

        [PunRPC]
        public void NChargedStop(PhotonMessageInfo info)
        {
            if (debug)
            {
                Debug.LogWarningFormat("Network StopCharging sender: {0}", info.Sender);
            }
            
            // Stops only if a charge is running, so a stop that arrives without a start does
            // nothing.
            if (this.isChargingShot)
            {
                currentAmmo.StopCharge(this);
            }
        }

        [PunRPC]
        public void AmmoClip(string ammoID, int amount, PhotonMessageInfo info)
        {
            if (debug)
            {
                Debug.LogWarningFormat("Network AmmoClip sender: {0}, ammoID: {1}, amount: {2}", info.Sender, ammoID, amount);
            }
            
            // Overwrites the clip count with the owner's value.
            ammoData.SetClip(ammoID, amount);
        }

        [PunRPC]
        public void AmmoStorage(string ammoID, int amount, PhotonMessageInfo info)
        {
            if (debug)
            {
                Debug.LogWarningFormat("Network AmmoStorage sender: {0}, ammoID: {1}, amount: {2}", info.Sender, ammoID, amount);
            }
            ammoData.SetStorage(ammoID, amount);
        }

        [PunRPC]
        public void UpdateAll(int weaponIndex, int ammoIndex, string jsonAmmoData, bool isNAiming, bool isCharging, float chargeShotSt, PhotonMessageInfo info)
        {
            if (debug)
            {
                Debug.LogWarningFormat("Network UpdateAll sender: {0} weaponIndex: {1}, ammoIndex: {2}, ammoData: {3}", info.Sender, weaponIndex, ammoIndex, jsonAmmoData);
            }
            
            Weapon weapon = weaponIndex == -1 ? null : WeaponRegistry.Instance.weapons[weaponIndex];
            Ammo ammo = ammoIndex == -1 ? null : WeaponRegistry.Instance.ammos[ammoIndex];

            // Fetches the Character and its animator directly here, so the equip steps below have
            // them.
            character = GetComponent<Character>();
            if (character != null) animator = character.GetCharacterAnimator();

            RequireAimIK();

            if (weapon != null)
            {
                this.currentWeapon = weapon;
                // With no ammo index, the weapon's default ammo is used.
                this.currentAmmo = ammo ? ammo : this.currentWeapon.defaultAmmo;
                if (this.currentWeapon.ease.state != null)
                {
                    ChangeState(this.currentWeapon.ease, CharacterAnimation.Layer.DEFAULT_LAYER);
                }

                aimIK.SetWeapon(this.currentWeapon, this.currentAmmo);
                eventEquipWeapon.Invoke(this.currentWeapon);

                modelWeapon = this.currentWeapon.EquipWeapon(this.transform, this.animator);
                muzzle = modelWeapon.GetComponentInChildren<WeaponMuzzle>();
                if (muzzle != null) muzzle.Setup(this);

                // The ammo prefab is attached only when the clip in the received state is not
                // empty.
                if (this.currentAmmo != null && GetAmmoInClip(this.currentAmmo.ammoID) > 0)
                {
                    this.currentAmmo.AddAmmoPrefab(this);
                }

                OnAfterEquipWeapon();
            }

            // Ammo counts are restored from the owner's save data. Each entry's shotTime is set to
            // -1000 before loading, so the sender's shot timestamps are not carried over to this
            // client.
            CharacterAmmoData data = (CharacterAmmoData)JsonUtility.FromJson(jsonAmmoData, this.GetSaveDataType());
            foreach (CharacterAmmoData.Data ammoEntry in data.Values)
            {
                ammoEntry.shotTime = -1000;
            }

            OnLoad(data);
            chargeShotStartTime = chargeShotSt;

            // Repeats the setup from NStartAimining for a player who joins while the owner is
            // aiming.
            if (isNAiming)
            {
                if (aimingNetwork == null) aimingNetwork = new AimingNetwork(this);

                if (isChargingShot)
                {
                    currentAmmo.StopCharge(this);
                }

                isAiming = true;

                aiming = aimingNetwork;
                ChangeState(currentWeapon.aiming, CharacterAnimation.Layer.UPPER_BODY_ACTIONS);

                aimIK.SetState(currentWeapon.aiming);
                eventOnAim.Invoke(true);

                OnStartAimWeapon();
            }

            // Resumes a charge the owner was holding; chargeShotStartTime was set above to the
            // sender's value.
            if (isCharging)
            {
                RequireAimIK();
                currentAmmo.StartChargedShot(this);
            }
        }

        #endregion

        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            // Writes and reads must keep the same order and types: three Vector3 values, the aim
            // target as an int, then the aim angle as a float. When nothing is available, the
            // owner sends zeros instead of skipping a value, so the reader stays in step.
            if (stream.IsWriting)
            {
                stream.SendNext(aiming?.aimToVector ?? Vector3.zero);
                stream.SendNext(aiming?.pointShootingWeapon ?? Vector3.zero);
                stream.SendNext(aiming?.pointShootingRaycast ?? Vector3.zero);
                stream.SendNext(aiming == null ? 0 : (int)aiming.aimTo);
                stream.SendNext(aimIK ? this.aimIK.GetAimAngle() : 0f);
            }
            else
            {
                aimToVector = (Vector3)stream.ReceiveNext();
                pointShootingWeapon = (Vector3)stream.ReceiveNext();
                pointShootingRaycast = (Vector3)stream.ReceiveNext();
                // The enum travels as an int and is cast back on arrival.
                aimTo = (AimingBase.AimTo)(int)stream.ReceiveNext();
                aimAngle = (float)stream.ReceiveNext();
            }
        }

        public void OnPlayerEnteredRoom(Player newPlayer)
        {
            // Only the owner answers a new player, and only to that player; the RPCs sent on later
            // events go to all other players.
            if (photonView.IsMine)
            {
                // send the info of the current weapon
                photonView.RPC("UpdateAll", newPlayer,
                    WeaponRegistry.Instance.weapons.IndexOf(currentWeapon),
                    WeaponRegistry.Instance.ammos.IndexOf(currentAmmo),
                    JsonUtility.ToJson(GetSaveData()), isAiming, isChargingShot, chargeShotStartTime
                );
            }
        }

        public void OnPlayerLeftRoom(Player otherPlayer)
        { }

        public void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
        { }

        public void OnPlayerPropertiesUpdate(Player targetPlayer, ExitGames.Client.Photon.Hashtable changedProps)
        { }

        public void OnMasterClientSwitched(Player newMasterClient)
        { }
    }
}
