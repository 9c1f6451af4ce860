/*
 * Drives the game as stdin would, through Example.Load and Example.Play, then asserts on the
 * resulting scene. Start reloads the scene, plays its lines and returns the local player object;
 * Host is Start with "host" and one frame. The other helpers read health and name plates, count
 * enemies, and place an object two units in front of the player.
 */
using System;
using System.Linq;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

// One class, so xunit runs these one at a time: the stand-in's state is static.
public class GameTests {
  static void Play(params string[] lines) => Array.ForEach(lines, Example.Play);
  static GameObject Start(params string[] lines) {
    Example.Load();
    Play(lines);
    return NetworkManager.Singleton.LocalClient.PlayerObject?.gameObject;
  }
  static GameObject Host() => Start("host", "1");
  static GameObject Find(string name) => GameObject.Find(name);
  static EntityUIBehaviour Entity(GameObject o) => o.GetComponent<EntityUIBehaviour>();
  static int Health(GameObject o) => Entity(o).getHealth();
  static string Plate(GameObject o) => o.transform.Find("Canvas/Name").GetComponent<TextMeshProUGUI>().text;
  static int Enemies() => Engine.Active(Engine.roots).Count(o => o.tag == "Enemy");
  static void Near(Vector3 expected, Vector3 actual, float by = 0.01f) => Assert.InRange(Vector3.Distance(expected, actual), 0, by);
  static void Before(GameObject o, GameObject player) => o.transform.position = player.transform.position + 2 * player.transform.forward;
  static void AtSpawn(Vector3 p) => Assert.True(Math.Abs(p.x) <= 5 && p.y == 0 && Math.Abs(p.z) <= 5);

  [Fact]
  public void HostFromLobby() {
    var player = Start("name Alice", "address 127.0.0.1", "host", "1");
    Assert.Equal("127.0.0.1", NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.Address);
    // After hosting, the lobby widgets can no longer be found among active objects.
    Assert.All(new[] { "HostButton", "ClientButton", "AddressInput", "NameInput" }, name => Assert.Null(Find(name)));
    Assert.Equal("Alice", Plate(player));
    // After a reload with no name typed, the plate reads "Bob".
    Assert.Equal("Bob", Plate(Host()));
  }

  [Fact]
  public void JoinAsClient() {
    var player = Start("client", "100");
    Assert.False(NetworkManager.Singleton.IsServer);
    Assert.Equal(1ul, player.GetComponent<NetworkObject>().OwnerClientId);
    // A client runs 100 frames and no enemy is spawned.
    Assert.Equal(0, Enemies());
  }

  [Fact]
  public void WalkJumpAndRespawn() {
    var t = Host().transform;
    AtSpawn(t.position);
    // At speed 5 and 0.02 s per frame, ten frames at full input cover 1 unit; half input covers
    // 0.5; diagonal input is scaled to length 1, so about 0.7071 along each of forward and right.
    foreach (var (input, way) in new[] { ("Vertical=1", t.forward), ("Vertical=0.5", 0.5f * t.forward), ("Vertical=1 Horizontal=1", 0.7071f * (t.forward + t.right)) }) {
      var from = t.position;
      Play("10 " + input);
      Near(from + way, t.position);
    }
    float top = 0;
    // Space is held for 60 frames while the peak height is recorded.
    for (int i = 0; i < 60; i++, top = Math.Max(top, t.position.y)) Play("1 Space");
    Assert.InRange(top, 0.5f, 1.5f);
    // Dropping below y = -100 sends the player back to the spawn area on the floor.
    t.position = new Vector3(50, -101, 50);
    Play("1");
    AtSpawn(t.position);
  }

  [Fact]
  public void Look() {
    var player = Host().transform;
    var camera = player.Find("Main Camera");
    Play("1 MouseX=10 MouseY=-10");
    // Sensitivity 2 turns a mouse input of 10 into 20 degrees: the body yaws 20 degrees, and the
    // camera also pitches 20 degrees down, giving (sin·cos, -sin, cos·cos).
    float sin = MathF.Sin(20 * Mathf.Deg2Rad), cos = MathF.Cos(20 * Mathf.Deg2Rad);
    Near(new Vector3(sin, 0, cos), player.forward);
    Near(new Vector3(sin * cos, -sin, cos * cos), camera.forward);
    Play("1 MouseY=100");
    // A further 200 degrees of pitch stops at straight up, so pitch is clamped at 90 degrees.
    Near(Vector3.up, camera.forward);
    Assert.True(Find("Eye1") == null && Find("Eye2") == null);
  }

