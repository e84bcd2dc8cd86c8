using UnityEngine;

/// <summary>
/// Spawns a replacement cat above the bed when the current cat is hit a third time.
/// </summary>
public class CatManager : MonoBehaviour
{
    public GameObject catPrefab; // Prefab to instantiate for a new Cat
    public GameObject bed; // Reference to the bed object
    /// <summary>
    /// Forced on every new cat, so any scale set on the prefab itself is replaced by 0.3.
    /// </summary>
    private Vector3 originalCatScale = new Vector3(0.3f, 0.3f, 0.3f); // Original scale of the cat

    // Method to respawn the Cat at the bed position
    public void RespawnCat()
    {
        if (catPrefab == null || bed == null)
        {
            Debug.LogError("Cat prefab or bed not assigned in CatManager.");
            return;
        }

        // One unit above the bed, which may immediately overlap the bed trigger and start a nap.
        Vector3 spawnPosition = bed.transform.position + new Vector3(0, 1, 0); // Adjusted to spawn a bit on top of the bed
        GameObject newCat = Instantiate(catPrefab, spawnPosition, Quaternion.identity);
        newCat.transform.localScale = originalCatScale; // Reset to the original scale
        Debug.Log("New cat spawned at bed position with original scale.");
    }
}
