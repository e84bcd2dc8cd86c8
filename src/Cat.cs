using UnityEngine;
using System.Collections;

/// <summary>
/// Wandering cat that naps on the bed, shows an agitated sprite while a spider overlaps it, grows
/// on the first two mouse hits and is replaced by a fresh cat on the third.
/// </summary>
public class Cat : Character
{
    public GameObject zzzPrefab; // Prefab for sleep effect
    public GameObject agitatedPrefab; // Prefab for agitation effect
    public AudioClip increaseClip; // Sound when cat scale increases
    public AudioClip sleepClip; // Sound when cat falls asleep
    public float sleepDuration = 8f; // Duration of sleep
    private int mouseCollisionCount = 0; // Track the number of times hit by Mouse
    private GameObject zzzEffectInstance; // Instantiated sleep sprite
    private GameObject agitatedEffectInstance; // Instantiated agitation sprite
    private bool isSleeping = false; // Flag to prevent movement while sleeping
    private CatManager catManager; // Reference to CatManager
    private AudioSource audioSource;

    protected override void Start()
    {
        base.Start();
        // Only looked up once; if no CatManager exists the third mouse hit will throw when
        // RespawnCat is called.
        catManager = FindObjectOfType<CatManager>(); // Find the CatManager in the scene

        // Get AudioSource component
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            Debug.LogError("AudioSource component not found on Cat!");
        }

        InitializeCat();
    }

    protected override void Update()
    {
        // While asleep the base Move is skipped, so velocity stays at the zero set by SleepRoutine
        // and edge bouncing is paused too.
        if (!isSleeping)
        {
            base.Update();
            // Update agitated effect position only if the cat is not sleeping
            if (agitatedEffectInstance != null)
            {
                // Follows at 0.5 above the cat, not the (1, 0.5) offset it was spawned at, so the
                // sprite jumps left by one unit on the first awake frame.
                agitatedEffectInstance.transform.position = transform.position + new Vector3(0, 0.5f, 0);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // The sleeping check stops a second bed contact from stacking another coroutine while one
        // is running.
        if (other.CompareTag("Bed") && !isSleeping)
        {
            if (sleepClip != null && audioSource != null)
            {
                audioSource.PlayOneShot(sleepClip);
            }
            StartCoroutine(SleepRoutine());
        }
        else if (other.CompareTag("Spider") && !isSleeping)
        {
            ShowAgitatedEffect();
        }
        else if (other.CompareTag("Mouse"))
        {
            HandleMouseCollision();
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Spider"))
        {
            HideAgitatedEffect();
        }
    }

    private IEnumerator SleepRoutine()
    {
        isSleeping = true;
        // Zeroed once here; Update no longer calls Move, so nothing reapplies speed until the
        // coroutine ends.
        rb.velocity = Vector2.zero;

        // Show "Zzz" effect once
        if (zzzPrefab != null && zzzEffectInstance == null)
        {
            zzzEffectInstance = Instantiate(zzzPrefab, transform.position + new Vector3(0, 0.5f, 0), Quaternion.identity);
            zzzEffectInstance.GetComponent<SpriteRenderer>().sortingOrder = 5; // Set the sorting order above the playground
        }

        // Wait for the specified sleep duration
        yield return new WaitForSeconds(sleepDuration);

        // After sleep duration ends, resume normal movement
        isSleeping = false;

        // Destroy the Zzz effect after the cat stops sleeping
        if (zzzEffectInstance != null)
        {
            Destroy(zzzEffectInstance);
            zzzEffectInstance = null;
        }

        // Start moving again
        SetRandomDirection();
    }

    void ShowAgitatedEffect()
    {
        if (agitatedPrefab != null && agitatedEffectInstance == null)
        {
            // Offset matches the mouse exclamation sprite; Update then pins it to 0.5 above the
            // cat.
            agitatedEffectInstance = Instantiate(agitatedPrefab, transform.position + new Vector3(1, 0.5f, 0), Quaternion.identity);
            agitatedEffectInstance.GetComponent<SpriteRenderer>().sortingOrder = 6; // Set the sorting order above the playground
        }
    }

    void HideAgitatedEffect()
    {
        if (agitatedEffectInstance != null)
        {
            Destroy(agitatedEffectInstance);
            agitatedEffectInstance = null;
        }
    }

    void HandleMouseCollision()
    {
        // With the 1.2 factor two hits give 1.2 × 1.2 = 1.44 times the starting scale before the
        // third hit replaces the cat.
        mouseCollisionCount++;
        if (mouseCollisionCount <= 2) // Allow scaling for the first two collisions
        {
            transform.localScale *= 1.2f;
            if (increaseClip != null && audioSource != null)
            {
                audioSource.PlayOneShot(increaseClip); // Play sound when cat scale increases
            }
        }
        else if (mouseCollisionCount >= 3) // Cat gets destroyed by the third hit
        {
            // Respawn is requested before destroying so the manager spawns even though this object
            // is going away; Destroy only takes effect at the end of the frame.
            catManager.RespawnCat(); // Request CatManager to spawn a new cat
            Destroy(gameObject); // Destroy the current cat
        }
    }

    void InitializeCat()
    {
        // Overrides the base default; both are 2, so this only matters if the base value is
        // changed.
        movementSpeed = 2f; // Set initial movement speed
        SetRandomDirection();
    }

    void SetRandomDirection()
    {
        if (rb == null)
        {
            Debug.LogError("Rigidbody2D is not assigned!");
            return;
        }

        Vector2 randomDirection = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized;
        movementDirection = randomDirection; // So base Move keeps the new direction
        rb.velocity = randomDirection * movementSpeed;
    }
}