  [Fact]
  public void Sword() {
    var player = Host();
    var enemy = Find("Enemy");
    player.GetComponent<CharacterController>().radius = 1;
    // The first swing takes the enemy from 100 to 75, an immediate second swing does nothing, and
    // after 50 frames a third takes it to 50.
    foreach (var (wait, health) in new[] { ("0", 75), ("0", 75), ("50", 50) }) {
      Assert.Equal(100, Health(player));
      Play(wait);
      Before(enemy, player);
      Play("1 Mouse0");
      Assert.Equal(("swordSlash", health), (player.GetComponent<Animator>().state, Health(enemy)));
    }
  }

  [Fact]
  public void HealthAndPlates() {
    var player = Host();
    var entity = Entity(player);
    entity.damageHealth(30);
    // The bar shows health over maximum: 70 / 100 = 0.7.
    Assert.Equal((70, 0.7f), (Health(player), player.transform.Find("Canvas/HealthBar").GetComponent<Slider>().value));
    entity.addHealth(500);
    Assert.Equal(100, Health(player));
    entity.damageHealth(500);
    // The host's player reaching 0 does not quit, an enemy reaching 0 is destroyed, and a client's
    // player reaching 0 quits.
    Assert.Equal((0, false), (Health(player), Application.quitCalled));
    var enemy = Find("Enemy");
    Entity(enemy).damageHealth(100);
    Assert.True(enemy == null);
    Entity(Start("client", "1")).damageHealth(100);
    Assert.True(Application.quitCalled);
  }

  [Fact]
  public void Spawner() {
    Host();
    Assert.Contains(Find("Enemy").GetComponent<NavMeshAgent>().areaMask, new[] { 23, 15 });
    Play("240");
    // One enemy after 240 frames and two after 20 more frames put the spawner's next spawn between
    // those frames.
    Assert.Equal(1, Enemies());
    Play("20");
    Assert.Equal(2, Enemies());
  }

  [Fact]
  public void EnemyAttacksNexusAndPlayers() {
    var player = Host().transform;
    var enemy = Find("Enemy");
    var nexus = Find("Nexus");
    var destination = () => enemy.GetComponent<NavMeshAgent>().destination;
    enemy.transform.position = nexus.transform.position + new Vector3(2.5f, 0, 0);
    // Next to the nexus the enemy hits it for 10 at once, not again during the next 40 frames, and
    // again within 20 more.
    foreach (var (frames, health) in new[] { ("1", 990), ("40", 990), ("20", 980) }) {
      Play(frames);
      Assert.Equal((health, nexus.transform.position), (Health(nexus), destination()));
    }
    enemy.transform.position = player.position + new Vector3(5, 0, 0);
    Play("30");
    // Within 5 units of the player the enemy's destination switches to the player; later hits cost
    // 20 health and start the blood particles.
    Assert.Equal((player.position, 100), (destination(), Health(player.gameObject)));
    Play("40");
    Assert.Equal((80, true), (Health(player.gameObject), player.Find("Blood").GetComponent<ParticleSystem>().isPlaying));
    player.position += new Vector3(0, 0, 30);
    Play("1");
    // Once the player is 30 units away, the enemy heads for the nexus again.
    Assert.Equal(nexus.transform.position, destination());
  }

  [Fact]
  public void Fireball() {
    Host();
    var t = Find("Fireball").transform;
    // 1.6 units from the wall's center is just beyond touching (radii 1 + 0.5 = 1.5), so the
    // fireball reaches the wall within the next two frames and turns away.
    t.position = Find("Wall").transform.position - new Vector3(0, 0, 1.6f);
    Play("2");
    var from = t.position;
    Play("1");
    Assert.True(t.forward.z < 0);
    // The fireball moves 8 units per second along its forward, 0.16 per frame.
    Near(from + 8 * Time.deltaTime * t.forward, t.position);
    t.forward = Vector3.up;
    Play("480");
    Assert.False(t == null);
    Play("30");
    // Aimed upward, it still exists after 480 frames and is gone 30 frames later.
    Assert.True(t == null);
    foreach (var name in new[] { "Enemy", "Player" }) {
      Host();
      t = Find("Fireball").transform;
      t.position = Find(name).transform.position;
      Play("1");
      // Hitting an enemy or player costs it between 10 and 19 health and destroys the fireball.
      Assert.InRange(Health(Find(name)), 81, 90);
      Assert.True(t == null);
    }
  }

  [Fact]
  public void PickUp() {
    var player = Host();
    var box = Find("Box");
    var body = box.GetComponent<Rigidbody>();
    Before(box, player);
    Play("1 Mouse1");
    // A right click on a box in front of the player turns off its gravity and sets drag to 10; it
    // then settles about 2 units along the camera's view and 0.5 up, and a second click drops it.
    Assert.Equal((false, 10f), (body.useGravity, body.drag));
    Play("100");
    Near(player.transform.position + 2 * player.transform.Find("Main Camera").forward + 0.5f * Vector3.up, box.transform.position, 0.2f);
    Play("1 Mouse1");
    Assert.True(body.useGravity);
  }
}
