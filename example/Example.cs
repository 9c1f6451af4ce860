// The engine's part: builds the scene, plays the input lines of stdin (README.md) and prints the scene after each.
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
    // The for-loop's iterator calls Show after every input line, including blank ones that Play
    // ignores, and the loop stops at end of input or as soon as Application.Quit has been called.
    for (string line; !Application.quitCalled && (line = Console.ReadLine()) != null; Show()) Play(line);
    if (Application.quitCalled) Console.WriteLine("Application.Quit");
  }

  // Builds the scene as the inspector sets it and runs its first frame.
  public static void Load() {
    // Load starts over from nothing: the static root list and the quit flag are reset, so Load can
    // be called repeatedly, as the tests do.
    Engine.roots.Clear();
    Application.quitCalled = false;
    // The transport sits on the NetworkManager object because Show reads the typed address back
    // from it; the player prefab is built by Player on each Instantiate.
    Add<NetworkManager>(Obj("NetworkManager", null, 0, 0, 0, typeof(UnityTransport)), ("PlayerPrefab", Prefab("Player", Player)));
    var ui = Obj("NetworkUI", Obj("MainCanvas"));
    // Add sets each named field by reflection, so private serialized fields can be filled too.
    Add<NetworkUI>(ui, ("hostButton", Obj("HostButton", ui).AddComponent<Button>()),
      ("clientButton", Obj("ClientButton", ui).AddComponent<Button>()), ("addressInput", TextBox("AddressInput", ui)));
    // The name box gets no component hookup here; Play finds it by its path "NameInput/Text
    // Area/Text".
    TextBox("NameInput", ui);
    Obj("PlayerSpawn", Obj("Scene2"));
    Entity(Obj("Nexus", null, 0, 0, -20, typeof(NetworkObject), typeof(Collider)), "Nexus", 1000);
    Add<SpawnerScript>(Obj("Spawner", null, 20, 0, -20, typeof(NetworkObject)), ("spawnObject", Prefab("Enemy", Enemy)));
    Obj("Box", null, 3, 0, 3, typeof(NetworkObject), typeof(Collider), typeof(Rigidbody), typeof(PickUpBehaviour));
    Obj("Fireball", null, -10, 1, 0, typeof(NetworkObject), typeof(Collider), typeof(Rigidbody), typeof(FireballBehaviour))
      .GetComponent<Rigidbody>().useGravity = false;
    // The wall has a collider but no NetworkObject, so it never spawns and Show never prints it.
    Obj("Wall", null, -10, 1, 8, typeof(Collider)).GetComponent<Collider>().radius = 1;
    // This first frame runs Awake and Start on every component built above.
    Engine.Frame();
  }

  static GameObject Player() {
    var player = Obj("Player", null, 0, 0, 0, typeof(NetworkObject), typeof(CharacterController), typeof(Renderer), typeof(Animator));
    player.tag = "Player";
    Add<PlayerMovement>(player, ("speed", 5f), ("jumpPower", 6f));
    var camera = Obj("Main Camera", player, 0, 0, 0, typeof(Camera), typeof(AudioListener));
    Add<CameraBehavior>(camera, ("cameraSensitivity", 2f), ("playerBody", player.transform));
    Obj("Eye1", player);
    Obj("Eye2", player);
    Add<PlayerBehaviour>(player, ("bloodParticles", Obj("Blood", player).AddComponent<ParticleSystem>()), ("mainCamera", camera));
    // The player's plate starts with an empty name and health 100.
    return Entity(player, "", 100);
  }

  static GameObject Enemy() {
    var enemy = Obj("Enemy", null, 0, 0, 0, typeof(NetworkObject), typeof(Collider), typeof(NavMeshAgent), typeof(EnemyAI));
    enemy.tag = "Enemy";
    return Entity(enemy, "", 100);
  }

  /// <summary>
  /// Show and the tests look up the plate's parts by the paths "Canvas/Name" and
  /// "Canvas/HealthBar", so those names must stay.
  /// </summary>
  static GameObject Entity(GameObject entity, string name, float maxHealth) {
    var canvas = Obj("Canvas", entity);
    Add<EntityUIBehaviour>(entity, ("canvas", canvas), ("healthBar", Obj("HealthBar", canvas, 0, 0, 0, typeof(Slider))),
      ("nameDisplay", Obj("Name", canvas, 0, 0, 0, typeof(TextMeshProUGUI))), ("initName", name), ("MAX_HEALTH", maxHealth));
    return entity;
  }

  static TextMeshProUGUI TextBox(string name, GameObject parent) {
    // The box is a three-level hierarchy name/Text Area/Text, which is the path Play searches for.
    var text = Obj("Text", Obj("Text Area", Obj(name, parent))).AddComponent<TextMeshProUGUI>();
    // A fresh box holds only a zero-width space, the same character Play appends after typed text.
    text.text = "\u200B";
    return text;
  }

  // A prefab stays out of the scene; Instantiate runs the code that builds it.
  static GameObject Prefab(string name, Func<GameObject> build) {
    var prefab = new GameObject(name);
    // The constructor registers every new object as a root; removing it hides the prefab from
    // Active, Find and Frame.
    Engine.roots.Remove(prefab.transform);
    prefab.build = build;
    return prefab;
  }

  static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0, params Type[] components) {
    var obj = new GameObject(name, parent?.transform);
    obj.transform.position = new(x, y, z);
    foreach (var type in components) obj.AddComponent(type);
    return obj;
  }

  static void Add<T>(GameObject obj, params (string field, object value)[] fields) where T : Component {
    var c = obj.AddComponent<T>();
    // A name that T does not declare makes GetField return null, and SetValue then throws.
    foreach (var (field, value) in fields) typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(c, value);
  }

  // "name TEXT", "address TEXT", "host", "client", or "N Axis=value... Key... MouseK": N frames of that input.
  public static void Play(string line) {
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) return;
    if (words[0] == "name" || words[0] == "address") {
      // Find only searches active objects, so once the lobby is hidden the box is null and the
      // text is dropped.
      var box = GameObject.Find((words[0] == "name" ? "Name" : "Address") + "Input/Text Area/Text");
      // Everything after the keyword is kept, trimmed: "name  Alice Smith" stores "Alice Smith"
      // plus the zero-width space.
      if (box != null) box.GetComponent<TextMeshProUGUI>().text = line.Substring(line.IndexOf(words[0]) + words[0].Length).Trim() + "\u200B";
    } else if (words[0] == "host" || words[0] == "client") {
      // A hidden button is not found, and the ?. turns the click into nothing.
      GameObject.Find(words[0] == "host" ? "HostButton" : "ClientButton")?.GetComponent<Button>().onClick.Invoke();
    } else if (int.TryParse(words[0], out int frames)) {
      // Axes and keys are replaced by each frames line, so held input lasts until the next such
      // line.
      Input.axes.Clear();
      Input.keys.Clear();
      foreach (var word in words.Skip(1)) {
        var pair = word.Split('=');
        // "MouseX=10" sets the axis "Mouse X" to 10; parsing ignores the machine's culture.
        if (pair.Length == 2) Input.axes[pair[0].Replace("Mouse", "Mouse ")] = float.Parse(pair[1], CultureInfo.InvariantCulture);
        else if (word.StartsWith("Mouse")) Input.buttonsDown.Add(word[5] - '0');
        else Input.keys.Add(Enum.Parse<KeyCode>(word));
      }
      // Mouse buttons are cleared after the first frame, so a click counts in one frame only; a
      // count of zero or less runs no frame.
      for (; frames > 0; frames--, Input.buttonsDown.Clear()) Engine.Frame();
    }
  }

  static void Show() {
    // Only spawned network objects are printed, in tree order; entities add their plate text,
    // health and bar value, and players add their camera's direction.
    foreach (var obj in Engine.Active(Engine.roots).Where(o => o.GetComponent<NetworkObject>()?.IsSpawned == true)) {
      Console.Write(obj.name + " " + obj.transform.position);
      if (obj.GetComponent<EntityUIBehaviour>() is EntityUIBehaviour entity)
        Console.Write(FormattableString.Invariant($" \"{obj.transform.Find("Canvas/Name").GetComponent<TextMeshProUGUI>().text}\" health {entity.getHealth()} bar {obj.transform.Find("Canvas/HealthBar").GetComponent<Slider>().value:F2}"));
      Console.WriteLine(obj.tag == "Player" ? " looking " + obj.transform.Find("Main Camera").forward : "");
    }
    // The lobby line lists every active object under MainCanvas, starting with MainCanvas itself.
    Console.WriteLine("lobby: " + string.Join(", ", Engine.Active(new[] { GameObject.Find("MainCanvas").transform }).Select(o => o.name)));
    Console.WriteLine("address: " + NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.Address);
  }
}
