/*
 * Lets one player at a time hold an object. holderId stores the holder's client id, or -1 when the
 * object is free, and is toggled through a server RPC. Every peer turns off gravity and adds drag
 * while the object is held. The holder's client pulls the object toward a point two units ahead of
 * its camera by sending a force that every client applies.
 */
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

public class PickUpBehaviour : NetworkBehaviour {
  NetworkVariable<long> holderId = new NetworkVariable<long>(-1, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);

  public override void OnNetworkSpawn() {
    holderId.OnValueChanged += (long prevVal, long newVal) => {
      Rigidbody rb = GetComponent<Rigidbody>();
      if (newVal == -1) {
        rb.useGravity = true;
        rb.drag = 0f;
      } else {
        rb.useGravity = false;
        rb.drag = 10f;
      }
    };
  }

  void Update() {
    if (holderId.Value == -1) return;
    if (NetworkManager.Singleton.LocalClientId != (ulong)holderId.Value) return;
    GameObject obj = NetworkManager.Singleton.LocalClient.PlayerObject.gameObject;
    GameObject cam = obj.transform.Find("Main Camera").gameObject;
    Vector3 position = obj.transform.position + cam.transform.forward * 2f + new Vector3(0f, 0.5f, 0f);
    // The force grows with the gap: an offset of 0.4 units sends a force of 20 along it, and a gap
    // under 0.1 sends nothing.
    if (Vector3.Distance(position, transform.position) > 0.1f) {
      Vector3 force = (position - transform.position) * 50f;
      moveServerRpc(force);
    }
  }

  [ServerRpc(RequireOwnership = false)]
  public void updateHolderServerRpc(ulong playerId) {
    if (!NetworkManager.IsListening) return;
    // When the holder asks again, the object is released; an object already held by another player
    // cannot be taken.
    if (holderId.Value == (long)playerId)
      holderId.Value = -1;
    else if (holderId.Value == -1)
      holderId.Value = (long)playerId;
  }

  [ServerRpc(RequireOwnership = false)]
  public void moveServerRpc(Vector3 force) {
    if (!NetworkManager.IsListening) return;
    moveClientRpc(force);
  }

  [ClientRpc]
  public void moveClientRpc(Vector3 force) {
    if (!NetworkManager.IsListening) return;
    gameObject.GetComponent<Rigidbody>().AddForce(force);
  }

}
