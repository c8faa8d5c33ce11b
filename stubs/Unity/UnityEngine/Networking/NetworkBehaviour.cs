// Stand-in for UNet's NetworkBehaviour and its attributes (Command, ClientRpc, SyncVar), in host mode: this program
// is the server and its own client, so isServer is true, and isLocalPlayer is what the host set on the
// object's NetworkIdentity. The members that Unity's weaver generates (CallCmdX, CallRpcX, NetworkX) are written in the
// classes that declare the commands, RPCs and sync vars. A message sent with SendCommandInternal or SendRPCInternal
// is read back at once and handed to the delegate registered for its hash, on this same object.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class CommandAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ClientRpcAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SyncVarAttribute : Attribute
	{
		public string hook;
	}

	public class NetworkBehaviour : MonoBehaviour
	{
		public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

		private static readonly Dictionary<int, CmdDelegate> s_commands = new Dictionary<int, CmdDelegate>();
		private static readonly Dictionary<int, CmdDelegate> s_rpcs = new Dictionary<int, CmdDelegate>();

		public bool isServer
		{
			get { return NetworkServer.active; }
		}

		public bool isLocalPlayer
		{
			get
			{
				NetworkIdentity identity = GetComponent<NetworkIdentity>();
				return identity != null && identity.isLocalPlayer;
			}
		}

		protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
		{
			lock (s_commands)
				s_commands[cmdHash] = func;
		}

		protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
		{
			lock (s_rpcs)
				s_rpcs[cmdHash] = func;
		}

		protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
		{
			Deliver(s_commands, writer, cmdName);
		}

		protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
		{
			Deliver(s_rpcs, writer, rpcName);
		}

		public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
		{
			return false;
		}

		public virtual void OnDeserialize(NetworkReader reader, bool initialState)
		{
		}

		// message: length, message type, hash, netId, then the arguments
		private void Deliver(Dictionary<int, CmdDelegate> table, NetworkWriter writer, string name)
		{
			NetworkReader reader = new NetworkReader(writer);
			reader.ReadInt16();
			reader.ReadInt16();
			int hash = (int)reader.ReadPackedUInt32();
			reader.ReadNetworkId();
			CmdDelegate func;
			lock (table)
				table.TryGetValue(hash, out func);
			if (func == null)
			{
				Debug.LogError("Found no receiver for incoming " + name + " on " + gameObject);
				return;
			}
			func(this, reader);
		}
	}
}
