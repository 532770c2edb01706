// Stand-in for Photon PUN 2, its client library and its server: one room in this process, holding several clients.
// Each client has its own copy of a networked object; the copies share a ViewID, and a PhotonView's Client is the
// client that copy lives on (PhotonNetwork.LocalPlayer when it was added). RPCs and the serialize stream go between copies.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object> { }
}

namespace Photon.Realtime
{
	public class Player
	{
		public readonly int ActorNumber;

		public Player(int actorNumber) => ActorNumber = actorNumber;
		public override string ToString() => "#" + ActorNumber;
	}

	public interface IInRoomCallbacks
	{
		void OnPlayerEnteredRoom(Player newPlayer);
		void OnPlayerLeftRoom(Player otherPlayer);
		void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable propertiesThatChanged);
		void OnPlayerPropertiesUpdate(Player targetPlayer, ExitGames.Client.Photon.Hashtable changedProps);
		void OnMasterClientSwitched(Player newMasterClient);
	}
}

namespace Photon.Pun
{
	/// <summary>
	/// Only Others is defined here, while PUN's RpcTarget also has All, MasterClient and buffered
	/// targets.
	/// </summary>
	public enum RpcTarget { Others }

	public class PunRPC : System.Attribute { }

	public struct PhotonMessageInfo
	{
		public Player Sender;
	}

	public interface IPunObservable
	{
		void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
	}

	public class PhotonStream
	{
		readonly List<object> data;
		int next;

		public PhotonStream(bool isWriting, List<object> data)
		{
			IsWriting = isWriting;
			this.data = data;
		}

		public bool IsWriting { get; }
		public void SendNext(object obj) => data.Add(obj);
		public object ReceiveNext() => data[next++];
	}

	public static class PhotonNetwork
	{
		public static bool UseRpcMonoBehaviourCache;
		/// <summary>
		/// This is a settable field here, so the caller can switch which client is local; in PUN,
		/// LocalPlayer is a read-only property.
		/// </summary>
		public static Player LocalPlayer;
		internal static readonly List<PhotonView> views = new List<PhotonView>();
		static readonly List<IInRoomCallbacks> callbackTargets = new List<IInRoomCallbacks>();

		public static void AddCallbackTarget(object target)
		{
			// Only IInRoomCallbacks targets are kept; PUN also registers the object for its other
			// callback interfaces, such as connection and matchmaking callbacks.
			if (target is IInRoomCallbacks callbacks) callbackTargets.Add(callbacks);
		}

		public static void RemoveCallbackTarget(object target)
		{
			if (target is IInRoomCallbacks callbacks) callbackTargets.Remove(callbacks);
		}

		// A new client enters the room: every registered target hears of it.
		public static void EnterRoom(Player newPlayer)
		{
			foreach (IInRoomCallbacks target in callbackTargets.ToArray()) target.OnPlayerEnteredRoom(newPlayer);
		}

		// The serialize pass: each owned copy writes its observed components, every other copy reads the same values back.
		public static void RunViewUpdate()
		{
			foreach (PhotonView view in views.Where(v => v && v.IsMine).ToArray())
			{
				List<object> data = new List<object>();
				PhotonMessageInfo info = new PhotonMessageInfo { Sender = view.Client };
				Serialize(view, new PhotonStream(true, data), info);
				foreach (PhotonView copy in view.Copies(v => v.Client != view.Client)) Serialize(copy, new PhotonStream(false, data), info);
			}
		}

		static void Serialize(PhotonView view, PhotonStream stream, PhotonMessageInfo info)
		{
			foreach (IPunObservable observed in view.GetComponents<IPunObservable>()) observed.OnPhotonSerializeView(stream, info);
		}
	}

	public class PhotonView : MonoBehaviour
	{
		public int ViewID;
		public Player Owner;
		public Player Client;
		MonoBehaviour[] rpcMonoBehaviours;

		public bool IsMine => Owner == Client;

		void Awake()
		{
			Client = PhotonNetwork.LocalPlayer;
			PhotonNetwork.views.Add(this);
		}

		public static PhotonView Get(Component component) => component.GetComponent<PhotonView>();

		public void RefreshRpcMonoBehaviourCache() => rpcMonoBehaviours = GetComponents<MonoBehaviour>();

		internal PhotonView[] Copies(System.Func<PhotonView, bool> where) =>
			PhotonNetwork.views.Where(v => v && v.ViewID == ViewID && where(v)).ToArray();

		public void RPC(string methodName, RpcTarget target, params object[] parameters)
		{
			// The target argument is not read: every copy on another client runs the call, which
			// matches PUN only for RpcTarget.Others.
			foreach (PhotonView copy in Copies(v => v.Client != Client)) copy.ExecuteRpc(methodName, parameters, Client);
		}

		public void RPC(string methodName, Player targetPlayer, params object[] parameters)
		{
			foreach (PhotonView copy in Copies(v => v.Client == targetPlayer)) copy.ExecuteRpc(methodName, parameters, Client);
		}

		void ExecuteRpc(string methodName, object[] parameters, Player sender)
		{
			if (!PhotonNetwork.UseRpcMonoBehaviourCache || rpcMonoBehaviours == null) RefreshRpcMonoBehaviourCache();
			object[] withInfo = parameters.Append(new PhotonMessageInfo { Sender = sender }).ToArray();
			bool found = false;
			foreach (MonoBehaviour behaviour in rpcMonoBehaviours)
			{
				foreach (MethodInfo method in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (method.Name != methodName || !method.IsDefined(typeof(PunRPC), true)) continue;
					ParameterInfo[] p = method.GetParameters();
					object[] args = p.Length > 0 && p[^1].ParameterType == typeof(PhotonMessageInfo) ? withInfo : parameters;
					if (p.Length != args.Length || p.Where((param, i) => !param.ParameterType.IsInstanceOfType(args[i])).Any()) continue;
					found = true;
					method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
				}
			}
			if (!found) Debug.LogError($"PhotonView with ID {ViewID} has no RPC method {methodName} that takes the arguments sent.");
		}
	}
}
