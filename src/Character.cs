using UnityEngine;

/// <summary>
/// Base wanderer: moves at a fixed speed along movementDirection and bounces off a 5% margin inside
/// the camera viewport.
/// </summary>
public class Character : MonoBehaviour
{
    protected float movementSpeed = 2f; // Speed of movement
    protected Vector2 movementDirection; // Direction of movement
    private Camera mainCamera; // Reference to the main camera
    protected Rigidbody2D rb; // Rigidbody2D reference for physics-based movement
    private float edgeOffset = 0.05f; // Offset to ensure items stay within playground

    protected virtual void Start()
    {
        mainCamera = Camera.main; // Get the main camera reference
        // Requires a Rigidbody2D on the object; without it the next line throws.
        rb = GetComponent<Rigidbody2D>(); // Get the Rigidbody2D component
        rb.gravityScale = 0; // Ensure gravity doesn't affect movement
        SetRandomDirection();
    }

    protected virtual void Update()
    {
        Move();
    }

    protected void SetRandomDirection()
    {
        // An angle on the unit circle already has length 1, so the normalize is only a guard.
        float randomAngle = Random.Range(0f, 2f * Mathf.PI);
        movementDirection = new Vector2(Mathf.Cos(randomAngle), Mathf.Sin(randomAngle)).normalized;
    }

    protected void Move()
    {
        // Viewport coordinates run 0 to 1 across the camera, so edgeOffset 0.05 is 5% of the view
        // on each side.
        Vector3 viewportPosition = mainCamera.WorldToViewportPoint(transform.position);

        // Check if the object is near the edges of the camera view and bounce back
        if (viewportPosition.x <= edgeOffset || viewportPosition.x >= 1 - edgeOffset)
        {
            movementDirection.x *= -1; // Reverse horizontal movement
            // Nudges by 0.05 world units in the new direction so the object leaves the margin and
            // does not flip again next frame; a smaller nudge than one frame of travel could cause
            // repeated flips.
            transform.position += new Vector3(movementDirection.x * edgeOffset, 0, 0); // Adjust position slightly
        }

        if (viewportPosition.y <= edgeOffset || viewportPosition.y >= 1 - edgeOffset)
        {
            movementDirection.y *= -1; // Reverse vertical movement
            transform.position += new Vector3(0, movementDirection.y * edgeOffset, 0); // Adjust position slightly
        }

        // Apply movement
        rb.velocity = movementDirection * movementSpeed;
    }
}
