using UnityEngine;

/// <summary>
/// Loads a spider prefab from Resources and spawns one at this object's position on a fixed
/// interval.
/// </summary>
public class WebSpawner : MonoBehaviour
{
    public string spiderPrefabPath = "Spider"; // Path to the Spider prefab inside Resources folder
    public float spawnInterval = 8f; // Time interval between spawns

    // Start is called before the first frame update
    void Start()
    {
        // Start spawning spiders at regular intervals
        InvokeRepeating("SpawnSpider", spawnInterval, spawnInterval);
    }

    // Method to spawn a spider at the Web's position
    void SpawnSpider()
    {
        // Loaded on every call; the path is relative to a Resources folder and has no extension.
        GameObject spiderPrefab = Resources.Load<GameObject>(spiderPrefabPath);
        if (spiderPrefab != null)
        {
            Instantiate(spiderPrefab, transform.position, Quaternion.identity);
            Debug.Log("WebSpawner: Spawned a new spider.");
        }
        else
        {
            Debug.LogWarning("WebSpawner: Spider prefab could not be loaded from Resources!");
        }
    }
}
