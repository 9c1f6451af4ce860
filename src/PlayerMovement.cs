/*
 * Moves a networked player: every instance gets a random tint so players are easy to tell apart,
 * but only the owning client reads input, applies gravity and jumping through the
 * CharacterController, and respawns near the scene's spawn point.
 */
using Unity.Netcode;
using UnityEngine;

public class PlayerMovement : NetworkBehaviour
{
    [SerializeField]
    private float speed;
    [SerializeField]
    private float jumpPower;
    private float yVelocity;
    private CharacterController controller;
    private bool hasSpawned;
    private void Start() {
        //This colors them all in different ways in order to easily see who's who.
        transform.GetComponent<Renderer>().material.SetColor("_Color",
                                                          new Color(Random.Range(0f, 1f),
                                                                    Random.Range(0f, 1f),
                                                                    Random.Range(0f, 1f)));
        
        if (IsOwner) {
            controller = GetComponent<CharacterController>();
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if(!IsOwner){
            return;
        }
        float inputX = Input.GetAxis("Horizontal");
        float inputZ = Input.GetAxis("Vertical");
        Vector3 movement = transform.forward * inputZ +
                           transform.right * inputX;
        // Clamping before normalizing keeps diagonals from being faster: input (1,1) has magnitude
        // about 1.41, clamped to 1.
        float moveSpeed = Mathf.Clamp01(movement.magnitude) * speed;
        movement.Normalize();
        
        yVelocity += -18.81f * Time.deltaTime;
        if(controller.isGrounded){
            // A small downward value instead of zero keeps the controller pressed to the ground so
            // isGrounded stays true.
            yVelocity = -0.5f;
            if(Input.GetKey(KeyCode.Space)){
                yVelocity = jumpPower;
            }
        }
        Vector3 finalV = (movement * moveSpeed);
        finalV.y = yVelocity;
        controller.Move(finalV * Time.deltaTime);
        // Repeats each frame until the first placement is confirmed, and again after falling below
        // -100.
        if(!hasSpawned || transform.position.y < -100){
            yVelocity = 0;
            Vector3 spawnLocation = GameObject.Find("Scene2/PlayerSpawn").transform.position + new Vector3(Random.Range(-5f, 5f), 0, Random.Range(-5f, 5f));  //These are 'relative' spots based on the map.
            transform.position = spawnLocation;
            // Confirms the teleport held before clearing the flag; otherwise placement retries
            // next frame.
            if(Vector3.Distance(transform.position, spawnLocation) < 0.3){
                hasSpawned = true;
            }
        }
    }
}
