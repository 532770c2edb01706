/*
 * Synchronises a Game Creator shooter across a Photon room. The owning client listens to its own
 * shoot, charge, reload, equip and aim hooks and sends each one to the other clients as an RPC.
 * Continuous aim data (aim vector, shooting points, aim angle and precision) travels through
 * OnPhotonSerializeView. On remote copies the PunRPC handlers replay those actions locally, and
 * Update hands the latest received aim values to an AimingNetwork that smooths them. Weapons and
 * ammo travel as indexes into the WeaponRegistry lists, and a player who joins the room gets the
 * full state in one UpdateAll RPC.
 */
using GameCreator.Characters;
using GameCreator.Shooter;
using Photon.Pun;
using Photon.Realtime;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MELNEDOR.PUN.Shooter
{
	[RequireComponent(typeof(PhotonView))]
	public class PlayerShooterNetwork : PlayerShooter, IPunObservable, IInRoomCallbacks
	{
		public const int MASK_Aim = 0x0001;
		public bool debug = false;

		PhotonView pvCache;
		public PhotonView photonView
		{
			get
			{
				// Unity's bool check also counts a destroyed PhotonView as missing, so in that
				// case the view is fetched again rather than the stale one being returned.
				if (!pvCache)
				{
					pvCache = PhotonView.Get(this);
				}
				return pvCache;
			}
		}
		//=================================================
		//Aiming 
		//=================================================
		AimingNetwork aimingNetwork = null;

		//=================================================
		//Aiming 
		//=================================================
		Vector3 aimToVector;
		/// <summary>
		/// On remote copies, these fields and aimToVector hold the last values read in
		/// OnPhotonSerializeView. Update copies them into aimingNetwork every frame.
		/// </summary>
		Vector3 pointShootingWeapon;
		Vector3 pointShootingRaycast;
		AimingNetwork.AimTo aimTo;
		float aimAngle = 0;

		int networkAmmoClip;
		int networkAmmoStorage;
		/// <summary>
		/// Keeps the last unequip coroutine so that a later NEquip can stop it before starting its
		/// own weapon change, and the older unequip does not finish after the newer equip.
		/// </summary>
		Coroutine unequipCor = null;
		CharacterNetwork _characterNetwork = null;
		public CharacterNetwork CharNet
		{
			get
			{
				if (!_characterNetwork)
				{
					_characterNetwork = GetComponent<CharacterNetwork>();
				}
				return _characterNetwork;
			}
		}
		//=================================================
		//Unity Events
		//=================================================
		public virtual void OnEnable()
		{
			if (Application.isPlaying == false) return;
			// When PUN caches RPC targets, the cache is refreshed so that this component is among
			// the view's RPC receivers.
			if (PhotonNetwork.UseRpcMonoBehaviourCache) photonView.RefreshRpcMonoBehaviourCache();
			// Registering as a callback target is what makes OnPlayerEnteredRoom run. OnDisable
			// undoes it.
			PhotonNetwork.AddCallbackTarget(this);
		}

		public virtual void OnDisable()
		{
			if (Application.isPlaying == false) return;
			PhotonNetwork.RemoveCallbackTarget(this);
		}

		protected override void Update()
		{
			base.Update();
			if (!Application.isPlaying) return;
			// The owner keeps its locally computed aim; only remote copies take their aim from
			// network data.
			if (photonView.IsMine) return;

			//Receive Transform information
			if (aimingNetwork != null)
			{
				// aimingNetwork exists only after NStartAimining, or UpdateAll with aiming on.
				// Until then, received aim data is stored but not applied.
				aimingNetwork.aimToVector = aimToVector;
				aimingNetwork.SetValues(pointShootingRaycast, pointShootingWeapon, aimAngle, aimTo);
			}
		}
		protected override void Awake()
		{
			base.Awake();
			if (Application.isPlaying == false) return;
			// Only the owner subscribes. Remote copies that replay shots through RPCs therefore do
			// not send them back out again.
			if (!photonView.IsMine) return;

			// Once the player shot, subscribe to this event
			this.eventShoot.AddListener(this.OnShoot);

			this.eventChargedShotStart.AddListener(this.OnChargedStart);
			this.eventChargedShotStop.AddListener(this.OnChargedStop);

			// Once the ammo storage isk updated, call this event
			this.ammoData.AddListenerStorageChange(this.OnAmmoStorageChange);

		}
		private void OnDestroy()
		{
			// The view can already be gone during teardown. Remote copies never subscribed in
			// Awake, so they have nothing to remove.
			if (!photonView) return;
			if(!photonView.IsMine) return;
			
			// Stop listening to these events because the players is either dead or deleted
			this.eventChargedShotStart.RemoveListener(this.OnChargedStart);
			this.eventChargedShotStop.RemoveListener(this.OnChargedStop);

			this.eventShoot.RemoveListener(this.OnShoot);
			this.ammoData.RmvListenerStorageChange(this.OnAmmoStorageChange);
		}

		/// <summary>
		/// Used on remote copies before a replayed reload or weapon change. It clears the locks and
		/// the reload, draw and holster flags that an earlier action may have left set.
		/// </summary>
		void ResetFlags()
		{
			character.characterLocomotion.isControllable = true; //Stop Animation
			character.characterLocomotion.isBusy = false;
			isReloading = false;
			isDrawing = false;
			isHolstering = false;
		}
		void OnShoot(Weapon weapon, Ammo ammo)
		{
			if (!photonView.IsMine) return;
			if (debug) Debug.LogWarningFormat("Send Shoot isMine: {0} isAiming: {1} canShot: {2}",
			photonView.IsMine, isAiming, currentAmmo.CanShoot(this));
			// The owner's clip and storage counts travel with the shot, and remotes overwrite
			// their own counts with them.
			photonView.RPC("NShoot", RpcTarget.Others, GetAmmoInClip(currentAmmo.ammoID), GetAmmoInStorage(currentAmmo.ammoID));
		}
		void OnAmmoStorageChange(string ammoId, int amount)
		{
			if (!photonView.IsMine) return;
			// Skipped while reloading, because NAfterReload sends the final clip and storage
			// counts once the reload ends.
			if (isReloading) return;
			if (debug) Debug.LogFormat("OnAmmoStorageChange isMine: {0} ammoId: {1} amount: {2}",
				photonView.IsMine, ammoId, amount);
			photonView.RPC("AmmoStorage", RpcTarget.Others, ammoId, amount);
		}

		void OnChargedStop(Weapon weapon, Ammo ammo)
		{
			if (!photonView.IsMine) return;
			if (debug) Debug.LogWarningFormat("Sent ChargedShoot Stop isMine: {0} isAiming: {1} canShot: {2}",
			photonView.IsMine, isAiming, currentAmmo.CanShoot(this));
			photonView.RPC("NChargedStop", RpcTarget.Others);
		}

		void OnChargedStart(Weapon weapon, Ammo ammo)
		{
			if (!photonView.IsMine) return;
			if (debug) Debug.LogWarningFormat("Sent ChargedShoot Start isMine: {0} isAiming: {1} canShot: {2}",
			photonView.IsMine, isAiming, currentAmmo.CanShoot(this));
			photonView.RPC("NChargedStart", RpcTarget.Others);
		}
		protected override void OnBeforeExecuteChargedShot()
		{
			if (debug) Debug.LogFormat("OnChargedShot isMine: {0} isAiming: {1} canChargeShot: {2}",
			photonView.IsMine, isAiming, currentAmmo.CanExecuteChargedShoot(this));
			// Broadcast only when the owner is aiming and its current ammo can execute the charged
			// shot at this moment.
			if (photonView.IsMine && isAiming && currentAmmo && currentAmmo.CanExecuteChargedShoot(this))
			{
				photonView.RPC("NChargedShot", RpcTarget.Others);
			}
		}
		protected override void OnBeforeReload()
		{
			int currentClip = GetAmmoInClip(currentAmmo.ammoID);
			int currentStorage = GetAmmoInStorage(currentAmmo.ammoID);
			if (debug) Debug.LogFormat("OnBeforeReload isMine: {0} isReloading: {1} currentClip: {2} currentStorage: {3}",
				photonView.IsMine, isReloading, currentClip, currentStorage);
			if (photonView.IsMine)
			{
				photonView.RPC("NBeforeReload", RpcTarget.Others);
			}
			else
			{
				// A remote copy reaches this through the Reload coroutine started by
				// NBeforeReload. Control stays locked until NAfterReload calls ResetFlags.
				character.characterLocomotion.isControllable = false; //Stop Animation
			}

		}
		protected override void OnAfterReload()
		{
			base.OnAfterReload();
			// The counts are read after base.OnAfterReload, so the owner sends the clip and
			// storage values that the reload produced.
			int currentClip = GetAmmoInClip(currentAmmo.ammoID);
			int currentStorage = GetAmmoInStorage(currentAmmo.ammoID);
			if (debug) Debug.LogFormat("OnAfterReload isMine: {0} isReloading: {1} networkAmmoClip: {2} networkAmmoStorage: {3}",
				photonView.IsMine, isReloading, networkAmmoClip, networkAmmoStorage);
			if (photonView.IsMine)
			{
				photonView.RPC("NAfterReload", RpcTarget.Others, currentClip, currentStorage);
			}
		}
		protected override void OnBeforeEquipWeapon()
		{
			// Registry indexes are what travel over the network. IndexOf gives -1 for an
			// unregistered asset, and in that case nothing is sent.
			int weaponIndex = WeaponRegistry.Instance.weapons.IndexOf(currentWeapon);
			int ammoIndex = WeaponRegistry.Instance.ammos.IndexOf(currentAmmo);
			if (debug) Debug.LogFormat("OnEquipWeapon currentWeapon: {0} = {1}, currentAmmo: {2} = {3}",
				currentWeapon, weaponIndex, currentAmmo, ammoIndex);
			if (weaponIndex == -1)
			{
				Debug.LogWarningFormat("Could not find weapon {0} in registry. Make sure to add to the WeaponRegistry component.", currentWeapon);
				return;
			}
			if (ammoIndex == -1)
			{
				Debug.LogWarningFormat("Could not find ammo {0} in registry. Make sure to add to the WeaponRegistry component.", currentAmmo);
				return;
			}
			if (photonView.IsMine)
			{
				photonView.RPC("NEquip", RpcTarget.Others, weaponIndex, ammoIndex);
			}
		}
		protected override void OnBeforeUnequipWeapon()
		{
			// When no weapon is equipped, there is nothing to unequip remotely, so no RPC is sent.
			if (photonView.IsMine && currentWeapon)
			{
				photonView.RPC("NUnequip", RpcTarget.Others);
			}
		}
		protected override void OnStartAimWeapon()
		{
			// Remote copies return here before the base call. When NStartAimining and UpdateAll
			// call this method, the base aim work and the crosshair therefore happen only on the
			// owner.
			if (!photonView.IsMine) return;
			base.OnStartAimWeapon();
			photonView.RPC("NStartAimining", RpcTarget.Others);
			if (currentAmmo.aimingMode == Ammo.AimType.Crosshair)
			{
				// A crosshair is created only for ammo whose aiming mode is Crosshair.
				// OnStopAimWeapon destroys it.
				GameCreator.Shooter.WeaponCrosshair.Create(currentAmmo.crosshair);
			}
		}
		protected override void OnStopAimWeapon()
		{
			if (!photonView.IsMine) return;
			base.OnStopAimWeapon();
			photonView.RPC("NStopAimining", RpcTarget.Others);
			GameCreator.Shooter.WeaponCrosshair.Destroy();
		}
		//=================================================
		//Player Standard  
		//=================================================
		[PunRPC]
		public void NStartAimining(PhotonMessageInfo info)
		{
			if (debug) Debug.LogWarningFormat("Network StartAimining sender: {0}", info.Sender);
			// Created once and then reused. Assigning it to aiming below makes the remote aim come
			// from received data.
			if (aimingNetwork == null)
			{
				aimingNetwork = new AimingNetwork(this);
			}
			// The aim source is prepared even without a weapon, but the aim state is entered only
			// once a weapon is equipped.
			if (!currentWeapon) return;
			this.RequireAimIK();
			if (this.isChargingShot)
			{
				currentAmmo.StopCharge(this);
			}

			this.isAiming = true;
			this.aiming = aimingNetwork;

			this.ChangeState(currentWeapon.aiming, CharacterAnimation.Layer.AdditiveLayer1);
			this.aimIK.SetState(currentWeapon.aiming);
			this.eventOnAim.Invoke(true);
			// On remote copies this returns immediately, because the override checks ownership
			// first.
			OnStartAimWeapon();
		}

		[PunRPC]
		public void NStopAimining(PhotonMessageInfo info)
		{
			if (debug) Debug.LogWarningFormat("Network NStopAimining sender: {0}", info.Sender);
			StopAiming();
		}

		[PunRPC]
		public void NShoot(int ammoClip, int ammoStorage, PhotonMessageInfo info)
		{
			if (debug) Debug.LogWarningFormat("Network Shoot sender: {0} currentAmmo: {1} currentWeapon: {2} currentClip: {3} remoteClip: {4}",
				info.Sender, currentAmmo, currentWeapon, GetAmmoInClip(currentAmmo.ammoID), ammoClip);
			// Aiming and the aim IK are forced on so that the replayed shot fires from the aim
			// pose, even if this copy is not marked as aiming.
			this.isAiming = true;
			RequireAimIK();
			// The ammo counts are set only when the local shot succeeds. They are applied after
			// OnAfterShoot, so the owner's numbers replace any change made by the local shot.
			if (currentAmmo.Shoot(this, GetShootDeviation()))
			{
				OnAfterShoot();
				SetAmmoToClip(currentAmmo.ammoID, ammoClip);
				SetAmmoToStorage(currentAmmo.ammoID, ammoStorage);
			}
		}

		[PunRPC]
		public void NChargedShot(PhotonMessageInfo info)
		{
			if (debug) Debug.LogWarningFormat("Network Charged Shot sender: {0}", info.Sender);
			RequireAimIK();
			// The copy is marked as charging so the charged shot runs as it did on the owner.
			this.isChargingShot = true;
			this.isAiming = true;
			if (currentAmmo.ExecuteChargedShot(this, GetShootDeviation()))
			{
				OnAfterShoot();
			}
		}

		[PunRPC]
		public void NBeforeReload(PhotonMessageInfo info)
		{
			if (debug)
			{
				int currentClip = GetAmmoInClip(currentAmmo.ammoID);
				int currentStorage = GetAmmoInStorage(currentAmmo.ammoID);
				Debug.LogWarningFormat("Network BeforeReload sender: {0} currentClip: {1} currentStorage: {2} ",
				info.Sender, currentClip, currentStorage);
			}
			ResetFlags();
			// The Reload coroutine calls OnBeforeReload, which on a remote copy locks control
			// until NAfterReload.
			StartCoroutine(Reload());
		}

		[PunRPC]
		public void NAfterReload(int ammoClip, int ammoStorage, PhotonMessageInfo info)
		{
			if (debug)
			{
				int currentClip = GetAmmoInClip(currentAmmo.ammoID);
				int currentStorage = GetAmmoInStorage(currentAmmo.ammoID);
				Debug.LogWarningFormat("Network AfterReload sender: {0} currentClip: {1} currentStorage: {2} remoteClip: {3} remoteStorage: {4}",
				info.Sender, currentClip, currentStorage, ammoClip, ammoStorage);
			}
			// The owner's post-reload counts overwrite the local ones, so the two clients end the
			// reload with matching ammo.
			ResetFlags();
			SetAmmoToClip(currentAmmo.ammoID, ammoClip);
			SetAmmoToStorage(currentAmmo.ammoID, ammoStorage);
		}
		[PunRPC]
		public void NEquip(int weaponIndex, int ammoIndex, PhotonMessageInfo info)
		{
			if (debug) Debug.LogWarningFormat("Network Equip sender: {0} weaponIndex: {1} ammoIndex: {2} isReloading: {3}, isDrawing: {4}, isHolstering: {5}",
				info.Sender, weaponIndex, ammoIndex, isReloading, isDrawing, isHolstering);
			ResetFlags();
			// A pending unequip from an earlier NUnequip is cancelled so that it cannot undo this
			// equip.
			if (unequipCor != null)
			{
				StopCoroutine(unequipCor);
			}
			// The indexes are resolved against this client's WeaponRegistry, so its list order
			// must match the sender's.
			StartCoroutine(ChangeWeapon(WeaponRegistry.Instance.weapons[weaponIndex], WeaponRegistry.Instance.ammos[ammoIndex]));
		}

		[PunRPC]
		public void NUnequip(PhotonMessageInfo info)
		{
			if (debug) Debug.LogWarningFormat("Network Unequip sender: {0}", info.Sender);
			ResetFlags();
			// ChangeWeapon with null weapon and ammo performs the unequip. The coroutine is stored
			// so that NEquip can cancel it.
			unequipCor = this.StartCoroutine(this.ChangeWeapon(null, null));
		}

		[PunRPC]
		public void NChargedStart(PhotonMessageInfo info)
		{
			if (debug) Debug.LogWarningFormat("Network StartCharging sender: {0}", info.Sender);
			RequireAimIK();
			currentAmmo.StartChargedShot(this);
		}
		[PunRPC]
		public void NChargedStop(PhotonMessageInfo info)
		{
			if (debug) Debug.LogWarningFormat("Network StopCharging sender: {0}", info.Sender);
			// Stop is applied only if this copy is actually charging, so a late or repeated stop
			// does nothing.
			if (isChargingShot)
			{
				currentAmmo.StopCharge(this);
			}
		}
		[PunRPC]
		public void AmmoClip(string ammoID, int amount, PhotonMessageInfo info)
		{
			if (debug) Debug.LogWarningFormat("Network AmmoClip sender: {0}, ammoID: {1}, amount: {2}", info.Sender, ammoID, amount);
			SetAmmoToClip(currentAmmo.ammoID, amount);
		}
		[PunRPC]
		public void AmmoStorage(string ammoID, int amount, PhotonMessageInfo info)
		{
			if (debug)
			{
				int currentStorage = GetAmmoInStorage(currentAmmo.ammoID);
				Debug.LogWarningFormat("Network AmmoStorage sender: {0}, ammoID: {1}, remoteStorage: {2} currentStorage: {3}", info.Sender, ammoID, amount, currentStorage);
			}
			// Storage is set for the ammo id that was received, which need not be the currently
			// equipped ammo.
			SetAmmoToStorage(ammoID, amount);
		}
		//=================================================
		//Player FOR NEW CLIENT
		//=================================================
		[PunRPC]
		public	void UpdateAll(int weaponIndex, int ammoIndex, string jsonAmmoData, bool isNAiming, bool isCharging, float chargeShotSt, PhotonMessageInfo info)
		{
			// A negative index, which is what IndexOf sends for a missing or null asset, means
			// nothing is equipped.
			Weapon weapon = weaponIndex < 0 ? null : WeaponRegistry.Instance.weapons[weaponIndex];
			Ammo ammo = ammoIndex < 0 ? null : WeaponRegistry.Instance.ammos[ammoIndex];
			if (debug) Debug.LogWarningFormat("Network UpdateAll sender: {0} weaponIndex: {1}, ammoIndex: {2}, ammoData: {3} weapon: {4} ammo: {5}",
				info.Sender, weaponIndex, ammoIndex, jsonAmmoData, weapon, ammo);

			// Find and store the character
			this.character = this.GetComponent<Character>();

			// Caching some other useful components
			if (this.character != null)
			{
				this.animator = this.character.GetCharacterAnimator();
			}

			//Set Correct Ammo Data
			CharacterAmmoData ammoData = (CharacterAmmoData)JsonUtility.FromJson(jsonAmmoData, this.GetSaveDataType());
			foreach (CharacterAmmoData.Data d in ammoData.Values)
			{
				d.shotTime = -1000.0f; //Prevent Gun shake start
			}
			// Applies the sender's clip and storage counts before any weapon is equipped, so the
			// ammo check below sees them.
			this.OnLoad(ammoData);
			this.RequireAimIK();
			
			//---------------------------------------------------------
			//Change Weapon : Change Weapons if needed
			//---------------------------------------------------------
			if (weapon != null)
			{
				// The equip is done inline rather than through ChangeWeapon, so it is complete
				// when this call returns.
				this.currentWeapon = weapon;
				// If no ammo index was sent, the weapon's default ammo is used.
				this.currentAmmo = ammo ? ammo : weapon.defaultAmmo;

				if (weapon.ease != null && weapon.ease.state != null)
				{
					this.ChangeState(weapon.ease, CharacterAnimation.Layer.DefaultMixing);
				}

				if (this.aimIK)
				{
					this.aimIK.SetWeapon(weapon, this.currentAmmo);
				}

				this.eventEquipWeapon.Invoke(weapon);
				this.modelWeapon = weapon.EquipWeapon(this.transform, this.animator);

				this.muzzle = this.modelWeapon.GetComponentInChildren<WeaponMuzzle>();
				if (this.muzzle != null)
				{
					this.muzzle.Setup(this);
				}

				// The ammo prefab is added only when the clip holds at least one round.
				if (this.currentAmmo != null && this.GetAmmoInClip(this.currentAmmo.ammoID) > 0)
				{
					currentAmmo.AddAmmoPrefab(this);
				}
				this.OnAfterEquipWeapon();
			}
			// Copying the sender's start time lets a charge in progress keep its elapsed time on
			// the joining client.
			chargeShotStartTime = chargeShotSt;
			// Repeats the NStartAimining steps so that a joining client sees the sender already
			// aiming.
			if (isNAiming)
			{
				if (aimingNetwork == null)
				{
					aimingNetwork = new AimingNetwork(this);
				}
				if(isChargingShot)
				{
					currentAmmo.StopCharge(this);
				}

				this.isAiming = true;
				this.aiming = aimingNetwork;

				this.ChangeState(currentWeapon.aiming, CharacterAnimation.Layer.AdditiveLayer1);
				this.aimIK.SetState(currentWeapon.aiming);
				this.eventOnAim.Invoke(true);
				OnStartAimWeapon();
			}
			if(isCharging)
			{
				this.RequireAimIK();
				currentAmmo.StartChargedShot(this);
			}
		}
		//=================================================
		//Shooter Aiming
		//=================================================
		public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
		{
			// Writes and reads must stay in the same order and types: three Vector3s, an int for
			// aimTo, a float angle, then the three precision values packed into one Vector3. With
			// no aiming object, zeros are sent.
			if (stream.IsWriting)
			{
				// We own this player: send the others our data

				stream.SendNext(aiming?.aimToVector ?? Vector3.zero);
				stream.SendNext(aiming?.pointShootingWeapon ?? Vector3.zero);
				stream.SendNext(aiming?.pointShootingRaycast ?? Vector3.zero);
				stream.SendNext(aiming == null ? 0 : (int)aiming.aimTo);
				stream.SendNext(aimIK ? aimIK.GetAimAngle() : 0f);
				stream.SendNext(new Vector3(currPrecision, targPrecision, veloPrecision));
			}
			else
			{
				// Network player, receive data
				aimToVector = (Vector3)stream.ReceiveNext();
				pointShootingWeapon = (Vector3)stream.ReceiveNext();
				pointShootingRaycast = (Vector3)stream.ReceiveNext();
				// aimTo was written as an int, so it is unboxed as int before the cast to the
				// enum.
				aimTo = (AimingNetwork.AimTo)(int)stream.ReceiveNext();
				aimAngle = (float)stream.ReceiveNext();
				Vector3 precision = (Vector3)stream.ReceiveNext();
				currPrecision = precision.x;
				targPrecision = precision.y;
				veloPrecision = precision.z;
			}
		}
		//=================================================
		//Used to update the state of the New PLayer Client 
		//=================================================
		public void OnPlayerEnteredRoom(Player newPlayer)
		{
			if (photonView.IsMine)
			{
				// Sent to the new player only, and only by the owner. A null weapon or ammo gives
				// index -1, which UpdateAll reads as nothing equipped.
				photonView.RPC("UpdateAll", newPlayer, WeaponRegistry.Instance.weapons.IndexOf(currentWeapon), WeaponRegistry.Instance.ammos.IndexOf(currentAmmo),
					JsonUtility.ToJson(GetSaveData()), isAiming, isChargingShot, chargeShotStartTime);
			}
		}

		//=================================================
		// Not Used
		//=================================================
		public void OnPlayerLeftRoom(Player otherPlayer)
		{
		}

		/// <summary>
		/// Empty handlers required by IInRoomCallbacks; only OnPlayerEnteredRoom does any work.
		/// </summary>
		public void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
		{

		}
		public void OnPlayerPropertiesUpdate(Player targetPlayer, ExitGames.Client.Photon.Hashtable changedProps)
		{

		}
		public void OnMasterClientSwitched(Player newMasterClient)
		{

		}
	}
	//=================================================
	//Used to Serialize and transfer the Weapons aswell
	//as to tell if the weapons are cosmetic
	//=================================================
	[AddComponentMenu("Game Creator/Shooter/Weapon Registry (Photon)")]
	public class WeaponRegistry : GameCreator.Core.Singleton<WeaponRegistry>
	{
		/// <summary>
		/// Position in these lists is each asset's network identity. If one client's order differs,
		/// the same index resolves to a different asset.
		/// </summary>
		public List<Ammo> ammos = new List<Ammo>();
		public List<Weapon> weapons = new List<Weapon>();
	}
}
