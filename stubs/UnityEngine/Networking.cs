// Stands in for UNet (UnityEngine.Networking HLAPI, .Match, .Types) and the legacy UnityEngine.Network: a plain in-process stand-in, no socket is opened.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Legacy network player: only the address of this device (loopback, there is no network).
	/// </summary>
	public struct NetworkPlayer
	{
		public string ipAddress
		{
			get { return "127.0.0.1"; }
		}
	}

	/// <summary>
	/// Legacy networking class: only Network.player is used.
	/// </summary>
	public class Network
	{
		public static NetworkPlayer player
		{
			get { return new NetworkPlayer(); }
		}
	}
}

namespace UnityEngine.Networking.Types
{
	/// <summary>
	/// Matchmaker network id.
	/// </summary>
	public enum NetworkID : ulong
	{
	}
}

namespace UnityEngine.Networking.Match
{
	/// <summary>
	/// Details of a created or joined match.
	/// </summary>
	public class MatchInfo
	{
		public NetworkID networkId { get; private set; }
	}

	/// <summary>
	/// One match of a ListMatches answer.
	/// </summary>
	public class MatchInfoSnapshot
	{
	}

	/// <summary>
	/// The Unity Matchmaker service. It is not here: every request answers with no success.
	/// </summary>
	public class NetworkMatch : MonoBehaviour
	{
		public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

		/// <summary>
		/// Answers at once with success false and an empty list.
		/// </summary>
		public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
		{
			if (callback != null)
			{
				callback(false, "The matchmaker service is not available", new List<MatchInfoSnapshot>());
			}
			return null;
		}
	}
}

namespace UnityEngine.Networking
{
	/// <summary>
	/// Marks a field synchronised from the server to the clients; hook names the method called with the new value.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class SyncVarAttribute : System.Attribute
	{
		public string hook;
	}

	/// <summary>
	/// Marks a method a client calls to run on the server. In process it is a direct call.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class CommandAttribute : System.Attribute
	{
	}

	/// <summary>
	/// Writes the bytes of a network message (UNet's byte layout, little endian).
	/// </summary>
	public class NetworkWriter
	{
		private readonly List<byte> m_buffer = new List<byte>();

		public void Write(byte value)
		{
			m_buffer.Add(value);
		}

		public void Write(bool value)
		{
			m_buffer.Add((byte)(value ? 1 : 0));
		}

		public void Write(float value)
		{
			byte[] bytes = BitConverter.GetBytes(value);
			if (!BitConverter.IsLittleEndian)
			{
				Array.Reverse(bytes);
			}
			m_buffer.AddRange(bytes);
		}

		/// <summary>
		/// A ushort byte count, then the UTF-8 bytes; null is written as an empty string.
		/// </summary>
		public void Write(string value)
		{
			if (value == null)
			{
				m_buffer.Add(0);
				m_buffer.Add(0);
				return;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			if (bytes.Length >= 32768)
			{
				throw new IndexOutOfRangeException("Serialize(string) too long: " + value.Length);
			}
			m_buffer.Add((byte)(bytes.Length & 0xFF));
			m_buffer.Add((byte)((bytes.Length >> 8) & 0xFF));
			m_buffer.AddRange(bytes);
		}

		/// <summary>
		/// UNet's variable-length unsigned integer: 1 to 5 bytes.
		/// </summary>
		public void WritePackedUInt32(uint value)
		{
			if (value <= 240)
			{
				Write((byte)value);
				return;
			}
			if (value <= 2287)
			{
				Write((byte)((value - 240) / 256 + 241));
				Write((byte)((value - 240) % 256));
				return;
			}
			if (value <= 67823)
			{
				Write((byte)249);
				Write((byte)((value - 2288) / 256));
				Write((byte)((value - 2288) % 256));
				return;
			}
			if (value <= 16777215)
			{
				Write((byte)250);
				Write((byte)(value & 0xFF));
				Write((byte)((value >> 8) & 0xFF));
				Write((byte)((value >> 16) & 0xFF));
				return;
			}
			Write((byte)251);
			Write((byte)(value & 0xFF));
			Write((byte)((value >> 8) & 0xFF));
			Write((byte)((value >> 16) & 0xFF));
			Write((byte)((value >> 24) & 0xFF));
		}
	}

	/// <summary>
	/// Reads the bytes NetworkWriter wrote.
	/// </summary>
	public class NetworkReader
	{
		private readonly byte[] m_buffer;
		private int m_position;

		public byte ReadByte()
		{
			if (m_position >= m_buffer.Length)
			{
				throw new IndexOutOfRangeException("NetworkReader:ReadByte out of range:" + ToString());
			}
			return m_buffer[m_position++];
		}

