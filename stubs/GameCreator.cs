// Stand-in for Game Creator and its Shooter module: only what the scripts and the example call, written from those calls.
using System.Collections;
using System.Collections.Generic;
using GameCreator.Characters;
using UnityEngine;
using UnityEngine.Events;

namespace GameCreator.Core
{
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour, new()
	{
		static T instance;

		public static T Instance => instance ? instance : (instance = new GameObject(typeof(T).Name).AddComponent<T>());
	}

	public class TargetPosition
	{
		public enum Target { Player, Character }

		public Target target;
		public Vector3 offset, targetPosition;

		public TargetPosition(Target target) => this.target = target;
	}
}

namespace GameCreator.Characters
{
	public class CharacterLocomotion
	{
		public enum OVERRIDE_FACE_DIRECTION { None, AimPosition }

		public bool isControllable = true, isBusy;
		public OVERRIDE_FACE_DIRECTION overrideFaceDirection;
		public GameCreator.Core.TargetPosition overrideFaceDirectionTarget;
	}

	public class CharacterAnimator
	{
		public Animator animator;
	}

	public static class CharacterAnimation
	{
		public enum Layer { DEFAULT_LAYER, UPPER_BODY_ACTIONS, DefaultMixing, AdditiveLayer1 }
	}

	public class Character : MonoBehaviour
	{
		public CharacterLocomotion characterLocomotion = new CharacterLocomotion();
		CharacterAnimator characterAnimator;

		public CharacterAnimator GetCharacterAnimator() =>
			characterAnimator ??= new CharacterAnimator { animator = gameObject.AddComponent<Animator>() };
	}

	public class PlayerCharacter : Character { }
}

namespace GameCreator.Shooter
{
	public enum ShotType { NORMAL_SHOT }

	// An animation state of a weapon (its ease or its aiming), as ChangeState and the aim IK take it.
	public class WeaponState
	{
		public string state;
	}

	public class AimingBase
	{
		public enum AimTo { Character }

		public CharacterShooter shooter;
		public Character character;
		public GameObject turret;
		public Transform shootingAnchor;
		public AimTo aimTo;
		public Vector3 aimToVector, pointShootingWeapon, pointShootingRaycast;

		public AimingBase(CharacterShooter shooter) => this.shooter = shooter;
		public virtual void Update() { }
	}

	public class Weapon : ScriptableObject
	{
		public Ammo defaultAmmo;
		public WeaponState aiming = new WeaponState(), ease = new WeaponState();

		public GameObject EquipWeapon(Transform parent, CharacterAnimator animator)
		{
			GameObject model = new GameObject(name);
			model.transform.parent = parent;
			model.AddComponent<WeaponMuzzle>();
			return model;
		}
	}

	public class Ammo : ScriptableObject
	{
		public enum AimType { None, Crosshair }

		public string ammoID;
		public int clipSize;
		public AimType aimingMode;
		public GameObject crosshair;

		public bool CanShoot(CharacterShooter shooter, ShotType shotType = ShotType.NORMAL_SHOT, bool requireAiming = false) =>
			(shooter.isAiming || !requireAiming) && shooter.GetAmmoInClip(ammoID) > 0;

		/// <summary>
		/// Shooting in this stub only spends a round and raises eventShoot; the Shooter module's
		/// ammo also fires the shot and plays its effects.
		/// </summary>
		public bool Shoot(CharacterShooter shooter, float deviation, ShotType shotType = ShotType.NORMAL_SHOT)
		{
			if (!CanShoot(shooter, shotType)) return false;
			Fire(shooter);
			shooter.eventShoot.Invoke(shooter.currentWeapon, this);
			return true;
		}

		public void StartChargedShot(CharacterShooter shooter)
		{
			shooter.isChargingShot = true;
			shooter.chargeShotStartTime = Time.time;
			shooter.eventChargedShotStart.Invoke(shooter.currentWeapon, this);
		}

		public void StopCharge(CharacterShooter shooter)
		{
			shooter.isChargingShot = false;
			shooter.eventChargedShotStop.Invoke(shooter.currentWeapon, this);
		}

		public bool CanExecuteChargedShoot(CharacterShooter shooter) => shooter.isChargingShot && CanShoot(shooter);

		public bool ExecuteChargedShot(CharacterShooter shooter, float deviation)
		{
			if (!CanExecuteChargedShoot(shooter)) return false;
			shooter.isChargingShot = false;
			Fire(shooter);
			return true;
		}

