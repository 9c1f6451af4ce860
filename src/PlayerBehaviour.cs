/*
 * Handles input for the owning player. A left click plays the sword animation and damages each
 * other player or enemy collider within a 1.5-unit sphere two units in front of the camera, with a
 * one-second cooldown. A right click asks the first pickup found in that same sphere to toggle its
 * holder to this client.
 */
using Unity.Netcode;
using UnityEngine;

public class PlayerBehaviour : NetworkBehaviour {
  [SerializeField] ParticleSystem bloodParticles;
  [SerializeField] GameObject mainCamera;
  float attackCooldown = 0;

  void Update() {
    if (!IsOwner) return;
    if (Input.GetMouseButtonDown(0) && attackCooldown <= 0) {
      attackCooldown = 1f;
      GetComponent<Animator>().Play("swordSlash");
      AttackHit();
    }
    if (Input.GetMouseButtonDown(1)) {
      foreach (Collider other in Physics.OverlapSphere(transform.position + 2f * mainCamera.transform.forward, 1.5f)) {
        PickUpBehaviour pickUp = other.GetComponent<PickUpBehaviour>();
        if (pickUp != null) {
          pickUp.updateHolderServerRpc(OwnerClientId);
          break;
        }
      }
    }
    if (attackCooldown > 0) attackCooldown -= Time.deltaTime;
  }

  public void emitBloodParticles() {
    bloodParticles.Play();
  }

  public void AttackHit() {
    Collider[] others = Physics.OverlapSphere(transform.position + 2f * mainCamera.transform.forward, 1.5f);
    foreach (Collider other in others) {
      // The sphere can include the player's own collider, so it is skipped to prevent self-damage.
      if (other.gameObject == gameObject) continue;
      if (other.tag == "Enemy" || other.tag == "Player") {
        other.GetComponent<EntityUIBehaviour>().DamageEntityServerRpc(other.gameObject, 25);
      }
    }
  }
}
