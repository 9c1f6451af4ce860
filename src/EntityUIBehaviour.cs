/*
 * Keeps a networked name and health for a player or enemy and shows them on a canvas that each
 * client turns toward its own player. Only the owner writes the two values, and change callbacks
 * on every peer refresh the label and health slider. Damage from any peer goes through a server
 * RPC and then a client RPC, so every peer calls damageHealth, but only the owner applies it. At
 * zero health a non-host player's application quits and a non-player object is despawned.
 */
using System;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EntityUIBehaviour : NetworkBehaviour {
	[SerializeField] GameObject canvas, healthBar, nameDisplay;
	[SerializeField] string initName;
	bool IsPlayer;
	[SerializeField] float MAX_HEALTH;
	/// <summary>
	/// Both variables can only be written by the owner, which is why damage and naming are applied
	/// on the owner's copy.
	/// </summary>
	NetworkVariable<FixedString32Bytes> displayName = new NetworkVariable<FixedString32Bytes>("", NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);
	NetworkVariable<int> health = new NetworkVariable<int>(1, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);
	string[] NAMES = { "Bob", "Nick", "George", "Menios", "Dionysus", "Chris", "Lemon", "Billy" };


	public override void OnNetworkSpawn() {
		displayName.OnValueChanged += (FixedString32Bytes prevVal, FixedString32Bytes newVal) => {
			nameDisplay.GetComponent<TextMeshProUGUI>().text = displayName.Value.ToString();
		};

		health.OnValueChanged += (int prevVal, int newVal) => {
			// With 50 health and a MAX_HEALTH of 100, the slider is set to 0.5. Dividing by the
			// float maximum avoids integer truncation.
			healthBar.GetComponent<Slider>().value = health.Value / MAX_HEALTH;
		};
		if (IsOwner) health.Value = (int)MAX_HEALTH;
	}

	void Start() {
		IsPlayer = transform.tag == "Player";
		if (initName == "") initName = NAMES[UnityEngine.Random.Range(0, NAMES.Length)];

		if (IsOwner) {
			if (IsPlayer) {
				// A player's name comes from the lobby input field, with zero-width spaces
				// stripped. A blank entry becomes Bob, and the field is destroyed afterwards.
				string input = GameObject.Find("/MainCanvas/NetworkUI/NameInput/Text Area/Text").GetComponent<TextMeshProUGUI>().text.Trim('\u200B');
				if (input.Trim() == "") input = "Bob";
				displayName.Value = input;
				Destroy(GameObject.Find("/MainCanvas/NetworkUI/NameInput"));
			} else {
				displayName.Value = initName;
				nameDisplay.GetComponent<TextMeshProUGUI>().text = displayName.Value.ToString();
			}
		} else {
			// A non-owner may start before the synced name arrives, so it shows initName until
			// OnValueChanged delivers the real name.
			string name = displayName.Value.ToString() == "" ? initName : displayName.Value.ToString();
			nameDisplay.GetComponent<TextMeshProUGUI>().text = name;
		}
	}

	void Update() {
		//SETS ROTATION
		if (IsClient)
			canvas.transform.LookAt(NetworkManager.LocalClient.PlayerObject.transform);
	}

	public string getName() {
		return displayName.Value.ToString();
	}

	public int getHealth() {
		return health.Value;
	}

	public void setHealth(int newHealth) {
		print(5);
		health.Value = newHealth;
	}

	public void addHealth(int healthUp) {
		int newHealth = healthUp + health.Value;
		// The result is capped at MAX_HEALTH: 90 plus 25 with a maximum of 100 stores 100.
		health.Value = newHealth > MAX_HEALTH ? (int)MAX_HEALTH : newHealth;
	}
	public void damageHealth(int damage) {
		if (IsOwner) {
			int newHealth = health.Value - damage;
			health.Value = newHealth < 0 ? 0 : newHealth;
			if (health.Value == 0) {
				if (IsPlayer) {
					if (!IsHost)
						Application.Quit();
				}
				else DestroyObjectServerRpc();
			}
		}

	}

	[ServerRpc(RequireOwnership = false)]
	public void DamageEntityServerRpc(NetworkObjectReference entityRef, int damage, ServerRpcParams serverRpcParams = default) {
		if (!NetworkManager.IsListening) return;
		DamageEntityClientRpc(entityRef, damage);
	}

	[ClientRpc]
	void DamageEntityClientRpc(NetworkObjectReference entityRef, int damage, ClientRpcParams clientRpcParams = default) {
		if (!NetworkManager.IsListening) return;
		GameObject entity = (GameObject)entityRef;
		if (entity.tag == "Player") entity.GetComponent<PlayerBehaviour>().emitBloodParticles();
		entity.GetComponent<EntityUIBehaviour>().damageHealth(damage);
	}

	[ServerRpc]
	void DestroyObjectServerRpc() {
		GetComponent<NetworkObject>().Despawn();
	}

}
