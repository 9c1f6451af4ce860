/*
 * Moves a fireball forward each physics step. When it hits anything other than a player or enemy,
 * it bounces off and speeds up. It despawns when its 10-second life runs out, or when, on the
 * server, it hits a player or enemy, which then takes 10 to 19 damage.
 */
using Unity.Netcode;
using UnityEngine;

public class FireballBehaviour : NetworkBehaviour {
  float life = 10f;
  float speed = 6f;
  Rigidbody rb;
  void Start() {
    rb = GetComponent<Rigidbody>();
  }

  void FixedUpdate() {
    rb.MovePosition(transform.position + transform.forward * Time.deltaTime * speed);
    life -= Time.deltaTime;
    if (life <= 0)
      SelfDestructServerRpc();
  }

  void OnCollisionEnter(Collision col) {
    if (!IsSpawned) return;
    if (col.gameObject.tag == "Player" || col.gameObject.tag == "Enemy") {
      if (!IsServer) return;
      col.gameObject.GetComponent<EntityUIBehaviour>().DamageEntityServerRpc(col.gameObject, UnityEngine.Random.Range(10, 20));
      SelfDestructServerRpc();
    } else {
      // Reverses direction with a random tilt of up to one unit on each axis. The vector is
      // assigned without normalizing it.
      transform.forward = -transform.forward + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
      speed += 2f;
    }
  }

  [ServerRpc(RequireOwnership = false)]
  void SelfDestructServerRpc() {
    gameObject.GetComponent<NetworkObject>().Despawn();
  }
}
