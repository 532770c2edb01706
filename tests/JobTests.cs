/*
 * Drives two or three client copies of a player and a character through a Room and checks that
 * what the owner's copy does shows up on the other clients' copies. Each test builds a fresh Room,
 * acts on index 0 of players or characters, and advances frames with Frames so that coroutines and
 * the serialize pass run. It then asserts on index 1 or on a late joiner. Pairs and ArmedRoom are
 * shared with RuleTests. Parallel runs are turned off because the Room's view IDs, the weapon
 * registry singleton, the crosshair and Log's redirect of Console.Out are all process-wide static
 * state.
 */
using System;
using System.IO;
using GameCreator.Shooter;
using MELNEDOR.PUN.Shooter;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each job done on the owner's copy, checked on the other client's copy; see ../shared/JOBS.md.
public class JobTests
{
	// The owner's copy and the other client's, of the player and of the character.
	internal static (CharacterShooter owner, CharacterShooter other)[] Pairs(Room room) =>
		new (CharacterShooter, CharacterShooter)[] { (room.players[0], room.players[1]), (room.characters[0], room.characters[1]) };

	// Both owners equip the rifle, get 10 rounds in storage, reload, and aim if asked.
	internal static Room ArmedRoom(bool aim)
	{
		Room room = new Room(2);
		foreach (var (owner, _) in Pairs(room))
		{
			owner.SetAmmoToStorage(room.ammo.ammoID, 10);
			owner.StartCoroutine(owner.ChangeWeapon(room.weapon, room.ammo));
			room.Frames(1);
			// The draw above yields once, so one frame finishes it before Reload reads
			// currentAmmo. With clip 0, storage 10 and a clip size of 6, the reload moves min(6,
			// 10) = 6 rounds, leaving clip 6 and storage 4, the counts the tests below start from.
			owner.StartCoroutine(owner.Reload());
			room.Frames(1);
			// StartAiming returns at once without a weapon, so it has to come after the equip
			// frame.
			if (aim) owner.StartAiming(new AimingBase(owner));
		}
		return room;
	}

	internal static string Log(Action action)
	{
		TextWriter stdout = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		// The finally restores the console even when the action throws, so a failing test does not
		// keep later output captured.
		try { action(); }
		finally { Console.SetOut(stdout); }
		return log.ToString();
	}

	[Fact]
	public void EquipAndUnequipShowOnTheOtherCopy()
	{
		Room room = new Room(2);
		PlayerShooterNetwork owner = room.players[0], other = room.players[1];

		owner.StartCoroutine(owner.ChangeWeapon(room.weapon, room.ammo));
		// Two frames let the draw coroutine, which yields once, finish before the other copy is
		// checked.
		room.Frames(2);
		Assert.Same(room.weapon, other.currentWeapon);
		Assert.Same(room.ammo, other.currentAmmo);

		// Null only holsters: the coroutine yields once while holstering and then stops.
		owner.StartCoroutine(owner.ChangeWeapon(null, null));
		room.Frames(2);
		Assert.Null(other.currentWeapon);
	}

	[Fact]
	public void AWeaponOrAmmoMissingFromTheRegistryIsNotSentAndIsNamed()
	{
		Room room = new Room(2);
		Ammo stray = new Ammo { name = "Stray Shells", ammoID = "shells" };
		Weapon pistol = new Weapon { name = "Stray Pistol", defaultAmmo = room.ammo };

		// The pistol's default ammo is registered and only the weapon is stray; for the character
		// the weapon is registered and only the ammo is stray. The misses are read from the
		// captured console output.
		string log = Log(() =>
		{
			room.players[0].StartCoroutine(room.players[0].ChangeWeapon(pistol, null));
			room.characters[0].StartCoroutine(room.characters[0].ChangeWeapon(room.weapon, stray));
			room.Frames(2);
		});
		Assert.Contains("Could not find weapon Stray Pistol", log);
		Assert.Contains("Could not find ammo Stray Shells", log);
		Assert.Null(room.players[1].currentWeapon);
		Assert.Null(room.characters[1].currentWeapon);
	}

	[Fact]
	public void AimingShowsOnTheOtherCopyAndTheOwnerSeesItsCrosshair()
	{
		Room room = ArmedRoom(aim: false);
		PlayerShooterNetwork owner = room.players[0], other = room.players[1];

		// The other copy is checked right after the call, with no frames between, and must hold an
		// AimingNetwork rather than the AimingBase passed in.
		owner.StartAiming(new AimingBase(owner));
		Assert.True(other.isAiming);
		Assert.IsType<AimingNetwork>(other.aiming);
		Assert.Equal("Crosshair", WeaponCrosshair.Instance.name);

		owner.StopAiming();
		Assert.False(other.isAiming);
		Assert.Null(WeaponCrosshair.Instance);
	}

	[Fact]
	public void TheOtherCopyShootsAndEndsWithTheOwnersCounts()
	{
		Room room = ArmedRoom(aim: true);
		foreach (var (owner, other) in Pairs(room))
		{
			int shots = 0;
			other.eventShoot.AddListener((weapon, ammo) => shots++);
			// From clip 6, two shots leave 4 in the clip, while storage stays at the 4 left by the
			// reload.
			owner.Shoot();
			owner.Shoot();
			Assert.Equal(2, shots);
			Assert.Equal(4, other.GetAmmoInClip(room.ammo.ammoID));
			Assert.Equal(4, other.GetAmmoInStorage(room.ammo.ammoID));
		}
	}

