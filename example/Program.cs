/*
 * Runs a scripted session of a shooter on a two-client Room. Each Step applies one job to client
 * one's player and character copies, runs the given number of frames, and then prints the state of
 * every copy on every client. A third client joins while the owner is aiming, so its copies appear
 * in the later printouts. The last two steps unequip the rifle and then equip a weapon that was
 * never registered.
 */
using System;
using System.Linq;
using GameCreator.Shooter;
using Photon.Pun;
using UnityEngine;

// The start: Unity's and Photon's part (see Room), then the jobs, each done on the owner's copy of the player and
// of the character; after each step, one line for every copy of both, read from its components.
Room room = new Room(2);
// Index 0 is client one's copy, which Room spawns first with the owner as its client, so these are
// the copies where IsMine holds; jobs run only on them.
CharacterShooter[] owners = { room.players[0], room.characters[0] };
Vector3 point = new Vector3(4, 1, 8);

Step("the owner gets 20 rounds in storage", 0, s => s.SetAmmoToStorage(room.ammo.ammoID, 20));
Step("equip the rifle", 2, s => s.StartCoroutine(s.ChangeWeapon(room.weapon, room.ammo)));
Step("reload", 2, s => s.StartCoroutine(s.Reload()));
Step("aim at (4, 1, 8) with a pitch of 25 and a precision of 0.4", 30, Aim);
Step("shoot twice", 1, s => { s.Shoot(); s.Shoot(); });
Step("charge and let the charged shot go", 1, s => { s.currentAmmo.StartChargedShot(s); s.ExecuteChargedShot(); });
Step("charge and stop", 1, s => { s.currentAmmo.StartChargedShot(s); s.currentAmmo.StopCharge(s); });
Step("stop aiming", 1, s => s.StopAiming());
Step("aim again", 1, Aim);
// The join happens between steps: the new client's copies are spawned and the room callbacks fire,
// then 30 frames pass and Print runs directly, with no job.
room.Join();
room.Frames(30);
Print("a third client joins while the owner aims");
Step("unequip", 2, s => s.StartCoroutine(s.ChangeWeapon(null, null)));
// This weapon is not added to WeaponRegistry, unlike room.weapon, so the last step equips a weapon
// the registry does not list.
Weapon unregistered = new Weapon { name = "Unregistered Pistol", defaultAmmo = room.ammo };
Step("equip a weapon that is not in the registry", 2, s => s.StartCoroutine(s.ChangeWeapon(unregistered, null)));

void Aim(CharacterShooter s)
{
	s.StartAiming(new AimingBase(s) { aimToVector = point });
	s.SetPitch(25);
	s.currPrecision = 0.4f;
}

void Step(string title, int frames, Action<CharacterShooter> job)
{
	foreach (CharacterShooter owner in owners) job(owner);
	room.Frames(frames);
	Print(title);
}

void Print(string title)
{
	Console.WriteLine($"== {title} (crosshair: {(WeaponCrosshair.Instance ? "on" : "off")})");
	string id = room.ammo.ammoID;
	foreach (CharacterShooter s in room.players.Concat<CharacterShooter>(room.characters))
	{
		Vector3? face = s.character.characterLocomotion.overrideFaceDirectionTarget?.targetPosition;
		Console.WriteLine($"   {s.name} on client {s.GetComponent<PhotonView>().Client}: weapon {Name(s.currentWeapon)}, ammo {Name(s.currentAmmo)}, " +
			$"clip {s.GetAmmoInClip(id)}, storage {s.GetAmmoInStorage(id)}, aiming {s.isAiming}, charging {s.isChargingShot}, " +
			$"reloading {s.isReloading}, facing {face?.ToString() ?? "-"}, pitch {(s.aimIK ? s.aimIK.GetAimAngle() : 0):F1}, precision {s.currPrecision:F1}");
	}
}

// Uses the Unity object's bool test, so both null and destroyed objects print as a dash.
static string Name(UnityEngine.Object obj) => obj ? obj.name : "-";
