// Stand-in for Netcode for GameObjects: only the members that src/ calls. An RPC is a plain call.
using System;
using System.Linq;
using UnityEngine;

namespace Unity.Netcode;

public enum NetworkVariableReadPermission { Everyone, Owner }
public enum NetworkVariableWritePermission { Server, Owner }

public class NetworkVariable<T> {
  T current;
  public Action<T, T> OnValueChanged;
  /// <summary>
  /// Read and write permissions are ignored here, unlike Netcode for GameObjects, which checks who
  /// may write.
  /// </summary>
  public NetworkVariable(T value, NetworkVariableReadPermission readPerm, NetworkVariableWritePermission writePerm) => current = value;
  public T Value {
    get => current;
    set {
      T previous = current;
      current = value;
      // The callback fires even when the new value equals the old one, whereas Netcode for
      // GameObjects skips unchanged values.
      OnValueChanged?.Invoke(previous, value);
    }
  }
}

public class ServerRpcAttribute : Attribute { public bool RequireOwnership = true; }
public class ClientRpcAttribute : Attribute { }
public struct ServerRpcParams { }
public struct ClientRpcParams { }

public struct NetworkObjectReference {
  GameObject gameObject;
  public static implicit operator NetworkObjectReference(GameObject value) => new() { gameObject = value };
  public static implicit operator GameObject(NetworkObjectReference value) => value.gameObject;
}

public class NetworkObject : MonoBehaviour {
  public bool IsSpawned;
  public ulong OwnerClientId;
  public void Spawn(bool destroyWithScene = false) {
    IsSpawned = true;
    foreach (var b in Engine.Active(new[] { transform }).SelectMany(o => o.components).OfType<NetworkBehaviour>().ToList()) b.OnNetworkSpawn();
  }
  public void Despawn() {
    IsSpawned = false;
    Destroy(gameObject);
  }
}

public class NetworkBehaviour : MonoBehaviour {
  public NetworkManager NetworkManager => NetworkManager.Singleton;
  public NetworkObject NetworkObject => GetComponent<NetworkObject>() ?? transform.parent?.GetComponent<NetworkObject>();
  public bool IsSpawned => NetworkObject?.IsSpawned == true;
  public ulong OwnerClientId => NetworkObject.OwnerClientId;
  public bool IsOwner => IsSpawned && OwnerClientId == NetworkManager.LocalClientId;
  public bool IsServer => NetworkManager.IsServer;
  public bool IsClient => NetworkManager.IsClient;
  public bool IsHost => NetworkManager.IsHost;
  public virtual void OnNetworkSpawn() { }
}

public class NetworkClient { public NetworkObject PlayerObject; }

public class NetworkManager : MonoBehaviour {
  public static NetworkManager Singleton;
  public GameObject PlayerPrefab;
  public bool IsServer, IsClient, IsHost, IsListening;
  public ulong LocalClientId;
  public NetworkClient LocalClient = new();

  public NetworkManager() => Singleton = this;

  public bool StartHost() {
    IsServer = IsHost = true;
    return Connect(0);
  }

  // No server here: the client is answered as one would, with the scene's objects owned by the server.
  public bool StartClient() => Connect(1);

  bool Connect(ulong clientId) {
    IsClient = IsListening = true;
    LocalClientId = clientId;
    foreach (var n in Engine.Components().OfType<NetworkObject>().Where(n => !n.IsSpawned)) n.Spawn();
    var player = Instantiate(PlayerPrefab).GetComponent<NetworkObject>();
    player.OwnerClientId = clientId;
    player.Spawn();
    LocalClient.PlayerObject = player;
    return true;
  }
}