	[Fact]
	public void AChargedShotChargesStopsAndFiresOnTheOtherCopy()
	{
		Room room = ArmedRoom(aim: true);
		PlayerShooterNetwork owner = room.players[0], other = room.players[1];

		owner.currentAmmo.StartChargedShot(owner);
		Assert.True(other.isChargingShot);
		owner.currentAmmo.StopCharge(owner);
		Assert.False(other.isChargingShot);

		owner.currentAmmo.StartChargedShot(owner);
		// The executed shot clears the charge flag and spends one round, so the clip goes from 6
		// to 5.
		owner.ExecuteChargedShot();
		Assert.False(other.isChargingShot);
		Assert.Equal(5, other.GetAmmoInClip(room.ammo.ammoID));
	}

	[Fact]
	public void TheOtherCopyReloadsAndEndsWithTheOwnersCounts()
	{
		Room room = ArmedRoom(aim: true);
		foreach (var (owner, other) in Pairs(room))
		{
			// One shot leaves clip 5 and storage 4. The reload then moves min(6 - 5, 4) = 1 round,
			// giving 6 and 3.
			owner.Shoot();
			owner.StartCoroutine(owner.Reload());
			// Checked before any frame: the coroutine sets isReloading before its first yield.
			Assert.True(other.isReloading);
			room.Frames(2);
			Assert.False(other.isReloading);
			Assert.True(other.character.characterLocomotion.isControllable);
			Assert.Equal(6, other.GetAmmoInClip(room.ammo.ammoID));
			Assert.Equal(3, other.GetAmmoInStorage(room.ammo.ammoID));
		}
	}

	[Fact]
	public void AmmoCountsShowOnTheOtherCopy()
	{
		Room room = new Room(2);
		foreach (var (owner, other) in Pairs(room))
		{
			// Counts are set with no weapon in hand and checked at once, with no frames.
			owner.SetAmmoToStorage(room.ammo.ammoID, 9);
			Assert.Equal(9, other.GetAmmoInStorage(room.ammo.ammoID));
		}
		room.characters[0].SetAmmoToClip(room.ammo.ammoID, 3);
		Assert.Equal(3, room.characters[1].GetAmmoInClip(room.ammo.ammoID));
	}

	[Fact]
	public void TheAimIsStreamedAndTheOtherCopyFacesThePointAndEasesItsPitch()
	{
		Room room = ArmedRoom(aim: true);
		Vector3 point = new Vector3(4, 1, 8);
		foreach (var (owner, _) in Pairs(room))
		{
			owner.aiming.aimToVector = point;
			// SetPitch adds an AimIK if there is none. Each owner's aim point, pitch of 30 and
			// precision of 0.5 are left for the frames to stream.
			owner.SetPitch(30);
			owner.currPrecision = 0.5f;
		}
		room.Frames(3);
		// After three frames the other copy's pitch must lie between 1 and 29, so it eases toward
		// 30 rather than jumping.
		foreach (var (_, other) in Pairs(room)) Assert.InRange(other.aimIK.GetAimAngle(), 1f, 29f);

		room.Frames(60);
		foreach (var (_, other) in Pairs(room))
		{
			Vector3 facing = other.character.characterLocomotion.overrideFaceDirectionTarget.targetPosition;
			// Compares the formatted vectors rather than exact floats.
			Assert.Equal(point.ToString(), facing.ToString());
			// A precision of 1 rounds both values to one decimal place, so after 60 frames the
			// eased pitch must have settled at 30.
			Assert.Equal(30, other.aimIK.GetAimAngle(), 1);
		}
		Assert.Equal(0.5f, room.players[1].currPrecision);
	}

	[Fact]
	public void ALateJoinerGetsWeaponAmmoCountsAimingAndChargingAtOnce()
	{
		Room room = ArmedRoom(aim: true);
		PlayerShooterNetwork owner = room.players[0];
		// The charge is left running, so the joiner must see isChargingShot set and the owner's
		// start time.
		owner.currentAmmo.StartChargedShot(owner);

		// Join spawns the third client's copies and then enters the room; the asserts follow with
		// no frames.
		room.Join();
		PlayerShooterNetwork joined = room.players[2];
		Assert.Same(room.weapon, joined.currentWeapon);
		Assert.Same(room.ammo, joined.currentAmmo);
		Assert.Equal(6, joined.GetAmmoInClip(room.ammo.ammoID));
		Assert.Equal(4, joined.GetAmmoInStorage(room.ammo.ammoID));
		Assert.True(joined.isAiming);
		Assert.True(joined.isChargingShot);
		Assert.Equal(owner.chargeShotStartTime, joined.chargeShotStartTime);
	}

	[Fact]
	public void ADestroyedCopyTakesNoRoomCallbacksAndNoLongerSends()
	{
		Room room = ArmedRoom(aim: false);
		foreach (var (owner, other) in Pairs(room))
		{
			// Each owner's copy is destroyed before its count changes, and the other copy must
			// keep the storage of 4 from ArmedRoom.
			UnityEngine.Object.Destroy(owner.gameObject);
			owner.SetAmmoToStorage(room.ammo.ammoID, 1);
			Assert.Equal(4, other.GetAmmoInStorage(room.ammo.ammoID));
		}
		// The new joiner's copies must get no weapon, since no owner copy is left to send one.
		room.Join();
		Assert.Null(room.players[2].currentWeapon);
		Assert.Null(room.characters[2].currentWeapon);
	}
}
