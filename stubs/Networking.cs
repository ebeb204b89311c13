// Stand-in for the game engine's built-in networking in host mode: one process is the server and
// its own client, so a command or client call runs here. No real network: a client started toward
// another address connects nowhere, and a LAN broadcast is delivered by the host program.
using System;

namespace UnityEngine {
	public struct NetworkPlayer { }
}

namespace UnityEngine.Networking {
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class CommandAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ClientRpcAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ServerAttribute : Attribute { }

	public class NetworkConnection { }

	public class NetworkIdentity : MonoBehaviour {
		[NonSerialized] internal bool localPlayer;
		[NonSerialized] internal NetworkConnection connection;

		public bool isLocalPlayer { get { return localPlayer; } }
		public bool isServer { get { return NetworkServer.active; } }
		public NetworkConnection connectionToClient { get { return connection; } }
	}

	public class NetworkBehaviour : MonoBehaviour {
		NetworkIdentity Identity { get { return GetComponent<NetworkIdentity>(); } }

		public bool isServer { get { return NetworkServer.active; } }
		public bool isClient { get { return NetworkClient.active; } }
		public bool isLocalPlayer { get { return Identity != null && Identity.isLocalPlayer; } }
		public NetworkConnection connectionToClient { get { return Identity == null ? null : Identity.connectionToClient; } }
	}

	public static class NetworkServer {
		// The host's own client, as the server sees it.
		internal static NetworkConnection hostConnection;

		public static bool active { get; internal set; }

		/// <summary>
		/// Does nothing here, where the engine creates the object on every connected client.
		/// </summary>
		public static void Spawn(GameObject obj) { }

		public static void Destroy(GameObject obj) { Object.Destroy(obj); }

		public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId) {
			NetworkIdentity identity = player.GetComponent<NetworkIdentity>();
			identity.connection = conn;
			identity.localPlayer = conn != null && conn == hostConnection;
			return true;
		}

		public static bool ReplacePlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId) {
			return AddPlayerForConnection(conn, player, playerControllerId);
		}

		public static void Shutdown() {
			active = false;
			hostConnection = null;
		}
	}

	public class NetworkClient {
		public static bool active { get; internal set; }

		public NetworkConnection connection { get; internal set; }

		public static void ShutdownAll() { active = false; }
	}

	public static class ClientScene {
		public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId) {
			NetworkManager.current.OnServerAddPlayer(readyConn, playerControllerId);
			return true;
		}
	}

	public class NetworkManager : MonoBehaviour {
		internal static NetworkManager current;

		public string networkAddress = "localhost";
		[NonSerialized] public NetworkClient client;
		[NonSerialized] public Match.NetworkMatch matchMaker;

		void Awake() {
			current = this;
			DontDestroyOnLoad(gameObject);
		}

		public NetworkClient StartHost() {
			NetworkServer.active = true;
			NetworkServer.hostConnection = new NetworkConnection();
			NetworkClient.active = true;
			client = new NetworkClient { connection = NetworkServer.hostConnection };
			OnClientConnect(client.connection);
			return client;
		}

		/// <summary>
		/// OnClientConnect is never called for this client, while the engine calls it once a
		/// connection is made.
		/// </summary>
		public NetworkClient StartClient() {
			NetworkClient.active = true;
			client = new NetworkClient { connection = new NetworkConnection() };
			Debug.Log("Client connecting to " + networkAddress + " (no other process runs here)");
			return client;
		}

		public void StartMatchMaker() { matchMaker = gameObject.AddComponent<Match.NetworkMatch>(); }

		public virtual void OnClientConnect(NetworkConnection conn) { }

		public virtual void OnClientSceneChanged(NetworkConnection conn) { }

		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId) { }

		void OnDestroy() {
			NetworkServer.Shutdown();
			NetworkClient.ShutdownAll();
		}
	}

	public class NetworkDiscovery : MonoBehaviour {
		public int hostId = -1;
		public bool running { get; private set; }
		bool listening;

		/// <summary>
		/// Opens no socket and always reports success, where the engine can fail here and return
		/// false.
		/// </summary>
		public bool Initialize() { return true; }

		public bool StartAsServer() {
			hostId = 0;
			running = true;
			return true;
		}

		public bool StartAsClient() {
			hostId = 0;
			running = true;
			listening = true;
			return true;
		}

		public void StopBroadcast() {
			running = false;
			listening = false;
		}

		public virtual void OnReceivedBroadcast(string fromAddress, string data) { }

		// The LAN's part: a host's broadcast reaches each discovery that listens.
		public static void DeliverBroadcast(string fromAddress, string data) {
			foreach (GameObject go in World.objects.ToArray())
				if (go.activeInHierarchy)
					foreach (NetworkDiscovery d in go.GetComponents<NetworkDiscovery>())
						if (d.listening)
							d.OnReceivedBroadcast(fromAddress, data);
		}
	}

	namespace Match {
		// The matchmaker service is not here: a placeholder that the manager holds.
		public class NetworkMatch : MonoBehaviour { }
	}

	namespace NetworkSystem {
		internal static class Placeholder { }
	}
}
