/*
 * Builds the room, the creature prefabs and their managers, fills the room and runs it. Build
 * makes the camera and the tagged landmarks in the scene, and makes the cat, mouse and spider
 * templates as assets outside it. It fills their sprite and clip fields, registers the spider with
 * Resources under "Spider" and hands the cat and mouse templates to the two managers. Populate
 * then clones the templates into the room, so Build has to run first.
 */
using UnityEngine;

/// <summary>
/// The start: builds the room that the scripts look for, puts a cat, mice and a spider in it, runs it
/// for the scene seconds given (60 when none is) and prints its log.
/// </summary>
public static class Playground
{
    /// <summary>
    /// These fields are null until Build has run, and Populate and the tests clone from them.
    /// </summary>
    public static GameObject catPrefab; // Prefabs, kept out of the running scene
    public static GameObject mousePrefab;
    public static GameObject spiderPrefab;

    public static void Main(string[] args)
    {
        Build();
        Populate();
        // The first argument gives scene seconds, so "10" means 640 frames of 1/64 second;
        // float.Parse reads it in the current culture.
        Scene.Run(args.Length > 0 ? float.Parse(args[0]) : 60f);
    }

    // The room and the prefabs, inside a view of 17.8 by 10 units around the camera.
    public static void Build()
    {
        // Camera.main finds this camera by its MainCamera tag. With size 5 and aspect 16/9 the
        // view spans about x -8.89 to 8.89 and y -5 to 5.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        GameObject bed = Place("Bed", "Bed", -6, -3, 1f);
        // With radius 0, Place adds no collider, so the hole, like Web below, never takes part in
        // an overlap.
        GameObject hole = Place("Mouse Hole", "Hole", 7, -3.5f, 0f);
        Place("Cheese", "Cheese", 5, 3, 0.5f);
        Place("Egg", "Untagged", -6, 3, 0.5f);
        Place("Web", "Untagged", 0, 4, 0f).AddComponent<WebSpawner>();
        Place("Web (1)", "Untagged", -2, -4, 0.5f);
        Place("Web (2)", "Untagged", 2, -4, 0.5f);

        // A collider reaches its radius times localScale.x, so the cat's 2 becomes 0.6 at the 0.3
        // scale that Populate gives its clone.
        catPrefab = Creature<Cat>("Cat", 2f);
        Cat cat = catPrefab.GetComponent<Cat>();
        cat.zzzPrefab = Sprite("Zzz");
        cat.agitatedPrefab = Sprite("Agitated");
        cat.increaseClip = new AudioClip("increase", 1f);
        cat.sleepClip = new AudioClip("sleep", 1f);

        mousePrefab = Creature<Mouse>("Mouse", 0.3f);
        Mouse mouse = mousePrefab.GetComponent<Mouse>();
        mouse.exclamationPrefab = Sprite("Exclamation");
        mouse.yumPrefab = Sprite("Yum");
        mouse.screamClip = new AudioClip("scream", 1f);
        mouse.chewClip = new AudioClip("chew", 1f);

        spiderPrefab = Creature<Spider>("Spider", 0.3f);
        Spider spider = spiderPrefab.GetComponent<Spider>();
        spider.plusOnePrefab = Sprite("PlusOne");
        spider.rustleClip = new AudioClip("rustle", 1f);
        spider.spinClip = new AudioClip("spin", 1f);
        Resources.Add("Spider", spiderPrefab);

        CatManager catManager = new GameObject("Cat Manager").AddComponent<CatManager>();
        catManager.catPrefab = catPrefab;
        catManager.bed = bed;
        MouseManager mouseManager = new GameObject("Mouse Manager").AddComponent<MouseManager>();
        mouseManager.mousePrefab = mousePrefab;
        mouseManager.holeTransform = hole.transform;
    }

    // One cat at scale 0.3, three mice and one spider.
    public static void Populate()
    {
        Object.Instantiate(catPrefab, new Vector3(-2, 0, 0), Quaternion.identity).transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
        for (int i = 0; i < 3; i++)
        {
            // i = 0, 1, 2 places the mice along y 4 at x -6, 0 and 6.
            Object.Instantiate(mousePrefab, new Vector3(-6 + 6 * i, 4, 0), Quaternion.identity);
        }
        Object.Instantiate(spiderPrefab, new Vector3(4, -1, 0), Quaternion.identity);
    }

    static GameObject Place(string name, string tag, float x, float y, float radius)
    {
        GameObject thing = new GameObject(name) { tag = tag };
        thing.transform.position = new Vector3(x, y, 0);
        if (radius > 0)
        {
            thing.AddComponent<Collider2D>().radius = radius;
        }
        return thing;
    }

    /// <summary>
    /// The template is an asset whose name and tag are both the given word, so its clones are
    /// named, for example, "Cat(Clone)", the name their AudioSource writes in each play line.
    /// </summary>
    static GameObject Creature<T>(string tag, float radius) where T : Component
    {
        GameObject creature = new GameObject(tag, true) { tag = tag };
        creature.AddComponent<T>();
        creature.AddComponent<Rigidbody2D>();
        creature.AddComponent<Collider2D>().radius = radius;
        creature.AddComponent<AudioSource>();
        creature.AddComponent<SpriteRenderer>();
        return creature;
    }

    // A blank placeholder sprite.
    static GameObject Sprite(string name)
    {
        // Because this is an asset, only its clones, such as "Zzz(Clone)", enter the scene.
        GameObject sprite = new GameObject(name, true);
        sprite.AddComponent<SpriteRenderer>();
        return sprite;
    }
}
