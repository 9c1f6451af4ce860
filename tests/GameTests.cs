using System.Linq;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads the example's scene and plays input lines into it as the example does.
public class GameTests {
  static GameObject Start(params string[] lines) {
    Example.Load();
    foreach (var line in lines) Example.Play(line);
    return NetworkManager.Singleton.LocalClient.PlayerObject?.gameObject;
  }

  static string Plate(GameObject o) => o.transform.Find("Canvas/Name").GetComponent<TextMeshProUGUI>().text;

  [Fact]
  public void HostFromLobby() {
    var player = Start("name Alice", "address 127.0.0.1", "host", "1");
    Assert.Equal("127.0.0.1", NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.Address);
    Assert.All(new[] { "HostButton", "ClientButton", "AddressInput", "NameInput" }, name => Assert.Null(GameObject.Find(name)));
    Assert.Equal("Alice", Plate(player));
    Assert.Equal("Bob", Plate(Start("host", "1")));
  }
}
