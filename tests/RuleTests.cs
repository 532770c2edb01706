/*
 * Checks the edge cases the job tests rest on: a storage change made during a reload, actions on a
 * copy that is not the owner's, a late join with ammo counts but no weapon, and aiming a shooter
 * that has no Character. It reuses ArmedRoom and Pairs from JobTests.
 */
using GameCreator.Shooter;
using MELNEDOR.PUN.Shooter;
using Photon.Pun;
using UnityEngine;
using Xunit;

// The rules and branches that the jobs rest on.
public class RuleTests
{
	[Fact]
	public void APlayersStorageChangeDuringItsReloadIsNotSentYetTheCountsAgreeAfter()
	{
		Room room = JobTests.ArmedRoom(aim: true);
		PlayerShooterNetwork owner = room.players[0], other = room.players[1];
		string id = room.ammo.ammoID;
		owner.Shoot();

		owner.StartCoroutine(owner.Reload());
		// The other copy still reads 4 here. The reload then moves min(6 - 5, 15) = 1 round, so
		// the owner's storage ends at 14, and both copies must agree.
		owner.SetAmmoToStorage(id, 15);
		Assert.Equal(4, other.GetAmmoInStorage(id));

		room.Frames(2);
		Assert.Equal(14, owner.GetAmmoInStorage(id));
		Assert.Equal(owner.GetAmmoInStorage(id), other.GetAmmoInStorage(id));
		Assert.Equal(owner.GetAmmoInClip(id), other.GetAmmoInClip(id));
	}

	[Fact]
	public void ACopyThatIsNotMineSendsNothingWhenItsShooterActs()
	{
		Room room = new Room(2);
		// Acts only on the second client's copies; the copies at index 0 must stay unarmed with a
		// storage of 0.
		room.players[1].StartCoroutine(room.players[1].ChangeWeapon(room.weapon, room.ammo));
		room.characters[1].SetAmmoToStorage(room.ammo.ammoID, 8);
		room.Frames(2);

		Assert.Null(room.players[0].currentWeapon);
		Assert.Equal(0, room.characters[0].GetAmmoInStorage(room.ammo.ammoID));
	}

	[Fact]
	public void ALateJoinerGetsTheAmmoCountsWhenTheOwnerHoldsNoWeapon()
	{
		Room room = new Room(2);
		foreach (var (owner, _) in JobTests.Pairs(room)) owner.SetAmmoToStorage(room.ammo.ammoID, 7);

		room.Join();
		Assert.Equal(7, room.players[2].GetAmmoInStorage(room.ammo.ammoID));
		Assert.Equal(7, room.characters[2].GetAmmoInStorage(room.ammo.ammoID));
		Assert.Null(room.characters[2].currentWeapon);
	}

	[Fact]
	public void AimingNetworkAimsAShooterWithNoCharacterAsATurret()
	{
		GameObject turret = new GameObject("Turret");
		turret.AddComponent<PhotonView>();
		AimingNetwork aiming = new AimingNetwork(turret.AddComponent<CharacterShooterNetwork>());

		Assert.Same(turret.transform, aiming.shootingAnchor);
		Assert.Same(turret, aiming.turret);
		Assert.Null(aiming.character);
	}
}
