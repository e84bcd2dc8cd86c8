using System;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The jobs of shared/JOBS.md, each in the playground's room with only the creatures it needs.
/// </summary>
public class JobTests
{
    private readonly StringWriter log = new StringWriter();

    public JobTests()
    {
        Scene.Clear();
        Console.SetOut(log);
        Playground.Build();
    }

    [Fact]
    public void CreaturesWanderAtSpeedTwoInsideTheView()
    {
        Playground.Populate();
        for (int frame = 0; frame < 60 * 64; frame++)
        {
            Scene.Run(Time.deltaTime);
            foreach (string tag in new[] { "Cat", "Mouse", "Spider" })
            {
                foreach (GameObject creature in GameObject.FindGameObjectsWithTag(tag))
                {
                    Vector3 view = Camera.main.WorldToViewportPoint(creature.transform.position);
                    Assert.InRange(view.x, 0.04f, 0.96f);
                    Assert.InRange(view.y, 0.04f, 0.96f);
                    float speed = Vector2.Distance(creature.GetComponent<Rigidbody2D>().velocity, Vector2.zero);
                    Assert.True(speed < 0.001f || Math.Abs(speed - 2f) < 0.001f, tag + " at speed " + speed);
                }
            }
        }
    }

    [Fact]
    public void MouseAliveWhenTheCatIsReplacedFleesTheNewCat()
    {
        GameObject cat = Put(Playground.catPrefab, -4, 1);
        GameObject mouse = Put(Playground.mousePrefab, 3, 1);
        for (int i = 0; i < 3; i++)
        {
            Feed(cat);
        }
        GameObject newCat = GameObject.FindWithTag("Cat"); // Asleep on the bed, so it stays where it is put
        newCat.transform.position = mouse.transform.position + new Vector3(-3, 0, 0);
        Scene.Run(4f);
        Assert.True(mouse == null);
        Assert.Contains("Mouse reached the hole.", log.ToString());
    }

    [Fact]
    public void PlaygroundRunsWithoutErrors()
    {
        Scene.Clear();
        Playground.Main(new[] { "10" });
        Assert.Contains("[8.00] WebSpawner: Spawned a new spider.", log.ToString());
        Assert.DoesNotContain("Error", log.ToString());
    }

    static GameObject Put(GameObject prefab, float x, float y)
    {
        return Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity);
    }

    // Puts a mouse on the cat; returns it, destroyed once caught.
    static GameObject Feed(GameObject cat)
    {
        GameObject mouse = Put(Playground.mousePrefab, cat.transform.position.x, cat.transform.position.y);
        Scene.Run(0.1f);
        return mouse;
    }
}
