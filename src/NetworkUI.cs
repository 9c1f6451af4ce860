/*
 * Lobby menu: either button copies the typed address into the Unity transport and starts a client
 * or a host. It then destroys both buttons and the address field's grandparent object.
 */
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NetworkUI : MonoBehaviour {
  [SerializeField] Button clientButton;
  [SerializeField] Button hostButton;
  [SerializeField] TextMeshProUGUI addressInput;

  void Awake() {
    clientButton.onClick.AddListener(() => {
      // TextMeshPro input text carries zero-width spaces, so they are trimmed off the address
      // before it is used.
      NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.Address = addressInput.text.Trim('\u200B');
      NetworkManager.Singleton.StartClient();
      SelfDestruct();
    });
    hostButton.onClick.AddListener(() => {
      NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.Address = addressInput.text.Trim('\u200B');
      NetworkManager.Singleton.StartHost();
      SelfDestruct();
    });

  }

  private void SelfDestruct() {
    Destroy(clientButton.gameObject);
    Destroy(hostButton.gameObject);
    Destroy(addressInput.transform.parent.parent.gameObject);
  }
}