		public bool ReadBoolean()
		{
			return ReadByte() == 1;
		}

		public float ReadSingle()
		{
			byte[] bytes = ReadBytes(4);
			if (!BitConverter.IsLittleEndian)
			{
				Array.Reverse(bytes);
			}
			return BitConverter.ToSingle(bytes, 0);
		}

		public string ReadString()
		{
			int count = ReadByte();
			count |= ReadByte() << 8;
			if (count == 0)
			{
				return "";
			}
			return Encoding.UTF8.GetString(ReadBytes(count));
		}

		public uint ReadPackedUInt32()
		{
			byte a0 = ReadByte();
			if (a0 < 241)
			{
				return a0;
			}
			byte a1 = ReadByte();
			if (a0 >= 241 && a0 <= 248)
			{
				return (uint)(240 + 256 * (a0 - 241) + a1);
			}
			byte a2 = ReadByte();
			if (a0 == 249)
			{
				return (uint)(2288 + 256 * a1 + a2);
			}
			byte a3 = ReadByte();
			if (a0 == 250)
			{
				return (uint)(a1 + (a2 << 8) + (a3 << 16));
			}
			byte a4 = ReadByte();
			if (a0 >= 251)
			{
				return (uint)(a1 + (a2 << 8) + (a3 << 16) + (a4 << 24));
			}
			throw new IndexOutOfRangeException("ReadPackedUInt32() failure: " + a0);
		}

		private byte[] ReadBytes(int count)
		{
			if (m_position + count > m_buffer.Length)
			{
				throw new IndexOutOfRangeException("NetworkReader:ReadBytes out of range: (" + count + ") " + ToString());
			}
			byte[] bytes = new byte[count];
			Array.Copy(m_buffer, m_position, bytes, 0, count);
			m_position += count;
			return bytes;
		}

		public override string ToString()
		{
			return "NetBuf sz:" + m_buffer.Length + " pos:" + m_position;
		}
	}

	/// <summary>
	/// A connection between the server and one client (in process: an id and its player objects).
	/// </summary>
	public class NetworkConnection
	{
		public int connectionId;
		public string address;
		public bool isReady;

		internal bool m_isLocal;
		internal NetworkClient m_client;
		internal readonly List<GameObject> m_players = new List<GameObject>();
	}

	/// <summary>
	/// A client. It reaches only a host started in this same program; with none it never connects.
	/// </summary>
	public class NetworkClient
	{
		internal bool m_connected;
		internal NetworkConnection m_connection;

		public bool isConnected
		{
			get { return m_connected; }
		}

		public NetworkConnection connection
		{
			get { return m_connection; }
		}
	}

	/// <summary>
	/// The server side: active while this program hosts.
	/// </summary>
	public static class NetworkServer
	{
		internal static bool s_active;
		internal static bool s_localClientActive;
		internal static int s_nextConnectionId;
		internal static readonly List<NetworkConnection> s_connections = new List<NetworkConnection>();

		public static bool active
		{
			get { return s_active; }
		}

		/// <summary>
		/// Spawns the object on the server and, on a host, on its own client: OnStartServer then OnStartClient on its NetworkBehaviours.
		/// </summary>
		public static void Spawn(GameObject obj)
		{
			if (!s_active)
			{
				Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server.");
				return;
			}
			if (obj == null)
			{
				Debug.LogError("SpawnObject object is null");
				return;
			}
			NetworkBehaviour[] behaviours = obj.GetComponents<NetworkBehaviour>();
			foreach (NetworkBehaviour nb in behaviours)
			{
				nb.Register(true, null, -1);
			}
			foreach (NetworkBehaviour nb in behaviours)
			{
				nb.InvokeStart(true);
			}
			if (s_localClientActive)
			{
				foreach (NetworkBehaviour nb in behaviours)
				{
					nb.netState.isClient = true;
					nb.InvokeStart(false);
				}
			}
		}

		/// <summary>
		/// Spawns the networked objects of the loaded scene that are not spawned yet (UNet spawns a scene's
		/// objects when the server starts and after each scene change).
		/// </summary>
		internal static void SpawnSceneObjects()
		{
			List<GameObject> objects = new List<GameObject>();
			foreach (NetworkBehaviour nb in Object.FindObjectsOfType<NetworkBehaviour>())
			{
				if (!nb.netState.isServer && !objects.Contains(nb.gameObject))
				{
					objects.Add(nb.gameObject);
				}
			}
			foreach (GameObject go in objects)
			{
				Spawn(go);
				foreach (NetworkBehaviour nb in go.GetComponents<NetworkBehaviour>())
				{
					nb.netState.sceneObject = true;
				}
			}
		}
	}

