// Stand-in for Unity's AI navigation, UI, TextMeshPro, Collections and Netcode's transport: members src/ calls.
using System;
using UnityEngine;

namespace UnityEngine.AI {
  public struct NavMeshHit { public Vector3 position; }

  // The whole floor is walkable.
  public static class NavMesh {
    public const int AllAreas = -1;
    /// <summary>
    /// Ignores maxDistance and areaMask and always succeeds, unlike Unity, which returns false when
    /// no NavMesh lies within maxDistance.
    /// </summary>
    public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask) {
      hit = new() { position = new(sourcePosition.x, 0, sourcePosition.z) };
      return true;
    }
  }

  public class NavMeshAgent : Component {
    public Vector3 destination;
    public int areaMask = NavMesh.AllAreas;
    public void Warp(Vector3 newPosition) => transform.position = destination = newPosition;
    internal override void Step() {
      var way = destination - transform.position;
      transform.position += way * Mathf.Clamp01(3.5f * Time.deltaTime / way.magnitude);
    }
  }
}

namespace UnityEngine.UI {
  public class Button : Component { public ButtonClickedEvent onClick = new(); }
  public class ButtonClickedEvent {
    Action calls;
    public void AddListener(Action call) => calls += call;
    public void Invoke() => calls?.Invoke();
  }
  public class Slider : Component { public float value; }
}

namespace TMPro {
  public class TextMeshProUGUI : Component { public string text = ""; }
}

namespace Unity.Collections {
  public struct FixedString32Bytes {
    string text;
    public static implicit operator FixedString32Bytes(string value) => new() { text = value };
    public override string ToString() => text ?? "";
  }
}

namespace Unity.Netcode.Transports.UTP {
  public struct ConnectionAddressData { public string Address; }
  public class UnityTransport : Component { public ConnectionAddressData ConnectionData; }
}
