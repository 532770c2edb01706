using System.Collections.Generic;
using GameCreator.Characters;
using GameCreator.Shooter;
using MELNEDOR.PUN.Shooter;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

// The host's part, as Unity's scene and PUN's instantiation do it: a weapon registry, one room, and on each client
// a copy of a player object and of a character object, the PhotonView first so that IsMine is known in Awake.
public class Room
{
	static int lastViewID;
	readonly int playerViewID = ++lastViewID, characterViewID = ++lastViewID;
	public readonly Player owner = new Player(1);
	public readonly Ammo ammo = new Ammo { name = "Bullets", ammoID = "bullets", clipSize = 6, aimingMode = Ammo.AimType.Crosshair, crosshair = new GameObject("Crosshair") };
	public readonly Weapon weapon = new Weapon { name = "Rifle" };
	public readonly List<PlayerShooterNetwork> players = new List<PlayerShooterNetwork>();
	public readonly List<CharacterShooterNetwork> characters = new List<CharacterShooterNetwork>();

	public Room(int clients)
	{
		PhotonNetwork.UseRpcMonoBehaviourCache = true;
		weapon.defaultAmmo = ammo;
		WeaponRegistry.Instance.ammos.Add(ammo);
		WeaponRegistry.Instance.weapons.Add(weapon);
		for (int i = 1; i <= clients; i++) Spawn(i == 1 ? owner : new Player(i));
	}

	public void Spawn(Player client)
	{
		PhotonNetwork.LocalPlayer = client;
		players.Add(Copy<PlayerCharacter, PlayerShooterNetwork>("Player", playerViewID));
		characters.Add(Copy<Character, CharacterShooterNetwork>("Character", characterViewID));
	}

	// A new client: its copies are spawned, then it enters the room.
	public void Join()
	{
		Player client = new Player(players.Count + 1);
		Spawn(client);
		PhotonNetwork.EnterRoom(client);
	}

	// Frames of the engine loop, each followed by the serialize pass.
	public void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			EngineLoop.Frame();
			PhotonNetwork.RunViewUpdate();
		}
	}

	T Copy<TCharacter, T>(string name, int viewID) where TCharacter : Character, new() where T : CharacterShooter, new()
	{
		GameObject gameObject = new GameObject(name);
		PhotonView view = gameObject.AddComponent<PhotonView>();
		view.ViewID = viewID;
		view.Owner = owner;
		gameObject.AddComponent<TCharacter>();
		return gameObject.AddComponent<T>();
	}
}
