// Plays the Unity host's part: builds the scenes, feeds keys and button clicks, runs frames, prints the board.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Tile.TileNumber;
using static Tile.TileType;

public static class Game
{
    // As Unity's Build Settings. Level 1's Lava tile is placed off the grid by hand; Tile.Start snaps it.
    public static void BuildList(bool smooth)
    {
        // Clearing first lets a test call this again, as the smooth test does after the
        // constructor's step-mode build, without doubling the scenes.
        SceneManager.buildList.Clear();
        // The order fixes the build indices: Home 0, Levels 1, Rules 2, then Level 1 at 3 and
        // Level 2 at 4, the numbers the tests load. Each menu scene holds only a SceneChanger,
        // whose sceneId is set after AddComponent has already run its Awake.
        foreach (var (name, sceneId) in new[] { ("Home", 1), ("Levels", 3), ("Rules", 0) })
        {
            SceneManager.buildList.Add((name, () => new GameObject("SceneChanger").AddComponent<SceneChanger>().sceneId = sceneId));
        }
        Level("Level 1", smooth, 1, new[] { (5, 1) }, (Desert, One, 0, 0), (Lava, Two, 3.4f, -0.3f), (Icy, One, 6, 0));
        Level("Level 2", smooth, 0, new[] { (1, 3), (2, 3) }, (Grassy, Two, 0, 0), (Icy, Two, 0, 3), (Desert, Five, 3, 3));
    }

    // The player starts on the first tile.
    private static void Level(string name, bool smooth, int playerX, (int x, int y)[] stars, params (Tile.TileType type, Tile.TileNumber number, float x, float y)[] tiles)
    {
        SceneManager.buildList.Add((name, () =>
        {
            new GameObject("SceneChanger").AddComponent<SceneChanger>();
            // Set runs after AddComponent, so these fields are in place after Awake but before
            // Start, which the next frame calls.
            Set(new GameObject("LevelManager").AddComponent<LevelManager>(), "amountOfStars", stars.Length);
            GameObject marker = new GameObject("SeaLevelMarker");
            marker.AddComponent<RectTransform>();
            // Each tile becomes a 3x3 box with nine child obstacles; for a tile at (3, 3), cell 0
            // lands at (2, 4), cell 4 on the centre and cell 8 at (4, 2).
            Tile[] made = tiles.Select(t =>
            {
                Tile tile = Box(t.type + " tile", t.x, t.y, 3, null).AddComponent<Tile>();
                (tile.type, tile.currentNumber, tile.gameObject.layer) = (t.type, t.number, LayerMask.NameToLayer("tile"));
                // Its obstacles are its 3x3 cells, row by row from the top left.
                Set(tile, "Obstacles", Enumerable.Range(0, 9).Select(i => Box("Obstacle", t.x + i % 3 - 1, t.y + 1 - i / 3, 1, tile.transform)).ToList());
                return tile;
            }).ToArray();
            foreach (var (x, y) in stars)
            {
                GameObject star = Box("Star", x, y, 1, null);
                star.tag = "Star";
                star.GetComponent<BoxCollider2D>().isTrigger = true;
            }
            GameObject player = Box("Player", playerX, 0, 1, null);
            Rigidbody2D body = player.AddComponent<Rigidbody2D>();
            MonoBehaviour movement = smooth ? player.AddComponent<SmoothMovement>() : player.AddComponent<PlayerMovement>();
            // Smooth mode gets the rigidbody and a speed of 5; step mode gets the first tile,
            // where the player stands, and an Image on the sea-level marker.
            Set(movement, smooth ? "playerObj" : "currentTile", smooth ? body : made[0]);
            Set(movement, smooth ? "playerSpeed" : "seaLevelMarker", smooth ? 5f : marker.AddComponent<Image>());
        }));
    }

    private static GameObject Box(string name, float x, float y, float size, Transform parent)
    {
        GameObject o = new GameObject(name);
        // Position is set before the parent so the world position is kept: the parent setter turns
        // it into an offset from the parent.
        o.transform.position = new Vector3(x, y, 0);
        o.transform.parent = parent;
        o.layer = parent is null ? 0 : LayerMask.NameToLayer("obstacle");
        o.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
        return o;
    }

    // Sets a serialized field, as Unity's scene loading does.
    private static void Set(object target, string field, object value)
    {
        // The field must be a non-public instance field declared on the target's own type;
        // otherwise GetField gives null and the SetValue call throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    public static void Main(string[] args)
    {
        BuildList(args.Contains("smooth"));
        SceneManager.LoadScene(0);
        Engine.Frame();
        Print();
        // The loop ends on a quit request or at the end of input.
        for (string line; !Application.quitRequested && (line = Console.ReadLine()?.Trim()) != null;)
        {
            // Enum.TryParse also accepts numeric text, so "3" would mean D; lines starting with a
            // digit are therefore not keys, while letters match case-insensitively, so w means W.
            bool isKey = Enum.TryParse(line, true, out KeyCode key) && !char.IsDigit(line[0]);
            MethodInfo button = typeof(SceneChanger).GetMethod(line, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (!isKey && button == null)
            {
                Console.WriteLine("Type w, a, s, d, r, escape or a SceneChanger button, e.g. NextScene.");
                continue;
            }
            if (isKey)
            {
                Input.Press(key);
            }
            button?.Invoke(SceneChanger.Instance, null);
            Enumerable.Range(0, 20).ToList().ForEach(_ => Engine.Frame());
            // For a button line, key holds a value that is not held, so this release does nothing.
            Input.Release(key);
            Print();
        }
    }

    private static void Print()
    {
        Console.WriteLine(SceneManager.GetActiveScene().name + (Time.timeScale == 0 ? " paused" : ""));
        var cells = Engine.Objects.Where(o => o.GetComponent<BoxCollider2D>() != null)
            .ToLookup(o => ((int)Mathf.Round(o.transform.position.x), (int)Mathf.Round(o.transform.position.y)));
        int[] xs = cells.Select(c => c.Key.Item1).ToArray(), ys = cells.Select(c => c.Key.Item2).ToArray();
        // With no colliders the defaults give 0 and 1, so no row is printed and xs.Min is never
        // reached on an empty array.
        for (int y = ys.DefaultIfEmpty().Max(); y >= ys.DefaultIfEmpty(1).Min(); y--)
        {
            // P player, * star, # active obstacle, . tile, blank where there is no tile.
            Console.WriteLine(string.Concat(Enumerable.Range(xs.Min(), xs.Max() - xs.Min() + 1).Select(x => cells[(x, y)]).Select(here =>
                here.Any(o => o.name == "Player") ? 'P' : here.Any(o => o.tag == "Star") ? '*'
                : here.Any(o => o.name == "Obstacle" && o.activeInHierarchy) ? '#' : here.Any() ? '.' : ' ')));
        }
    }
}