	/// <summary>
	/// Base of networked scripts. Its state (server, client, local player) is kept apart from the
	/// object's fields, so a clone made by Instantiate starts unspawned, as in Unity.
	/// </summary>
	public class NetworkBehaviour : MonoBehaviour
	{
		/// <summary>
		/// Network state of one spawned behaviour, and the [SyncVar] values last seen.
		/// </summary>
		internal sealed class NetState
		{
			public bool isServer;
			public bool isClient;
			public bool isLocalPlayer;
			public bool sceneObject;
			public short playerControllerId = -1;
			public NetworkConnection connection;
			public object[] lastValues;
		}

		/// <summary>
		/// A [SyncVar] field with a hook, and the hook method.
		/// </summary>
		private struct HookedField
		{
			public FieldInfo field;
			public MethodInfo hook;
		}

		private static readonly ConditionalWeakTable<NetworkBehaviour, NetState> s_states = new ConditionalWeakTable<NetworkBehaviour, NetState>();
		private static readonly List<NetworkBehaviour> s_spawned = new List<NetworkBehaviour>();
		private static readonly Dictionary<Type, HookedField[]> s_hookedFields = new Dictionary<Type, HookedField[]>();

		internal NetState netState
		{
			get { return s_states.GetValue(this, k => new NetState()); }
		}

		/// <summary>
		/// True while this program is the server: in process every object lives on the host, so the ones the
		/// game instantiates without NetworkServer.Spawn (balls, enemies, bullets) are the server's too.
		/// </summary>
		public bool isServer
		{
			get { return NetworkServer.active; }
		}

		public short playerControllerId
		{
			get { return netState.playerControllerId; }
		}

		public NetworkConnection connectionToClient
		{
			get { return netState.connection; }
		}

		public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
		{
			if (!initialState)
			{
				writer.WritePackedUInt32(0);
			}
			return false;
		}

		public virtual void OnDeserialize(NetworkReader reader, bool initialState)
		{
			if (!initialState)
			{
				reader.ReadPackedUInt32();
			}
		}

		public virtual void OnStartServer()
		{
		}

		public virtual void OnStartClient()
		{
		}

		public virtual void OnStartLocalPlayer()
		{
		}

