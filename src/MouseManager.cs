using UnityEngine;
using System.Collections;

/// <summary>
/// Spawns mice at the hole after a delay and, every second, starts a spawn if no mouse remains.
/// </summary>
public class MouseManager : MonoBehaviour
{
    public GameObject mousePrefab; // Prefab to instantiate for a new Mouse
    public float respawnDelay = 3f; // Delay before respawning the mouse
    public Transform holeTransform; // Reference to the hole's transform
    private bool isRespawning = false; // Flag to check if a respawn is already in progress
    private bool holeTriggeredRespawn = false; // Flag to indicate if respawn was triggered by the hole

    // Start is called before the first frame update
    void Start()
    {
        if (mousePrefab == null)
        {
            Debug.LogError("MouseManager: Mouse prefab is not assigned.");
        }
        if (holeTransform == null)
        {
            Debug.LogError("MouseManager: Hole transform is not assigned.");
        }

        StartCoroutine(CheckForMiceRoutine());
    }

    // Method to respawn the Mouse at the hole position
    public void RespawnMouse(float delay, bool isDarkened)
    {
        // Every request sets this flag, not just hole arrivals, which blocks the empty-room check
        // until the pending spawn completes.
        holeTriggeredRespawn = true; // Set flag indicating the respawn was triggered by the hole
        StartCoroutine(RespawnMouseCoroutine(delay, isDarkened));
    }

    private IEnumerator RespawnMouseCoroutine(float delay, bool isDarkened)
    {
        // Several requests can be pending at once; each clears both flags on finishing, so an
        // earlier one can unblock the empty-room check while another is still waiting.
        yield return new WaitForSeconds(delay);
        // Throws if mousePrefab or holeTransform is unassigned; Start only logs these.
        GameObject newMouseObject = Instantiate(mousePrefab, holeTransform.position, Quaternion.identity);
        Mouse newMouse = newMouseObject.GetComponent<Mouse>();
        if (newMouse != null)
        {
            newMouse.SetDarkened(isDarkened); // Apply darkened state to the new mouse
        }
        isRespawning = false; // Reset the respawning flag
        holeTriggeredRespawn = false; // Reset the hole trigger flag
    }

    // Coroutine to periodically check if no mice are present
    private IEnumerator CheckForMiceRoutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f); // Check every second

            GameObject[] mice = GameObject.FindGameObjectsWithTag("Mouse");
            // Both flags keep the check from queuing more spawns during the delay of one already
            // pending.
            if (mice.Length == 0 && !isRespawning && !holeTriggeredRespawn)
            {
                Debug.Log("No mice found, scheduling a respawn.");
                isRespawning = true;
                RespawnMouse(respawnDelay, false); // New mouse should not be darkened
            }
        }
    }
}
