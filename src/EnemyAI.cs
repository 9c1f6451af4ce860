/*
 * Runs on the server only. Each enemy walks toward the Nexus and hits it when within range, and
 * every half second it scans a 10-unit sphere for a player to chase. A chased player is dropped,
 * and the Nexus becomes the target again, once that player is 15 or more units away or gone.
 * One-second attack and half-second detect timers count down by frame time.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;


public class EnemyAI : NetworkBehaviour {
	NavMeshAgent agent;
	GameObject nexus;
	GameObject target;
	float attackCooldown = 0f;
	float detectCooldown = 0f;

	void Start() {
		agent = GetComponent<NavMeshAgent>();
		nexus = GameObject.Find("Nexus");
		target = nexus;
	}

	void Update() {

		if (!IsServer) return;

		if (target == nexus) {
			if (attackCooldown <= 0f && Vector3.Distance(transform.position, nexus.transform.position) < 3f) {
				nexus.GetComponent<EntityUIBehaviour>().damageHealth(10);
				attackCooldown = 1f;
			}

			if (detectCooldown <= 0f) {
				detectCooldown = 0.5f;
				//AOE detect for players
				Collider[] others = Physics.OverlapSphere(transform.position, 10f);
				foreach (Collider other in others)
					if (other.tag == "Player") {
						target = other.gameObject;
						break;
					}
			}
			else detectCooldown -= Time.deltaTime;
		} else {
			// A destroyed target compares equal to null in Unity, so the enemy falls back to the
			// Nexus and skips steering for this frame.
			if (target == null) {
				target = nexus;
				return;
			}

			float distance = Vector3.Distance(transform.position, target.transform.position);

			if (distance >= 15f)
				target = nexus;

			else if (distance < 2f && attackCooldown <= 0f) {
				target.GetComponent<EntityUIBehaviour>().DamageEntityServerRpc(target, 20);
				attackCooldown = 1f;
			}
		}

		agent.destination = target.transform.position;
		if (attackCooldown > 0f) attackCooldown -= Time.deltaTime;
	}
}