		public void AddAmmoPrefab(CharacterShooter shooter) => new GameObject(name).transform.parent = shooter.modelWeapon.transform;

		void Fire(CharacterShooter shooter)
		{
			shooter.ammoData.Get(ammoID).shotTime = Time.time;
			shooter.SetAmmoToClip(ammoID, shooter.GetAmmoInClip(ammoID) - 1);
		}
	}

	public class WeaponMuzzle : MonoBehaviour
	{
		public CharacterShooter shooter;

		public void Setup(CharacterShooter shooter) => this.shooter = shooter;
	}

	public static class WeaponCrosshair
	{
		public static GameObject Instance;

		public static void Create(GameObject crosshair)
		{
			Destroy();
			Instance = new GameObject(crosshair.name);
		}

		public static void Destroy()
		{
			if (Instance) Object.Destroy(Instance);
			Instance = null;
		}
	}

	// Clip and storage counts and the last shot time, per ammo ID.
	public class CharacterAmmoData : Dictionary<string, CharacterAmmoData.Data>
	{
		public class Data
		{
			public int clip, storage;
			public float shotTime;
		}

		System.Action<string, int> clipChange, storageChange;

		public Data Get(string ammoID)
		{
			if (!TryGetValue(ammoID, out Data data)) this[ammoID] = data = new Data();
			return data;
		}

		public void SetClip(string ammoID, int amount)
		{
			Get(ammoID).clip = amount;
			clipChange?.Invoke(ammoID, amount);
		}

		public void SetStorage(string ammoID, int amount)
		{
			Get(ammoID).storage = amount;
			storageChange?.Invoke(ammoID, amount);
		}

		public void AddListenerClipChange(System.Action<string, int> callback) => clipChange += callback;
		public void RmvListenerClipChange(System.Action<string, int> callback) => clipChange -= callback;
		public void AddListenerStorageChange(System.Action<string, int> callback) => storageChange += callback;
		public void RmvListenerStorageChange(System.Action<string, int> callback) => storageChange -= callback;
	}

	public class AimIK : MonoBehaviour
	{
		public WeaponState state;
		public Weapon weapon;
		public Ammo ammo;
		public float pitch;

		public void SetState(WeaponState state) => this.state = state;

		public void SetWeapon(Weapon weapon, Ammo ammo)
		{
			this.weapon = weapon;
			this.ammo = ammo;
		}

		public float GetAimAngle() => pitch;
	}

	public class CharacterShooter : MonoBehaviour
	{
		public Character character;
		public CharacterAnimator animator;
		public AimingBase aiming;
		public AimIK aimIK;
		public Weapon currentWeapon;
		public Ammo currentAmmo;
		public GameObject modelWeapon;
		public WeaponMuzzle muzzle;
		public CharacterAmmoData ammoData = new CharacterAmmoData();
		public bool isAiming, isChargingShot, isReloading, isDrawing, isHolstering;
		public float chargeShotStartTime, currPrecision, targPrecision, veloPrecision;
		public readonly Dictionary<CharacterAnimation.Layer, WeaponState> states = new Dictionary<CharacterAnimation.Layer, WeaponState>();

		public UnityEvent<Weapon, Ammo> eventShoot = new UnityEvent<Weapon, Ammo>();
		public UnityEvent<Weapon, Ammo> eventChargedShotStart = new UnityEvent<Weapon, Ammo>();
		public UnityEvent<Weapon, Ammo> eventChargedShotStop = new UnityEvent<Weapon, Ammo>();
		public UnityEvent<bool> eventOnAim = new UnityEvent<bool>();
		public UnityEvent<Weapon> eventEquipWeapon = new UnityEvent<Weapon>();

		protected virtual void Awake()
		{
			character = GetComponent<Character>();
			if (character) animator = character.GetCharacterAnimator();
		}

		protected virtual void Start() { }

		protected virtual void Update()
		{
			if (isAiming) aiming?.Update();
		}

