// The scene that the scripts expect, built in code as the engine's editor would have laid it out.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GameScene
{
    /// <summary>Empties the engine's scene and builds the game's, saving into saveFolder.</summary>
    public static GameManager Build(string saveFolder)
    {
        // Resetting first means a second Build starts from an empty scene. No quit request,
        // drawing, sound or error is left over.
        Host.Reset();
        Host.SetScreen(900, 1600);
        Host.SetSaveFolder(saveFolder);

        // Made first so that its OnGUI draws first; filled while inactive so that Awake sees it all.
        GameObject managerObject = new GameObject("GameManager");
        managerObject.SetActive(false);
        GameManager manager = managerObject.AddComponent<GameManager>();
        managerObject.AddComponent<AudioSource>();
        managerObject.AddComponent<AudioSource>();

        GameObject holder = new GameObject("Prefabs");
        // Everything parented under this inactive holder is inactive in the hierarchy. The host's
        // frame therefore gives none of it Start, Update or OnGUI, and its colliders take no part
        // in physics.
        holder.SetActive(false);

        GameObject brick = Prefab(holder, "Brick", "Brick", true);
        brick.AddComponent<gach>();
        brick.AddComponent<BoxCollider>();
        GameObject wall = Prefab(holder, "Wall", "Wall", true);
        // A height of 4 gives the wall prefab a box reaching 2 units above and below its centre at
        // unit scale.
        wall.AddComponent<BoxCollider>().size = new Vector3(1f, 4f, 1f);
        GameObject angled = Prefab(holder, "Angled Brick", "B2", true);
        angled.AddComponent<gach>();
        angled.AddComponent<BoxCollider>();
        GameObject box = Prefab(holder, "Box", "Box", false);
        SphereCollider boxCollider = box.AddComponent<SphereCollider>();
        boxCollider.radius = 0.5f;
        // A trigger sphere is never pushed out of anything, and its overlaps arrive as
        // OnTriggerEnter rather than OnCollisionEnter.
        boxCollider.isTrigger = true;
        // The nulls hold places in the list, so later entries keep their indices: the wall prefab
        // stays at 6, the angled brick at 7 and the Credits panel at 13.
        manager.Abc = new List<GameObject>
        {
            new GameObject("Field"), box, Prefab(holder, "Menu Panel", "Untagged", false), brick, null, null, wall, angled,
            Prefab(holder, "Menu Backdrop", "Untagged", false), Inactive("Help"), null, Inactive("Play Panel"),
            Prefab(holder, "Bar Preview", "Untagged", true), Inactive("Credits")
        };

        GameObject floor = Prefab(holder, "Floor", "Untagged", false);
        // The side walls stand at x ±8.5 and are one unit wide, so their inner faces are at x ±8.
        // At 34 long around z -5, they run from z -22 to 12, past both the top wall at 11.5 and
        // the bottom one at -21.
        Wall(floor, "Doc", new Vector3(-8.5f, 0.5f, -5f), new Vector3(1f, 2f, 34f), false);
        Wall(floor, "Doc", new Vector3(8.5f, 0.5f, -5f), new Vector3(1f, 2f, 34f), false);
        Wall(floor, "Ngang", new Vector3(0f, 0.5f, 11.5f), new Vector3(18f, 2f, 1f), false);
        // Only the bottom wall is a trigger. A ball is not pushed back from it but passes into it,
        // and both objects get OnTriggerEnter.
        Wall(floor, "DU", new Vector3(0f, 0.5f, -21f), new Vector3(18f, 2f, 1f), true);
        manager.Floor = new List<GameObject> { null, floor };

        GameObject bar = Prefab(holder, "Bar", "T", false);
        // Show reports this x scale as the bar's length, so a fresh bar reads "length 3".
        bar.transform.localScale = new Vector3(3f, 0.5f, 0.5f);
        bar.AddComponent<BoxCollider>();
        UserPlayer player = bar.AddComponent<UserPlayer>();
        player.hanChe = 6;
        player.img = new[] { Sprite(bar), Sprite(bar), Sprite(bar) };
        manager.Players = new List<GameObject> { bar };

        manager.BallO = new List<GameObject> { Ball(holder, "Marked Ball"), Ball(holder, "Ball") };
        manager.DeathPartical = Prefab(holder, "Death Particle", "Untagged", false);
        manager.sprites = Enumerable.Range(0, 9).Select(i => new Sprite { name = "sprite " + i }).ToArray();
        manager.gColor = Enumerable.Range(0, 7).Select(i => new Sprite { name = "colour " + i }).ToArray();
        // The stub audio source records a clip by its name, so these names are what Screen lists
        // after "sounds:".
        manager.aud = new[] { "brick", "wall", "bar", "ball lost", "box", "start" }.Select(n => new AudioClip { name = n }).ToArray();
        // GetStyle finds a style only by one of these names; any other name gives null.
        manager.skin = new GUISkin { customStyles = "b c d e f g h i l m n".Split(' ').Select(n => new GUIStyle(n)).ToArray() };
        manager.balls = new List<BallControl>();
        managerObject.SetActive(true);

        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(0f, 20f, 0f);
        // Turning 90 degrees about x points the camera straight down at the field, which is the
        // view the stub camera's projection assumes.
        cameraObject.transform.rotation = Quaternion.Euler(new Vector3(90f, 0f, 0f));
        Camera camera = cameraObject.AddComponent<Camera>();
        // The screen is 1600 pixels high and the orthographic size is 20, so one world unit is 40
        // pixels. The view then spans z -20 to 20 and x -11.25 to 11.25, which puts the bottom
        // wall at -21 off screen; world (0, 0) lands at the screen centre (450, 800).
        camera.orthographicSize = 20f;
        cameraObject.AddComponent<CallAdmobVS>().GameCamera = camera;
        return manager;
    }

    /// <summary>
    /// Makes a named, tagged object under the inactive holder. With withSprite it also gets a child
    /// object carrying a SpriteRenderer.
    /// </summary>
    static GameObject Prefab(GameObject holder, string name, string tag, bool withSprite)
    {
        GameObject prefab = new GameObject(name);
        prefab.tag = tag;
        prefab.transform.parent = holder.transform;
        if (withSprite) Sprite(prefab);
        return prefab;
    }

    static GameObject Inactive(string name)
    {
        GameObject panel = new GameObject(name);
        panel.SetActive(false);
        return panel;
    }

    static SpriteRenderer Sprite(GameObject parent)
    {
        GameObject child = new GameObject("Sprite");
        child.transform.parent = parent.transform;
        return child.AddComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Each wall is named after its tag and parented to the floor prefab. While that prefab sits
    /// under the holder, the wall is inactive and takes no part in physics.
    /// </summary>
    static void Wall(GameObject floor, string tag, Vector3 position, Vector3 scale, bool trigger)
    {
        GameObject wall = new GameObject(tag);
        wall.tag = tag;
        wall.transform.position = position;
        wall.transform.localScale = scale;
        wall.transform.parent = floor.transform;
        wall.AddComponent<BoxCollider>().isTrigger = trigger;
    }

    /// <summary>
    /// A ball is a solid sphere of radius 0.4, so the host pushes it out of non-trigger boxes. Its
    /// hinh field gets the SpriteRenderer on its own child.
    /// </summary>
    static GameObject Ball(GameObject holder, string name)
    {
        GameObject ball = Prefab(holder, name, "Untagged", false);
        ball.AddComponent<BallControl>().hinh = Sprite(ball);
        ball.AddComponent<SphereCollider>().radius = 0.4f;
        return ball;
    }
}
