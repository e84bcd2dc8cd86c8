using UnityEngine;
using System.Collections;

/// <summary>
/// Wanders, flees to the hole when the cat comes within detectionRadius, eats cheese to request an
/// extra mouse, and turns grey on spider contact, a state carried through the hole respawn.
/// </summary>
public class Mouse : Character
{
    public GameObject exclamationPrefab; // Prefab for exclamation sprite
    public float detectionRadius = 4f; // Detection radius for the cat
    public GameObject yumPrefab; // Prefab for eating sprite
    public float respawnDelay = 3f; // Delay before respawning the mouse
    public float cheesePauseDuration = 2f; // Pause duration when eating cheese
    public AudioClip screamClip; // Sound when mouse detects the cat
    public AudioClip chewClip; // Sound when mouse eats the cheese
    private GameObject cat; // Reference to the cat
    private GameObject hole; // Reference to the hole
    private GameObject exclamationInstance; // Instantiated exclamation sprite
    private GameObject yumInstance; // Instantiated eating sprite
    private bool isFleeing = false; // Flag to check if the mouse is fleeing
    private bool isEating = false; // Flag to check if the mouse is eating
    private MouseManager mouseManager; // Reference to the MouseManager
    private SpriteRenderer spriteRenderer; // Reference to the mouse's sprite renderer
    private Color originalColor; // Original color of the mouse
    private bool isDarkened = false; // Flag to check if the mouse is darkened
    private AudioSource audioSource; // AudioSource component for playing sounds

    protected override void Start()
    {
        base.Start();
        // A cat spawned later by CatManager is a different object, so Update looks the cat up again
        // once this one is gone.
        cat = GameObject.FindWithTag("Cat"); // Find the cat using the tag
        hole = GameObject.FindWithTag("Hole"); // Find the hole using the tag
        mouseManager = FindObjectOfType<MouseManager>(); // Find the MouseManager in the scene
        spriteRenderer = GetComponent<SpriteRenderer>(); // Get the sprite renderer component
        audioSource = GetComponent<AudioSource>(); // Get the AudioSource component

        if (cat == null)
        {
            Debug.LogError("Mouse: Cat object not found.");
        }

        if (hole == null)
        {
            Debug.LogError("Mouse: Hole object not found.");
        }

        if (mouseManager == null)
        {
            Debug.LogError("MouseManager not found in scene.");
        }

        if (audioSource == null)
        {
            Debug.LogError("AudioSource component not found on Mouse!");
        }

        if (spriteRenderer != null)
        {
            originalColor = spriteRenderer.color; // Store the original color
        }

        // Runs after originalColor is captured; calling it earlier would reset the sprite to a
        // default colour.
        SetDarkened(isDarkened); // Initialize the darkened state
    }

    protected override void Update()
    {
        // Eating and fleeing take over velocity themselves, so the base Move must not overwrite
        // it.
        if (!isEating && !isFleeing)
        {
            base.Update(); // Normal movement logic from Character base class
        }
        
        if (cat == null)
        {
            cat = GameObject.FindWithTag("Cat"); // Find the new cat after a respawn
        }

        // Fleeing is never reset, since a fleeing mouse always ends destroyed at the hole or by
        // the cat.
        if (cat != null && !isFleeing && !isEating && Vector3.Distance(transform.position, cat.transform.position) <= detectionRadius)
        {
            StartFleeing(); // Start fleeing if the cat is nearby
        }

        if (isFleeing)
        {
            UpdateExclamationPosition(); // Update the position of the exclamation sprite
            MoveTowardsHole(); // Move towards the hole while fleeing
        }
    }