		// Holsters the weapon in hand, if any, then draws the given one; null only holsters.
		public IEnumerator ChangeWeapon(Weapon weapon, Ammo ammo = null)
		{
			if (currentWeapon)
			{
				OnBeforeUnequipWeapon();
				isHolstering = true;
				// In this stub, holstering and the draw below each last one frame; the Shooter
				// module waits for their animations.
				yield return null;
				isHolstering = false;
				if (modelWeapon) Object.Destroy(modelWeapon);
				currentWeapon = null;
				currentAmmo = null;
				modelWeapon = null;
				muzzle = null;
			}
			if (!weapon) yield break;

			currentWeapon = weapon;
			currentAmmo = ammo ? ammo : weapon.defaultAmmo;
			OnBeforeEquipWeapon();
			isDrawing = true;
			yield return null;
			isDrawing = false;
			if (weapon.ease.state != null) ChangeState(weapon.ease, CharacterAnimation.Layer.DefaultMixing);
			RequireAimIK();
			aimIK.SetWeapon(weapon, currentAmmo);
			eventEquipWeapon.Invoke(weapon);
			modelWeapon = weapon.EquipWeapon(transform, animator);
			muzzle = modelWeapon.GetComponentInChildren<WeaponMuzzle>();
			muzzle.Setup(this);
			OnAfterEquipWeapon();
		}

		public void StartAiming(AimingBase aiming)
		{
			if (!currentWeapon) return;
			RequireAimIK();
			isAiming = true;
			this.aiming = aiming;
			ChangeState(currentWeapon.aiming, CharacterAnimation.Layer.UPPER_BODY_ACTIONS);
			aimIK.SetState(currentWeapon.aiming);
			eventOnAim.Invoke(true);
			OnStartAimWeapon();
		}

		public void StopAiming()
		{
			if (isChargingShot) currentAmmo.StopCharge(this);
			isAiming = false;
			aiming = null;
			eventOnAim.Invoke(false);
			OnStopAimWeapon();
		}

		public void Shoot()
		{
			OnBeforeShoot();
			if (currentAmmo.Shoot(this, GetShootDeviation(), ShotType.NORMAL_SHOT)) OnAfterShoot();
		}

		public void ExecuteChargedShot()
		{
			OnBeforeExecuteChargedShot();
			if (currentAmmo.ExecuteChargedShot(this, GetShootDeviation())) OnAfterShoot();
		}

		// Rounds move from storage to the clip when the reload completes, counted then.
		public IEnumerator Reload()
		{
			Ammo ammo = currentAmmo;
			if (GetAmmoInClip(ammo.ammoID) >= ammo.clipSize || GetAmmoInStorage(ammo.ammoID) <= 0) yield break;
			OnBeforeReload();
			isReloading = true;
			// In this stub, the reload lasts one frame; the Shooter module waits for the reload
			// animation.
			yield return null;
			int clip = GetAmmoInClip(ammo.ammoID), storage = GetAmmoInStorage(ammo.ammoID);
			int amount = System.Math.Max(0, System.Math.Min(ammo.clipSize - clip, storage));
			SetAmmoToStorage(ammo.ammoID, storage - amount);
			SetAmmoToClip(ammo.ammoID, clip + amount);
			isReloading = false;
			OnAfterReload();
		}

		public int GetAmmoInClip(string ammoID) => ammoData.Get(ammoID).clip;
		public int GetAmmoInStorage(string ammoID) => ammoData.Get(ammoID).storage;
		public void SetAmmoToClip(string ammoID, int amount) => ammoData.SetClip(ammoID, amount);
		public void SetAmmoToStorage(string ammoID, int amount) => ammoData.SetStorage(ammoID, amount);

		public object GetSaveData() => ammoData;
		public System.Type GetSaveDataType() => typeof(CharacterAmmoData);

		public void OnLoad(object generic)
		{
			foreach (KeyValuePair<string, CharacterAmmoData.Data> entry in (CharacterAmmoData)generic) ammoData[entry.Key] = entry.Value;
		}

		public void RequireAimIK()
		{
			if (!aimIK) aimIK = gameObject.AddComponent<AimIK>();
		}

		public void SetPitch(float angle)
		{
			RequireAimIK();
			aimIK.pitch = angle;
		}

		public float GetShootDeviation() => currPrecision;
		public void ChangeState(WeaponState state, CharacterAnimation.Layer layer) => states[layer] = state;

		protected virtual void OnBeforeShoot() { }
		protected virtual void OnAfterShoot() { }
		protected virtual void OnBeforeExecuteChargedShot() { }
		protected virtual void OnBeforeReload() { }
		protected virtual void OnAfterReload() { }
		protected virtual void OnBeforeEquipWeapon() { }
		protected virtual void OnAfterEquipWeapon() { }
		protected virtual void OnBeforeUnequipWeapon() { }
		protected virtual void OnStartAimWeapon() { }
		protected virtual void OnStopAimWeapon() { }
	}

	public class PlayerShooter : CharacterShooter { }
}
