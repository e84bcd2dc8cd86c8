/*
 * A wandering spider that bounces inside the camera view through Character's movement and spins
 * while any mouse is near. Touching the egg halts it and, after a pause, spawns a copy of it at
 * the web. Touching a web piece makes it halt and blink. The isStopped flag links the egg and
 * flash coroutines: it freezes movement in Update and blocks new trigger reactions until the
 * running coroutine clears it.
 */
using UnityEngine;
using System.Collections;

public class Spider : Character
{
    public float rotationSpeed = 100f;
    public float detectionDistance = 4f;
    public GameObject plusOnePrefab;
    public AudioClip rustleClip; // Sound when spider collides with the egg
    public AudioClip spinClip; // Sound when spider spins near a mouse

    private GameObject web;
    private GameObject egg;
    private bool isRotatingNearMouse = false;
    private bool isStopped = false;
    private Vector2 currentDirection;
    private SpriteRenderer spriteRenderer;
    private AudioSource audioSource;

    protected override void Start()
    {
        base.Start();
        currentDirection = rb.velocity.normalized;
        spriteRenderer = GetComponent<SpriteRenderer>();
        audioSource = GetComponent<AudioSource>();
        // Web and Egg are found once, by exact object name; the egg check in OnTriggerEnter2D
        // compares against this stored reference.
        web = GameObject.Find("Web");
        egg = GameObject.Find("Egg");

        if (spriteRenderer == null)
        {
            Debug.LogError("SpriteRenderer not found on Spider!");
        }

        if (audioSource == null)
        {
            Debug.LogError("AudioSource component not found on Spider!");
        }

        if (web == null)
        {
            Debug.LogError("Web object not found. Make sure there's a GameObject named 'Web' in the scene.");
        }

        if (egg == null)
        {
            Debug.LogError("Egg object not found. Make sure there's a GameObject named 'Egg' in the scene.");
        }
    }

    protected override void Update()
    {
        if (!isStopped)
        {
            base.Update();
            CheckProximityToMouse();

            if (isRotatingNearMouse)
            {
                // The turn scales with frame time, so at the default 100 degrees per second a full
                // turn takes 3.6 seconds.
                transform.Rotate(Vector3.forward, rotationSpeed * Time.deltaTime);
                // Checking isPlaying stops the one-shot from restarting every frame, so the clip
                // plays again only once the source is silent.
                if (spinClip != null && !audioSource.isPlaying)
                {
                    audioSource.PlayOneShot(spinClip); // Play sound when the spider starts spinning near a mouse
                }
            }
        }
        else
        {
            // Character.Move is skipped while stopped, so the velocity is cleared here each frame
            // to keep the spider in place.
            rb.velocity = Vector2.zero;
        }
    }

    void CheckProximityToMouse()
    {
        // The flag is set by the first mouse strictly closer than detectionDistance and cleared
        // when there are no mice.
        GameObject[] mice = GameObject.FindGameObjectsWithTag("Mouse");
        bool mouseIsNear = false;

        foreach (GameObject mouse in mice)
        {
            if (Vector2.Distance(transform.position, mouse.transform.position) < detectionDistance)
            {
                mouseIsNear = true;
                break;
            }
        }

        isRotatingNearMouse = mouseIsNear;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject == egg && !isStopped)
        {
            // Stop the spider and play the rustle sound
            if (rustleClip != null && audioSource != null)
            {
                audioSource.PlayOneShot(rustleClip);
            }

            StartCoroutine(HandleEggCollision());
        }
        else if (other.name == "Web (1)" || other.name == "Web (2)")
        {
            // Web pieces match only these exact object names. A touch while already stopped is
            // ignored, so flashes never overlap an egg pause or another flash.
            if (!isStopped)
            {
                StartFlashing();
            }
        }
    }

    IEnumerator HandleEggCollision()
    {
        // This is set before the wait, so further egg or web triggers are ignored during the 3
        // second pause.
        isStopped = true;

        // Show the "+1" sprite
        if (plusOnePrefab != null)
        {
            GameObject plusOneInstance = Instantiate(plusOnePrefab, transform.position + new Vector3(0, 1, 0), Quaternion.identity);
            // The +1 sprite removes itself after 1.5 seconds, whatever this coroutine does.
            Destroy(plusOneInstance, 1.5f);
        }

        // Wait for 3 seconds
        yield return new WaitForSeconds(3f);

        // Spawn a new spider near the Web object
        SpawnNewSpiderAtWeb();

        // Resume normal movement
        isStopped = false;
        SetRandomDirection();
    }

    void StartFlashing()
    {
        isStopped = true;
        StartCoroutine(FlashSpider(2f, 0.2f));
    }

    IEnumerator FlashSpider(float duration, float interval)
    {
        float elapsedTime = 0f;
        bool isVisible = true;

        while (elapsedTime < duration)
        {
            // With duration 2 and interval 0.2 the loop toggles about ten times, starting at 0.3
            // alpha, so the spider blinks for roughly 2 seconds before it returns to full opacity.
            elapsedTime += interval;
            isVisible = !isVisible;
            SetTransparency(isVisible ? 1f : 0.3f);
            yield return new WaitForSeconds(interval);
        }

        SetTransparency(1f); // Reset transparency to fully visible
        isStopped = false;
    }

    void SetTransparency(float alpha)
    {
        if (spriteRenderer != null)
        {
            Color color = spriteRenderer.color;
            color.a = alpha;
            spriteRenderer.color = color;
        }
    }

    void SpawnNewSpiderAtWeb()
    {
        if (web != null)
        {
            // Clones this spider's whole object at the web's position.
            GameObject newSpider = Instantiate(gameObject, web.transform.position, Quaternion.identity);
            newSpider.GetComponent<Spider>().SetRandomDirection();
            newSpider.transform.localScale = transform.localScale; // Maintain the same scale
        }
    }

    /// <summary>
    /// This hides Character.SetRandomDirection and also sets the velocity at once. The components
    /// are drawn from -1 to 1 and normalized to unit length. Without a Rigidbody2D it does nothing.
    /// </summary>
    void SetRandomDirection()
    {
        if (rb != null)
        {
            currentDirection = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized;
            movementDirection = currentDirection; // So base Move keeps the new direction
            rb.velocity = currentDirection * movementSpeed;
        }
    }
}
