// The example does the engine's part: it builds the scene as the editor holds it, plays the input lines of stdin
// (see README.md) and prints what the scene shows after each line.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public static class Example {
  public static void Main() {
    Load();
    for (string line; (line = Console.ReadLine()) != null && !Application.quitCalled;) {
      Play(line);
      Show();
    }
    if (Application.quitCalled) Console.WriteLine("Application.Quit: the game closes");
  }

  // Builds the scene, with fields as the inspector sets them, and runs its first frame.
  public static void Load() {
    Engine.roots.Clear();
    Application.quitCalled = false;
    Add<NetworkManager>(Obj("NetworkManager"), ("PlayerPrefab", Prefab("Player", Player))).gameObject.AddComponent<UnityTransport>();
    var ui = Obj("NetworkUI", Obj("MainCanvas"));
    Add<NetworkUI>(ui, ("hostButton", Obj("HostButton", ui).AddComponent<Button>()),
      ("clientButton", Obj("ClientButton", ui).AddComponent<Button>()), ("addressInput", TextBox("AddressInput", ui)));
    TextBox("NameInput", ui);
    Obj("PlayerSpawn", Obj("Scene2"));
    Entity(Obj("Nexus", null, 0, -20, typeof(NetworkObject), typeof(Collider)), "Nexus", 1000);
    Add<SpawnerScript>(Obj("Spawner", null, 20, -20, typeof(NetworkObject)), ("spawnObject", Prefab("Enemy", Enemy)));
    Obj("Box", null, 3, 3, typeof(NetworkObject), typeof(Collider), typeof(Rigidbody), typeof(PickUpBehaviour));
    var fireball = Obj("Fireball", null, -10, 0, typeof(NetworkObject), typeof(Collider), typeof(Rigidbody), typeof(FireballBehaviour));
    fireball.transform.position.y = 1;
    fireball.GetComponent<Rigidbody>().useGravity = false;
    Obj("Wall", null, -10, 8, typeof(Collider)).GetComponent<Collider>().radius = 1;
    Engine.Frame();
  }

  static GameObject Player() {
    var player = Obj("Player", null, 0, 0, typeof(NetworkObject), typeof(CharacterController), typeof(Renderer), typeof(Animator));
    player.tag = "Player";
    Add<PlayerMovement>(player, ("speed", 5f), ("jumpPower", 6f));
    var camera = Obj("Main Camera", player, 0, 0, typeof(Camera), typeof(AudioListener));
    Add<CameraBehavior>(camera, ("cameraSensitivity", 2f), ("playerBody", player.transform));
    Obj("Eye1", player);
    Obj("Eye2", player);
    Add<PlayerBehaviour>(player, ("bloodParticles", Obj("Blood", player).AddComponent<ParticleSystem>()), ("mainCamera", camera));
    Entity(player, "", 100);
    return player;
  }

  static GameObject Enemy() {
    var enemy = Obj("Enemy", null, 0, 0, typeof(NetworkObject), typeof(Collider), typeof(NavMeshAgent), typeof(EnemyAI));
    enemy.tag = "Enemy";
    Entity(enemy, "", 100);
    return enemy;
  }

  static void Entity(GameObject entity, string name, float maxHealth) {
    var canvas = Obj("Canvas", entity);
    Add<EntityUIBehaviour>(entity, ("canvas", canvas), ("healthBar", Obj("HealthBar", canvas, 0, 0, typeof(Slider))),
      ("nameDisplay", Obj("Name", canvas, 0, 0, typeof(TextMeshProUGUI))), ("initName", name), ("MAX_HEALTH", maxHealth));
  }

  // A TextMeshPro input's text ends in a zero-width space.
  static TextMeshProUGUI TextBox(string name, GameObject parent) {
    var text = Obj("Text", Obj("Text Area", Obj(name, parent))).AddComponent<TextMeshProUGUI>();
    text.text = "\u200B";
    return text;
  }

  // A prefab is no asset here: Instantiate runs the code that builds it, and the prefab stays out of the scene.
  static GameObject Prefab(string name, Func<GameObject> build) {
    var prefab = new GameObject(name);
    Engine.roots.Remove(prefab.transform);
    prefab.build = build;
    return prefab;
  }

  static GameObject Obj(string name, GameObject parent = null, float x = 0, float z = 0, params Type[] components) {
    var obj = new GameObject(name, parent?.transform);
    obj.transform.position = new(x, 0, z);
    foreach (var type in components) obj.AddComponent(type);
    return obj;
  }

  static T Add<T>(GameObject obj, params (string field, object value)[] fields) where T : Component {
    var c = obj.AddComponent<T>();
    foreach (var (field, value) in fields) typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(c, value);
    return c;
  }

  // "name TEXT", "address TEXT", "host", "client", or "N Axis=value... Key... MouseK": N frames of that input.
  public static void Play(string line) {
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) return;
    if (words[0] == "name" || words[0] == "address") {
      var box = GameObject.Find((words[0] == "name" ? "NameInput" : "AddressInput") + "/Text Area/Text");
      if (box != null) box.GetComponent<TextMeshProUGUI>().text = line.Substring(words[0].Length).Trim() + "\u200B";
    } else if (words[0] == "host" || words[0] == "client") {
      GameObject.Find(words[0] == "host" ? "HostButton" : "ClientButton")?.GetComponent<Button>().onClick.Invoke();
    } else if (int.TryParse(words[0], out int frames)) {
      Input.axes.Clear();
      Input.keys.Clear();
      foreach (var word in words.Skip(1)) {
        var pair = word.Split('=');
        if (pair.Length == 2) Input.axes[pair[0].Replace("Mouse", "Mouse ")] = float.Parse(pair[1], CultureInfo.InvariantCulture);
        else if (word.StartsWith("Mouse")) Input.buttonsDown.Add(word[5] - '0');
        else Input.keys.Add(Enum.Parse<KeyCode>(word));
      }
      for (; frames > 0; frames--) {
        Engine.Frame();
        Input.buttonsDown.Clear();
      }
    } else Console.WriteLine("unknown input: " + line);
  }

  static void Show() {
    foreach (var obj in Engine.Active(Engine.roots).Where(o => o.GetComponent<NetworkObject>()?.IsSpawned == true)) {
      string line = obj.name + " " + obj.transform.position;
      if (obj.GetComponent<EntityUIBehaviour>() is EntityUIBehaviour entity)
        line += FormattableString.Invariant($" \"{obj.transform.Find("Canvas/Name").GetComponent<TextMeshProUGUI>().text}\" health {entity.getHealth()} bar {obj.transform.Find("Canvas/HealthBar").GetComponent<Slider>().value:F2}");
      if (obj.tag == "Player") line += " looking " + obj.transform.Find("Main Camera").forward;
      Console.WriteLine(line);
    }
    Console.WriteLine("lobby: " + string.Join(", ", Engine.Active(new[] { GameObject.Find("MainCanvas").transform }).Select(o => o.name)));
    Console.WriteLine("address: " + NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.Address);
  }
}