    void StartFleeing()
    {
        isFleeing = true; // Mark the mouse as fleeing
        Debug.Log("Mouse: Cat detected, starting to flee.");

        if (screamClip != null && audioSource != null)
        {
            audioSource.PlayOneShot(screamClip); // Play scream sound
        }

        if (exclamationPrefab != null && exclamationInstance == null)
        {
            // Instantiate the exclamation sprite near the mouse
            exclamationInstance = Instantiate(exclamationPrefab, transform.position + new Vector3(1, 0.5f, 0), Quaternion.identity);
            exclamationInstance.GetComponent<SpriteRenderer>().sortingOrder = 5; // Set the sorting order above the playground
        }
    }

    void UpdateExclamationPosition()
    {
        if (exclamationInstance != null)
        {
            exclamationInstance.transform.position = transform.position + new Vector3(0, 0.5f, 0); // Position it just above the mouse
        }
    }

    void MoveTowardsHole()
    {
        if (hole != null)
        {
            Vector3 directionToHole = (hole.transform.position - transform.position).normalized;
            // Not slowed near the hole: at speed 2 and a 0.1 arrival radius, a low frame rate
            // could step past the hole and oscillate around it.
            rb.velocity = directionToHole * movementSpeed; // Move towards the hole

            // Check if the mouse has reached the hole
            if (Vector3.Distance(transform.position, hole.transform.position) <= 0.1f)
            {
                Debug.Log("Mouse reached the hole. Requesting respawn with darkened state: " + isDarkened);
                // Throws if no MouseManager was found in Start.
                mouseManager.RespawnMouse(respawnDelay, isDarkened); // Respawn the mouse with darkened state
                DestroyMouse(); // Destroy the current mouse
            }
        }
    }

    void DestroyMouse()
    {
        // Destroy the exclamation sprite if it exists
        if (exclamationInstance != null)
        {
            Destroy(exclamationInstance);
            exclamationInstance = null;
        }

        // Destroy the mouse
        Destroy(gameObject);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Spider"))
        {
            SetDarkened(true); // Darken the mouse
            // Contact with any spider consumes it, even when this mouse is already grey.
            Destroy(other.gameObject); // Destroy the spider
        }
        else if (other.CompareTag("Cat"))
        {
            // A meal in progress still ends on the MouseManager, which clears its yum sprite.
            DestroyMouse();
        }
        else if (other.CompareTag("Cheese") && !isEating && !isFleeing)
        {
            StartEating();
        }
    }

    void StartEating()
    {
        isEating = true;
        rb.velocity = Vector2.zero; // Stop movement

        if (chewClip != null && audioSource != null)
        {
            audioSource.PlayOneShot(chewClip); // Play chew sound
        }

        if (yumPrefab != null && yumInstance == null)
        {
            // Instantiate the yum sprite near the mouse
            yumInstance = Instantiate(yumPrefab, transform.position + new Vector3(1, 1, 0), Quaternion.identity); // Adjusted position
            yumInstance.GetComponent<SpriteRenderer>().sortingOrder = 5; // Set the sorting order above the playground
        }

        // Run by the MouseManager, so a mouse caught mid-meal still gets its extra mouse.
        mouseManager.StartCoroutine(FinishEatingAndSpawnAdditionalMouse());
    }

    IEnumerator FinishEatingAndSpawnAdditionalMouse()
    {
        yield return new WaitForSeconds(cheesePauseDuration);

        if (yumInstance != null)
        {
            Destroy(yumInstance);
            yumInstance = null;
        }

        // Request MouseManager to spawn an additional mouse
        mouseManager.RespawnMouse(respawnDelay, false); // Not darkened for the new mouse

        // Cleared only after the spawn request, so touching cheese again cannot start a second
        // meal mid-pause.
        isEating = false; // Reset eating state
    }

    public void SetDarkened(bool darkened)
    {
        isDarkened = darkened;
        if (spriteRenderer != null)
        {
            // Fixed mid-grey rather than a tint of the original colour, so the original colour
            // always returns when cleared.
            spriteRenderer.color = darkened ? new Color(0.5f, 0.5f, 0.5f, 1f) : originalColor; // Darken or reset the color
        }
    }
}
