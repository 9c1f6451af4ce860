/*
 * On the server, spawns a copy of the prefab every five seconds at this object's position, snapped
 * to the nearest navmesh point, gives it one of two area masks at random, and replicates it to
 * clients.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;

public class SpawnerScript : NetworkBehaviour
{
    [SerializeField]
    private GameObject spawnObject;
    private float timer;
    private void Update() {
        if(!IsServer) {
            return;
        }
        // The timer starts at zero, so the first spawn happens on the first server frame.
        if(timer <= 0) {
            timer = 5;
            SpawnObjectServerRpc();
        }
        if(timer > 0) {
            timer -= Time.deltaTime;
        }
    }
    [ServerRpc]
    private void SpawnObjectServerRpc(){
        GameObject spawnedObject = Instantiate(spawnObject);
        NavMeshHit hit;
        spawnedObject.transform.position = transform.position;
        if(NavMesh.SamplePosition(transform.position, out hit, Mathf.Infinity, NavMesh.AllAreas)) {
            spawnedObject.GetComponent<NavMeshAgent>().Warp(hit.position);
        }
        if(Random.value > 0.5f) {
            spawnedObject.GetComponent<NavMeshAgent>().areaMask = 23;
        } else {
            spawnedObject.GetComponent<NavMeshAgent>().areaMask = 15;
        }
        spawnedObject.GetComponent<NetworkObject>().Spawn(true);
    }
}
