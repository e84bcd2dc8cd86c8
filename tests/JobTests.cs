/*
 * Checks the creature jobs by driving the scene in scene seconds and reading back positions,
 * velocities, sprites and the log. Each test gets a new instance, whose constructor empties the
 * scene and clock, captures Console output and rebuilds the room; a test then clones only the
 * templates it needs with Put. Scene and Console are static, so tests run one at a time, and log
 * lines carry scene time, which lets assertions match stamps such as [8.00].
 */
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
    /// <summary>
    /// Contains and Count read all of this log, so lines from every earlier Run in the same test
    /// still count.
    /// </summary>
    private readonly StringWriter log = new StringWriter();

    public JobTests()
    {
        // Clear sets the clock to 0 so that stamps and timers start from 0. It must come before
        // Build, which adds the room to the scene.
        Scene.Clear();
        Console.SetOut(log);
        Playground.Build();
    }

    /// <summary>
    /// Runs 60 * 64 frames, which is 60 seconds, checking after each one. Across the 17.78 by 10
    /// view, the range 0.04 to 0.96 keeps each creature about 0.71 units in x and 0.4 in y from the
    /// edge.
    /// </summary>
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

    /// <summary>
    /// The cat's radius of 2 overlaps the bed's radius of 1. The Zzz must still exist at 0.1 + 0.1
    /// + 7.7 = 7.9 seconds and be gone at 8.1, and the trip off the bed must not start a second
    /// sleep.
    /// </summary>
    [Fact]
    public void CatNapsOnTheBedOnce()
    {
        GameObject cat = Put(Playground.catPrefab, -6, -3);
        Scene.Run(0.1f);
        GameObject zzz = GameObject.Find("Zzz(Clone)");
        Assert.Equal(Vector2.zero, cat.GetComponent<Rigidbody2D>().velocity);
        Assert.Equal(cat.transform.position + new Vector3(0, 0.5f, 0), zzz.transform.position);
        Assert.Equal(5, zzz.GetComponent<SpriteRenderer>().sortingOrder);

        cat.transform.position = new Vector3(0, -3, 0); // Off the bed and back while asleep
        Scene.Run(0.1f);
        cat.transform.position = new Vector3(-6, -3, 0);
        Scene.Run(7.7f);
        Assert.True(zzz != null);
        Scene.Run(0.2f);
        Assert.True(zzz == null);
        Assert.Equal(2f, Speed(cat), 3);
        Assert.Equal(1, Count("Cat(Clone) plays sleep"));
    }

    /// <summary>
    /// Moving the spider 6 units off, beyond the 2 + 0.3 that the two circles reach, must remove
    /// Agitated within 0.1 second.
    /// </summary>
    [Fact]
    public void CatIsAgitatedWhileASpiderOverlapsIt()
    {
        GameObject cat = Put(Playground.catPrefab, 0, 0);
        GameObject spider = Put(Playground.spiderPrefab, 0, 0);
        Scene.Run(0.1f);
        GameObject agitated = GameObject.Find("Agitated(Clone)");
        Assert.Equal(6, agitated.GetComponent<SpriteRenderer>().sortingOrder);
        Near(cat.transform.position + new Vector3(0, 0.5f, 0), agitated.transform.position);

        spider.transform.position = new Vector3(6, 0, 0);
        Scene.Run(0.1f);
        Assert.True(agitated == null);
    }

    /// <summary>
    /// The cat's scale becomes 1.2 after one mouse and 1.2² = 1.44 after two, checked to 4
    /// decimals. The third mouse replaces the cat with one near (-6, -2), a unit above the bed.
    /// </summary>
    [Fact]
    public void CatGrowsOnTwoMiceAndIsReplacedOnTheThird()
    {
        GameObject cat = Put(Playground.catPrefab, 0, 0);
        for (int i = 1; i <= 2; i++)
        {
            Assert.True(Feed(cat) == null);
            Assert.Equal(Math.Pow(1.2, i), cat.transform.localScale.x, 4);
            Assert.Equal(i, Count("Cat(Clone) plays increase"));
        }
        Feed(cat);
        Assert.True(cat == null);
        GameObject newCat = GameObject.FindWithTag("Cat");
        Near(new Vector3(-6, -2, 0), newCat.transform.position);
        Assert.Equal(0.3f, newCat.transform.localScale.x);
        Assert.Contains("New cat spawned at bed position with original scale.", log.ToString());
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

    /// <summary>
    /// The cat and mouse sit on the hole's row, 3 units apart. The mouse must be gone at 3.9
    /// seconds, and by 3.95 a grey mouse must stand at the hole, matching the darkened state set
    /// before the first frame.
    /// </summary>
    [Fact]
    public void MouseFleesToTheHoleAndComesBackGrey()
    {
        GameObject cat = Put(Playground.catPrefab, 2, -3.5f);
        GameObject mouse = Put(Playground.mousePrefab, 5, -3.5f);
        mouse.GetComponent<Mouse>().SetDarkened(true);
        Scene.Run(0.1f);
        Assert.Contains("Mouse: Cat detected, starting to flee.", log.ToString());
        Assert.Equal(1, Count("Mouse(Clone) plays scream"));
        Near(mouse.transform.position + new Vector3(0, 0.5f, 0), GameObject.Find("Exclamation(Clone)").transform.position);

        Object.Destroy(cat); // So that the new mouse does not flee at once
        Scene.Run(3.8f);
        Assert.True(mouse == null);
        Assert.Contains("Requesting respawn with darkened state: True", log.ToString());
        Assert.Null(GameObject.FindWithTag("Mouse"));
        Scene.Run(0.05f);
        GameObject newMouse = GameObject.FindWithTag("Mouse");
        Near(new Vector3(7, -3.5f, 0), newMouse.transform.position);
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), newMouse.GetComponent<SpriteRenderer>().color);
    }

    [Fact]
    public void MouseEatsCheeseAndAnExtraMouseComes()
    {
        // The cheese has radius 0.5, so both mice, each 0.7 from it, touch it (0.7 ≤ 0.5 + 0.3).
        // Being 1.4 apart, the mice do not touch each other.
        GameObject mouse = Put(Playground.mousePrefab, 5.7f, 3);
        GameObject caught = Put(Playground.mousePrefab, 4.3f, 3);
        Scene.Run(0.1f);
        Assert.Equal(Vector2.zero, mouse.GetComponent<Rigidbody2D>().velocity);
        Assert.Equal(2, Count("Mouse(Clone) plays chew"));
        Assert.NotNull(GameObject.Find("Yum(Clone)"));
        GameObject cat = Put(Playground.catPrefab, 2.2f, 3); // Reaches only the nearer mouse, mid-meal
        // From x 2.2 the cat's reach of 2 + 0.3 covers the mouse at 4.3, which is 2.1 away, but
        // not the one at 5.7, which is 3.5 away.
        Scene.Run(Time.deltaTime);
        Assert.True(caught == null);
        Object.Destroy(cat);
        Scene.Run(2f);
        Assert.Null(GameObject.Find("Yum(Clone)"));
        Assert.Equal(2f, Speed(mouse), 3);
        Scene.Run(2.9f);
        // FindGameObjectsWithTag keeps scene order, so mice[0] is the eater and mice[1] is the
        // first of the two mice added since.
        GameObject[] mice = GameObject.FindGameObjectsWithTag("Mouse");
        Assert.Equal(3, mice.Length);
        Near(new Vector3(7, -3.5f, 0), mice[1].transform.position);
        Assert.Equal(new Color(1f, 1f, 1f, 1f), mice[1].GetComponent<SpriteRenderer>().color);
    }

    [Fact]
    public void MouseTurnsGreyAndEatsTheSpider()
    {
        GameObject mouse = Put(Playground.mousePrefab, 0, 0);
        GameObject spider = Put(Playground.spiderPrefab, 0, 0);
        Scene.Run(0.1f);
        Assert.True(spider == null);
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), mouse.GetComponent<SpriteRenderer>().color);
    }

    [Fact]
    public void EmptyRoomGetsOneMouseAtTheHole()
    {
        // The room has no creatures yet, and 1.1 seconds lets the line stamped [1.00] print. A
        // mouse must be absent at 3.95 seconds and present at 4.0, and the empty room must be
        // logged only once.
        Scene.Run(1.1f);
        Assert.Contains("[1.00] No mice found, scheduling a respawn.", log.ToString());
        Scene.Run(2.85f);
        Assert.Null(GameObject.FindWithTag("Mouse"));
        Scene.Run(0.05f);
        GameObject mouse = Assert.Single(GameObject.FindGameObjectsWithTag("Mouse"));
        Near(new Vector3(7, -3.5f, 0), mouse.transform.position);
        Assert.Equal(new Color(1f, 1f, 1f, 1f), mouse.GetComponent<SpriteRenderer>().color);
        Assert.Equal(1, Count("No mice found"));
    }

    /// <summary>
    /// The mouse is held 2.5 units from the spider for 80 frames, which is 1.25 seconds. An angle
    /// of 125 therefore means an average of 100 degrees a second.
    /// </summary>
    [Fact]
    public void SpiderSpinsOnlyWhileAMouseIsNear()
    {
        GameObject spider = Put(Playground.spiderPrefab, -3, 0);
        GameObject mouse = Put(Playground.mousePrefab, 0, 0);
        for (int frame = 0; frame < 80; frame++)
        {
            mouse.transform.position = spider.transform.position + new Vector3(2.5f, 0, 0);
            Scene.Run(Time.deltaTime);
        }
        Assert.Equal(125f, spider.transform.eulerAngles.z, 3);
        Assert.Equal(2, Count("Spider(Clone) plays spin"));

        mouse.transform.position = new Vector3(7, 4, 0);
        Scene.Run(0.5f);
        Assert.Equal(125f, spider.transform.eulerAngles.z, 3);
    }

    /// <summary>
    /// The spider sits on the egg at scale 1.5. At about 1.62 seconds neither PlusOne nor a young
    /// spider may exist; by about 3.02 the young one is at the Web. Instantiate copies the
    /// transform's public fields, so the young spider keeps the 1.5 scale.
    /// </summary>
    [Fact]
    public void SpiderLaysAtTheEgg()
    {
        GameObject spider = Put(Playground.spiderPrefab, -6, 3);
        spider.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        Scene.Run(Time.deltaTime);
        Vector2 heading = spider.GetComponent<Rigidbody2D>().velocity;
        Scene.Run(0.1f);
        Assert.Equal(1, Count("Spider(Clone) plays rustle"));
        Assert.Equal(Vector2.zero, spider.GetComponent<Rigidbody2D>().velocity);
        Assert.Equal(spider.transform.position + new Vector3(0, 1, 0), GameObject.Find("PlusOne(Clone)").transform.position);
        Scene.Run(1.5f);
        Assert.Null(GameObject.Find("PlusOne(Clone)"));
        Assert.Null(GameObject.Find("Spider(Clone)(Clone)"));
        Scene.Run(1.4f);
        GameObject young = GameObject.Find("Spider(Clone)(Clone)");
        Near(new Vector3(0, 4, 0), young.transform.position);
        Assert.Equal(1.5f, young.transform.localScale.x);
        Scene.Run(Time.deltaTime);
        Assert.Equal(2f, Speed(spider), 3);
        Assert.NotEqual(heading, spider.GetComponent<Rigidbody2D>().velocity);
    }

    /// <summary>
    /// For each web, the spider must be still at alpha 0.3 at 0.1 seconds, at alpha 1 by 0.3, still
    /// stopped at 1.9 and moving by 2.1. Destroying it keeps it out of the next web's run.
    /// </summary>
    [Fact]
    public void SpiderFlashesAtTheWebs()
    {
        foreach (string web in new[] { "Web (1)", "Web (2)" })
        {
            GameObject spider = Put(Playground.spiderPrefab, GameObject.Find(web).transform.position.x, GameObject.Find(web).transform.position.y);
            SpriteRenderer sprite = spider.GetComponent<SpriteRenderer>();
            Scene.Run(0.1f);
            Assert.Equal(0.3f, sprite.color.a);
            Assert.Equal(Vector2.zero, spider.GetComponent<Rigidbody2D>().velocity);
            Scene.Run(0.2f);
            Assert.Equal(1f, sprite.color.a);
            Scene.Run(1.6f);
            Assert.Equal(0f, Speed(spider));
            Scene.Run(0.2f);
            Assert.Equal(1f, sprite.color.a);
            Assert.Equal(2f, Speed(spider), 3);
            Object.Destroy(spider);
        }
    }

    [Fact]
    public void WebSpawnsASpiderEveryEightSeconds()
    {
        Scene.Run(8.01f);
        Assert.Equal(new Vector3(0, 4, 0), Assert.Single(GameObject.FindGameObjectsWithTag("Spider")).transform.position);
        Scene.Run(8f);
        Assert.Contains("[8.00] WebSpawner: Spawned a new spider.", log.ToString());
        Assert.Contains("[16.00] WebSpawner: Spawned a new spider.", log.ToString());
    }

    /// <summary>
    /// Clear drops the room the constructor built, because Main runs Build again and would
    /// otherwise add a second room.
    /// </summary>
    [Fact]
    public void PlaygroundRunsWithoutErrors()
    {
        Scene.Clear();
        Playground.Main(new[] { "10" });
        Assert.Contains("[8.00] WebSpawner: Spawned a new spider.", log.ToString());
        Assert.DoesNotContain("Error", log.ToString());
    }

    /// <summary>
    /// These creatures are Untagged and have no AudioSource or SpriteRenderer. The empty tag lists
    /// after 8.1 seconds show that no cat or spider was spawned.
    /// </summary>
    [Fact]
    public void SetUpMistakesAreLogged()
    {
        Scene.Clear(); // A room with a camera and bare scripts only
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        new GameObject("Cat Manager").AddComponent<CatManager>().RespawnCat();
        new GameObject("Web").AddComponent<WebSpawner>();
        new GameObject("Mouse Manager").AddComponent<MouseManager>();
        foreach (Type script in new[] { typeof(Cat), typeof(Mouse), typeof(Spider) })
        {
            GameObject creature = new GameObject(script.Name);
            creature.AddComponent<Rigidbody2D>();
            creature.AddComponent<Collider2D>();
        }
        GameObject.Find("Cat").AddComponent<Cat>();
        GameObject.Find("Mouse").AddComponent<Mouse>();
        GameObject.Find("Spider").AddComponent<Spider>();
        Scene.Run(8.1f);
        foreach (string line in new[] {
            "Error: Cat prefab or bed not assigned in CatManager.",
            "Warning: WebSpawner: Spider prefab could not be loaded from Resources!",
            "Error: MouseManager: Mouse prefab is not assigned.",
            "Error: MouseManager: Hole transform is not assigned.",
            "Error: AudioSource component not found on Cat!",
            "Error: Mouse: Cat object not found.",
            "Error: Mouse: Hole object not found.",
            "Error: AudioSource component not found on Mouse!",
            "Error: SpriteRenderer not found on Spider!",
            "Error: AudioSource component not found on Spider!",
            "Error: Egg object not found. Make sure there's a GameObject named 'Egg' in the scene." })
        {
            Assert.Contains(line, log.ToString());
        }
        Assert.Empty(GameObject.FindGameObjectsWithTag("Cat"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("Spider"));
    }

    /// <summary>
    /// Clones the template at (x, y) with its scale of 1.
    /// </summary>
    static GameObject Put(GameObject prefab, float x, float y)
    {
        return Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity);
    }

    // Puts a mouse on the cat; returns it, destroyed once caught.
    static GameObject Feed(GameObject cat)
    {
        // The mouse lands on the cat's centre and then gets 0.1 second, about 7 frames.
        GameObject mouse = Put(Playground.mousePrefab, cat.transform.position.x, cat.transform.position.y);
        Scene.Run(0.1f);
        return mouse;
    }

    static float Speed(GameObject creature)
    {
        return Vector2.Distance(creature.GetComponent<Rigidbody2D>().velocity, Vector2.zero);
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 0.1f, "at " + actual.x + ", " + actual.y);
    }

    int Count(string text)
    {
        // Splitting on the text gives one more piece than there are matches, so a log with two
        // matching lines splits into 3 pieces and counts 2.
        return log.ToString().Split(text).Length - 1;
    }
}
