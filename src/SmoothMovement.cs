/*
 * Drives a Rigidbody2D from the Horizontal and Vertical input axes each frame, easing its velocity
 * toward axis times playerSpeed with SmoothDamp; currentVelocity keeps the damping state between
 * frames. Full right input with playerSpeed 5 targets (5, 0).
 */
using UnityEngine;

public class SmoothMovement : MonoBehaviour
{
    
    [SerializeField] private Rigidbody2D playerObj;
    [SerializeField] private float movementSmoothing = .05f;
    [SerializeField] private float playerSpeed;

    private Vector2 currentVelocity;

    void Update()
    {
        Movement();
    }


    void Movement()
    {
        float horizontalMovement = Input.GetAxis("Horizontal");
        float verticalMovement = Input.GetAxis("Vertical");

        Vector2 targetVelocity = new Vector2(horizontalMovement * playerSpeed, verticalMovement * playerSpeed );
        playerObj.velocity = Vector2.SmoothDamp(playerObj.velocity, targetVelocity, ref currentVelocity, movementSmoothing);
    }
}