		/// <summary>
		/// Runs OnStartServer or OnStartClient; as in UNet an exception is logged and the other behaviours still start.
		/// </summary>
		internal void InvokeStart(bool server)
		{
			try
			{
				if (server)
				{
					OnStartServer();
				}
				else
				{
					OnStartClient();
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Exception in " + (server ? "OnStartServer:" : "OnStartClient:") + e.Message + " " + e.StackTrace);
			}
		}

		/// <summary>
		/// Marks this behaviour spawned on the server and records its [SyncVar] values.
		/// </summary>
		internal void Register(bool server, NetworkConnection conn, short controllerId)
		{
			NetState state = netState;
			state.isServer = server;
			state.connection = conn;
			state.playerControllerId = controllerId;
			state.lastValues = ReadHookedValues();
			if (!s_spawned.Contains(this))
			{
				s_spawned.Add(this);
			}
		}

		/// <summary>
		/// Destroys every spawned object but the scene's own (the host's client objects when it stops) and forgets them.
		/// </summary>
		internal static void DestroyAllSpawned()
		{
			foreach (NetworkBehaviour nb in s_spawned.ToArray())
			{
				if (nb != null)
				{
					NetState state = nb.netState;
					state.isServer = false;
					state.isClient = false;
					state.isLocalPlayer = false;
					if (!state.sceneObject)
					{
						Destroy(nb.gameObject);
					}
				}
			}
			s_spawned.Clear();
		}

		/// <summary>
		/// Host hook: stands in for the setter UNet's weaver generates. For every spawned behaviour, each
		/// [SyncVar(hook = "...")] field whose value differs from the one last seen calls its hook with the
		/// new value (host = server and own client). The network manager runs it each frame (Update and
		/// LateUpdate) and after the callbacks it drives; a test may call it after a Cmd call.
		/// </summary>
		public static void CheckSyncVars()
		{
			foreach (NetworkBehaviour nb in s_spawned.ToArray())
			{
				if (nb == null)
				{
					s_spawned.Remove(nb);
					continue;
				}
				NetState state = nb.netState;
				HookedField[] fields = GetHookedFields(nb.GetType());
				if (state.lastValues == null || state.lastValues.Length != fields.Length)
				{
					state.lastValues = nb.ReadHookedValues();
					continue;
				}
				for (int i = 0; i < fields.Length; i++)
				{
					object value = fields[i].field.GetValue(nb);
					if (!Equals(value, state.lastValues[i]))
					{
						state.lastValues[i] = value;
						try
						{
							fields[i].hook.Invoke(nb, new object[] { value });
						}
						catch (TargetInvocationException e)
						{
							Debug.LogException(e.InnerException ?? e);
						}
						state.lastValues[i] = fields[i].field.GetValue(nb);
					}
				}
			}
		}

		private object[] ReadHookedValues()
		{
			HookedField[] fields = GetHookedFields(GetType());
			object[] values = new object[fields.Length];
			for (int i = 0; i < fields.Length; i++)
			{
				values[i] = fields[i].field.GetValue(this);
			}
			return values;
		}

		private static HookedField[] GetHookedFields(Type type)
		{
			HookedField[] result;
			if (s_hookedFields.TryGetValue(type, out result))
			{
				return result;
			}
			List<HookedField> list = new List<HookedField>();
			for (Type t = type; t != null && t != typeof(NetworkBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					SyncVarAttribute attr = fi.GetCustomAttribute<SyncVarAttribute>();
					if (attr == null || string.IsNullOrEmpty(attr.hook))
					{
						continue;
					}
					MethodInfo hook = FindHook(type, attr.hook, fi.FieldType);
					if (hook == null)
					{
						Debug.LogError("SyncVar hook " + attr.hook + " not found on " + type.Name);
						continue;
					}
					list.Add(new HookedField { field = fi, hook = hook });
				}
			}
			result = list.ToArray();
			s_hookedFields[type] = result;
			return result;
		}

		private static MethodInfo FindHook(Type type, string name, Type valueType)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					ParameterInfo[] ps = mi.GetParameters();
					if (mi.Name == name && ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(valueType))
					{
						return mi;
					}
				}
			}
			return null;
		}
	}

	/// <summary>
	/// The network manager: StartHost makes this program the server and its own client; StartClient
	/// reaches only a host started in this program. Callbacks run in UNet's order; the client's side of
	/// a connect runs on the next frame, as the local message queue does in UNet.
	/// </summary>
	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;

		public string networkAddress = "localhost";
		public bool dontDestroyOnLoad = true;
		public NetworkMatch matchMaker;
		public NetworkClient client;

		private readonly List<NetworkClient> m_pendingConnects = new List<NetworkClient>();
		private readonly List<NetworkClient> m_clients = new List<NetworkClient>();
		private static AsyncOperation s_loadingSceneAsync;
		private static string s_networkSceneName = "";

		private void Awake()
		{
			if (dontDestroyOnLoad)
			{
				if (singleton != null && singleton != this)
				{
					Destroy(gameObject);
					return;
				}
				DontDestroyOnLoad(gameObject);
			}
			singleton = this;
		}

		private void Update()
		{
			if (m_pendingConnects.Count > 0)
			{
				NetworkClient[] pending = m_pendingConnects.ToArray();
				m_pendingConnects.Clear();
				foreach (NetworkClient c in pending)
				{
					if (c.m_connected)
					{
						FinishConnect(c);
					}
				}
			}
			if (s_loadingSceneAsync != null && s_loadingSceneAsync.isDone)
			{
				s_loadingSceneAsync = null;
				FinishLoadScene();
			}
			NetworkBehaviour.CheckSyncVars();
		}

		private void LateUpdate()
		{
			NetworkBehaviour.CheckSyncVars();
		}

		public NetworkClient StartHost()
		{
			singleton = this;
			OnStartHost();
			if (StartServer())
			{
				NetworkClient localClient = ConnectLocalClient();
				OnServerConnect(localClient.connection);
				OnStartClient(localClient);
				NetworkBehaviour.CheckSyncVars();
				return localClient;
			}
			return null;
		}

		/// <summary>
		/// Connects to a host in this program (whatever networkAddress says); with none the client never connects.
		/// </summary>
		public NetworkClient StartClient()
		{
			singleton = this;
			NetworkClient c = new NetworkClient();
			client = c;
			m_clients.Add(c);
			if (NetworkServer.active)
			{
				NetworkConnection conn = new NetworkConnection();
				conn.connectionId = ++NetworkServer.s_nextConnectionId;
				conn.address = networkAddress;
				conn.m_client = c;
				c.m_connection = conn;
				c.m_connected = true;
				NetworkServer.s_connections.Add(conn);
				m_pendingConnects.Add(c);
			}
			OnStartClient(c);
			return c;
		}

		public void StopHost()
		{
			OnStopHost();
			StopServer();
			StopClient();
		}

		public void StopServer()
		{
			if (!NetworkServer.active)
			{
				return;
			}
			OnStopServer();
			NetworkServer.s_active = false;
			NetworkServer.s_connections.Clear();
			s_networkSceneName = "";
		}

		public void StopClient()
		{
			OnStopClient();
			if (client != null)
			{
				NetworkClient c = client;
				c.m_connected = false;
				m_clients.Remove(c);
				m_pendingConnects.Remove(c);
				NetworkConnection conn = c.m_connection;
				if (conn != null && conn.m_isLocal)
				{
					NetworkServer.s_localClientActive = false;
					NetworkServer.s_connections.Remove(conn);
					NetworkBehaviour.DestroyAllSpawned();
				}
				else if (conn != null && NetworkServer.active && NetworkServer.s_connections.Remove(conn))
				{
					OnServerDisconnect(conn);
				}
				client = m_clients.Count > 0 ? m_clients[m_clients.Count - 1] : null;
			}
		}

		public void StopMatchMaker()
		{
			if (matchMaker != null)
			{
				Destroy(matchMaker);
				matchMaker = null;
			}
		}

		/// <summary>
		/// Loads the scene on the server (and so on its own client); when it is loaded OnServerSceneChanged
		/// and OnClientSceneChanged follow.
		/// </summary>
		public virtual void ServerChangeScene(string newSceneName)
		{
			if (string.IsNullOrEmpty(newSceneName))
			{
				Debug.LogError("ServerChangeScene empty scene name");
				return;
			}
			foreach (NetworkConnection conn in NetworkServer.s_connections)
			{
				conn.isReady = false;
			}
			s_networkSceneName = newSceneName;
			s_loadingSceneAsync = SceneManager.LoadSceneAsync(newSceneName);
		}

		internal bool StartServer()
		{
			if (NetworkServer.active)
			{
				Debug.LogWarning("NetworkServer is already active");
				return false;
			}
			NetworkServer.s_active = true;
			NetworkServer.s_nextConnectionId = 0;
			s_networkSceneName = SceneManager.GetActiveScene().name;
			OnStartServer();
			NetworkServer.SpawnSceneObjects();
			return true;
		}

		private NetworkClient ConnectLocalClient()
		{
			NetworkClient c = new NetworkClient();
			NetworkConnection conn = new NetworkConnection();
			conn.connectionId = 0;
			conn.address = "localClient";
			conn.m_isLocal = true;
			conn.m_client = c;
			c.m_connection = conn;
			c.m_connected = true;
			NetworkServer.s_localClientActive = true;
			NetworkServer.s_connections.Add(conn);
			client = c;
			m_clients.Add(c);
			m_pendingConnects.Add(c);
			return c;
		}

		/// <summary>
		/// The client's side of a connect (a frame after the start), then the server's side of its first player.
		/// </summary>
		private void FinishConnect(NetworkClient c)
		{
			if (!c.m_connection.m_isLocal)
			{
				OnServerConnect(c.m_connection);
			}
			OnClientConnect(c.m_connection);
			NetworkBehaviour.CheckSyncVars();
		}

		private void FinishLoadScene()
		{
			if (NetworkServer.active)
			{
				NetworkServer.SpawnSceneObjects();
				OnServerSceneChanged(s_networkSceneName);
			}
			foreach (NetworkClient c in m_clients.ToArray())
			{
				if (c.isConnected)
				{
					OnClientSceneChanged(c.connection);
				}
			}
			NetworkBehaviour.CheckSyncVars();
		}

		/// <summary>
		/// Marks the connection ready; the server side follows at once (in process).
		/// </summary>
		internal void ClientReady(NetworkConnection conn)
		{
			if (conn.isReady)
			{
				return;
			}
			conn.isReady = true;
			if (NetworkServer.active)
			{
				OnServerReady(conn);
			}
		}

		/// <summary>
		/// Makes obj the connection's player: OnStartServer, then on its own client OnStartClient and OnStartLocalPlayer.
		/// </summary>
		internal void AddPlayerForConnection(NetworkConnection conn, GameObject obj, short playerControllerId)
		{
			conn.m_players.RemoveAll(p => p == null);
			conn.m_players.Add(obj);
			NetworkBehaviour[] behaviours = obj.GetComponents<NetworkBehaviour>();
			foreach (NetworkBehaviour nb in behaviours)
			{
				nb.Register(true, conn, playerControllerId);
			}
			foreach (NetworkBehaviour nb in behaviours)
			{
				nb.InvokeStart(true);
			}
			foreach (NetworkBehaviour nb in behaviours)
			{
				nb.netState.isClient = true;
				nb.InvokeStart(false);
			}
			foreach (NetworkBehaviour nb in behaviours)
			{
				nb.netState.isLocalPlayer = true;
				nb.OnStartLocalPlayer();
			}
		}

		/// <summary>
		/// Replaces the connection's player by obj (game player for lobby player); the old object stays.
		/// </summary>
		internal void ReplacePlayerForConnection(NetworkConnection conn, GameObject obj, short playerControllerId, GameObject old)
		{
			conn.m_players.Remove(old);
			foreach (NetworkBehaviour nb in old.GetComponents<NetworkBehaviour>())
			{
				nb.netState.isLocalPlayer = false;
			}
			AddPlayerForConnection(conn, obj, playerControllerId);
		}

		public virtual void OnStartHost()
		{
		}

		public virtual void OnStartServer()
		{
		}

		public virtual void OnStartClient(NetworkClient client)
		{
		}

		public virtual void OnStopHost()
		{
		}

		public virtual void OnStopServer()
		{
		}

		public virtual void OnStopClient()
		{
		}

		public virtual void OnServerConnect(NetworkConnection conn)
		{
		}

		public virtual void OnServerDisconnect(NetworkConnection conn)
		{
			foreach (GameObject p in conn.m_players)
			{
				if (p != null)
				{
					Destroy(p);
				}
			}
			conn.m_players.Clear();
		}

		public virtual void OnServerReady(NetworkConnection conn)
		{
		}

		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
		{
		}

		public virtual void OnServerSceneChanged(string sceneName)
		{
		}

		/// <summary>
		/// Marks the client ready and asks for its first player.
		/// </summary>
		public virtual void OnClientConnect(NetworkConnection conn)
		{
			ClientReady(conn);
			if (conn.m_players.Count == 0 && NetworkServer.active)
			{
				OnServerAddPlayer(conn, 0);
			}
		}

		public virtual void OnClientSceneChanged(NetworkConnection conn)
		{
			ClientReady(conn);
		}

		public virtual void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
		{
			if (success)
			{
				StartHost();
			}
		}

		public virtual void OnDestroyMatch(bool success, string extendedInfo)
		{
		}
	}

	/// <summary>
	/// UNet's lobby manager: one lobby player per connection in the lobby scene; when all are ready the
	/// play scene is loaded and each gets a game player.
	/// </summary>
	public class NetworkLobbyManager : NetworkManager
	{
		public NetworkLobbyPlayer lobbyPlayerPrefab;
		public GameObject gamePlayerPrefab;
		public int minPlayers = 0;
		public int maxPlayers = 4;

		[SerializeField]
		private string m_lobbyScene = "";
		[SerializeField]
		private string m_playScene = "";

		private NetworkLobbyPlayer[] m_lobbySlots = new NetworkLobbyPlayer[0];

		/// <summary>
		/// Scene of the lobby. Empty: any scene is the lobby (the stand-in does not check it).
		/// </summary>
		public string lobbyScene
		{
			get { return m_lobbyScene; }
			set { m_lobbyScene = value; }
		}

		public string playScene
		{
			get { return m_playScene; }
			set { m_playScene = value; }
		}

		private bool InLobbyScene
		{
			get { return string.IsNullOrEmpty(m_lobbyScene) || SceneManager.GetActiveScene().name == m_lobbyScene; }
		}

		public override void OnStartHost()
		{
			OnLobbyStartHost();
		}

		public override void OnStopHost()
		{
			OnLobbyStopHost();
		}

		public override void OnStartServer()
		{
			if (string.IsNullOrEmpty(m_playScene))
			{
				Debug.LogError("NetworkLobbyManager PlayScene is empty. Set the PlayScene in the inspector for the NetworkLobbyMangaer");
				return;
			}
			OnLobbyStartServer();
		}

		public override void OnStartClient(NetworkClient lobbyClient)
		{
			if (m_lobbySlots.Length == 0)
			{
				m_lobbySlots = new NetworkLobbyPlayer[maxPlayers];
			}
			if (lobbyPlayerPrefab == null)
			{
				Debug.LogError("NetworkLobbyManager no LobbyPlayer prefab is registered. Please add a LobbyPlayer prefab.");
			}
			OnLobbyStartClient(lobbyClient);
		}

		public override void OnStopClient()
		{
			OnLobbyStopClient();
			CallOnClientExitLobby();
		}

		public override void OnServerConnect(NetworkConnection conn)
		{
			if (NetworkServer.s_connections.Count > maxPlayers || !InLobbyScene)
			{
				NetworkServer.s_connections.Remove(conn);
				if (conn.m_client != null)
				{
					conn.m_client.m_connected = false;
				}
				return;
			}
			base.OnServerConnect(conn);
			OnLobbyServerConnect(conn);
		}

		public override void OnServerDisconnect(NetworkConnection conn)
		{
			base.OnServerDisconnect(conn);
			OnLobbyServerDisconnect(conn);
		}

		/// <summary>
		/// Creates the connection's lobby player: OnLobbyServerCreateLobbyPlayer, else an instance of lobbyPlayerPrefab.
		/// </summary>
		public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
		{
			if (!InLobbyScene)
			{
				return;
			}
			int slot = FindSlot();
			if (slot < 0)
			{
				Debug.LogWarning("NetworkLobbyManager no space for more players");
				return;
			}
			GameObject newLobbyGameObject = OnLobbyServerCreateLobbyPlayer(conn, playerControllerId);
			if (newLobbyGameObject == null)
			{
				newLobbyGameObject = Instantiate(lobbyPlayerPrefab.gameObject, Vector3.zero, Quaternion.identity);
			}
			NetworkLobbyPlayer newLobbyPlayer = newLobbyGameObject.GetComponent<NetworkLobbyPlayer>();
			newLobbyPlayer.slot = (byte)slot;
			m_lobbySlots[slot] = newLobbyPlayer;
			AddPlayerForConnection(conn, newLobbyGameObject, playerControllerId);
		}

		public override void OnServerReady(NetworkConnection conn)
		{
			if (!InLobbyScene)
			{
				foreach (GameObject p in conn.m_players.ToArray())
				{
					if (p != null && p.GetComponent<NetworkLobbyPlayer>() != null)
					{
						SceneLoadedForPlayer(conn, p);
					}
				}
			}
			base.OnServerReady(conn);
		}

		public override void OnServerSceneChanged(string sceneName)
		{
			OnLobbyServerSceneChanged(sceneName);
		}

		public override void OnClientConnect(NetworkConnection conn)
		{
			OnLobbyClientConnect(conn);
			CallOnClientEnterLobby();
			base.OnClientConnect(conn);
		}

		public override void OnClientSceneChanged(NetworkConnection conn)
		{
			if (InLobbyScene)
			{
				if (client != null && client.isConnected)
				{
					CallOnClientEnterLobby();
				}
			}
			else
			{
				CallOnClientExitLobby();
			}
			base.OnClientSceneChanged(conn);
			OnLobbyClientSceneChanged(conn);
		}

		/// <summary>
		/// A lobby player's ready state changed: the server records it and checks whether all are ready, then
		/// the client's OnClientReady runs.
		/// </summary>
		internal void ReadyToBegin(NetworkLobbyPlayer player, bool readyState)
		{
			if (player.connectionToClient == null)
			{
				return;
			}
			player.readyToBegin = readyState;
			CheckReadyToBegin();
			player.readyToBegin = readyState;
			player.OnClientReady(readyState);
			NetworkBehaviour.CheckSyncVars();
		}

		/// <summary>
		/// When every lobby player is ready (and at least minPlayers), OnLobbyServerPlayersReady.
		/// </summary>
		public void CheckReadyToBegin()
		{
			if (!InLobbyScene)
			{
				return;
			}
			int readyCount = 0;
			int playerCount = 0;
			foreach (NetworkConnection conn in NetworkServer.s_connections)
			{
				foreach (GameObject p in conn.m_players)
				{
					NetworkLobbyPlayer lobbyPlayer = p != null ? p.GetComponent<NetworkLobbyPlayer>() : null;
					if (lobbyPlayer != null)
					{
						playerCount++;
						if (lobbyPlayer.readyToBegin)
						{
							readyCount++;
						}
					}
				}
			}
			if (minPlayers > 0 && readyCount < minPlayers)
			{
				return;
			}
			if (readyCount < playerCount)
			{
				return;
			}
			foreach (NetworkLobbyPlayer p in m_lobbySlots)
			{
				if (p != null)
				{
					p.readyToBegin = false;
				}
			}
			OnLobbyServerPlayersReady();
		}

		private int FindSlot()
		{
			if (m_lobbySlots.Length == 0)
			{
				m_lobbySlots = new NetworkLobbyPlayer[maxPlayers];
			}
			for (int i = 0; i < m_lobbySlots.Length; i++)
			{
				if (m_lobbySlots[i] == null)
				{
					return i;
				}
			}
			return -1;
		}

		private void CallOnClientEnterLobby()
		{
			OnLobbyClientEnter();
			foreach (NetworkLobbyPlayer player in m_lobbySlots)
			{
				if (player != null)
				{
					player.readyToBegin = false;
					player.OnClientEnterLobby();
				}
			}
		}

		private void CallOnClientExitLobby()
		{
			OnLobbyClientExit();
			foreach (NetworkLobbyPlayer player in m_lobbySlots)
			{
				if (player != null)
				{
					player.OnClientExitLobby();
				}
			}
		}

		/// <summary>
		/// The play scene is loaded: the game player for this lobby player, then OnLobbyServerSceneLoadedForPlayer;
		/// if it answers true the game player becomes the connection's player.
		/// </summary>
		private void SceneLoadedForPlayer(NetworkConnection conn, GameObject lobbyPlayerGameObject)
		{
			NetworkLobbyPlayer lobbyPlayer = lobbyPlayerGameObject.GetComponent<NetworkLobbyPlayer>();
			short controllerId = lobbyPlayer.playerControllerId;
			GameObject gamePlayer = OnLobbyServerCreateGamePlayer(conn, controllerId);
			if (gamePlayer == null)
			{
				if (gamePlayerPrefab == null)
				{
					return;
				}
				gamePlayer = Instantiate(gamePlayerPrefab, Vector3.zero, Quaternion.identity);
			}
			if (!OnLobbyServerSceneLoadedForPlayer(lobbyPlayerGameObject, gamePlayer))
			{
				return;
			}
			ReplacePlayerForConnection(conn, gamePlayer, controllerId, lobbyPlayerGameObject);
		}

		public virtual void OnLobbyStartHost()
		{
		}

		public virtual void OnLobbyStopHost()
		{
		}

		public virtual void OnLobbyStartServer()
		{
		}

		public virtual void OnLobbyServerConnect(NetworkConnection conn)
		{
		}

		public virtual void OnLobbyServerDisconnect(NetworkConnection conn)
		{
		}

		public virtual void OnLobbyServerSceneChanged(string sceneName)
		{
		}

		public virtual GameObject OnLobbyServerCreateLobbyPlayer(NetworkConnection conn, short playerControllerId)
		{
			return null;
		}

		public virtual GameObject OnLobbyServerCreateGamePlayer(NetworkConnection conn, short playerControllerId)
		{
			return null;
		}

		public virtual void OnLobbyServerPlayerRemoved(NetworkConnection conn, short playerControllerId)
		{
		}

		public virtual bool OnLobbyServerSceneLoadedForPlayer(GameObject lobbyPlayer, GameObject gamePlayer)
		{
			return true;
		}

		/// <summary>
		/// All players are ready: loads the play scene.
		/// </summary>
		public virtual void OnLobbyServerPlayersReady()
		{
			ServerChangeScene(m_playScene);
		}

		public virtual void OnLobbyClientEnter()
		{
		}

		public virtual void OnLobbyClientExit()
		{
		}

		public virtual void OnLobbyClientConnect(NetworkConnection conn)
		{
		}

		public virtual void OnLobbyClientDisconnect(NetworkConnection conn)
		{
		}

		public virtual void OnLobbyStartClient(NetworkClient lobbyClient)
		{
		}

		public virtual void OnLobbyStopClient()
		{
		}

		public virtual void OnLobbyClientSceneChanged(NetworkConnection conn)
		{
		}

		public virtual void OnLobbyClientAddPlayerFailed()
		{
		}
	}

	/// <summary>
	/// A player's object in the lobby: its slot and ready state.
	/// </summary>
	public class NetworkLobbyPlayer : NetworkBehaviour
	{
		public byte slot { get; set; }
		public bool readyToBegin { get; set; }

		/// <summary>
		/// Kept across scene loads, as in UNet; as in Unity, only a root object can be kept (a row parented
		/// under a list is not).
		/// </summary>
		private void Start()
		{
			if (transform.parent == null)
			{
				DontDestroyOnLoad(gameObject);
			}
		}

		public override void OnStartClient()
		{
			readyToBegin = false;
			OnClientEnterLobby();
		}

		public virtual void OnClientEnterLobby()
		{
		}

		public virtual void OnClientExitLobby()
		{
		}

		public virtual void OnClientReady(bool readyState)
		{
		}

		public void SendReadyToBeginMessage()
		{
			NetworkLobbyManager lobby = NetworkManager.singleton as NetworkLobbyManager;
			if (lobby != null)
			{
				lobby.ReadyToBegin(this, true);
			}
		}

		public void SendNotReadyToBeginMessage()
		{
			NetworkLobbyManager lobby = NetworkManager.singleton as NetworkLobbyManager;
			if (lobby != null)
			{
				lobby.ReadyToBegin(this, false);
			}
		}
	}
}
