/*
 * Drives Level 1 and Level 2 through the stub engine as the host does, checking positions, tile
 * numbers, obstacle patterns, scene indices and the time scale. Each test starts from a
 * constructor that resets timeScale and rebuilds the step-mode build list, then loads a level with
 * Load, which queues the scene and runs one frame. Step holds each key for 20 frames and returns
 * whatever was written to the console meanwhile, so the tests can match log text. The engine's
 * objects, input and scenes are static, so parallel test runs are turned off.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Tile.TileNumber;
using static UnityEngine.KeyCode;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    public GameTests()
    {
        Time.timeScale = 1;
        Game.BuildList(false);
    }

    private static int Scene => SceneManager.GetActiveScene().buildIndex;
    private static Vector3 Player => Find<Transform>("Player").position;
    private static Tile TileOf(string type) => Find<Tile>(type + " tile");
    private static T Find<T>(string name) => Engine.Objects.First(o => o.name == name).GetComponent<T>();
    /// <summary>
    /// Children come in creation order, so the string reads the 3x3 obstacles row by row from the
    /// top left, '#' for active and '.' for inactive.
    /// </summary>
    private static string Pattern(Tile tile) => string.Concat(Engine.Objects.Where(o => o.transform.parent == tile.transform).Select(o => o.activeInHierarchy ? '#' : '.'));

    private static void Frames(int count) => Enumerable.Range(0, count).ToList().ForEach(_ => Engine.Frame());
    private static void Load(int scene) => Click(_ => SceneManager.LoadScene(scene));

    private static int Click(Action<SceneChanger> button)
    {
        button(SceneChanger.Instance);
        Engine.Frame();
        return Scene;
    }

    // Presses each key for 20 frames; returns what was logged.
    private static string Step(params KeyCode[] keys)
    {
        TextWriter stdout = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        foreach (var key in keys)
        {
            Input.Press(key);
            Frames(20);
            Input.Release(key);
        }
        Console.SetOut(stdout);
        return log.ToString();
    }

    [Fact]
    public void StepMovesOneCellUnlessBlocked()
    {
        Load(3);
        int moves = 0;
        Find<PlayerMovement>("Player").OnMoveMade += () => moves++;
        // Moving left from x = 1 is refused and logged, the player stays put and no move is
        // counted.
        Assert.Contains("obstacle", Step(A));
        Assert.Equal(new Vector3(1, 0, 0), Player);
        Assert.DoesNotContain("The tile is not there", Step(W));
        Assert.Equal(new Vector3(1, 1, 0), Player);
        Assert.Contains("The tile is not there", Step(W));
        Assert.Equal(new Vector3(1, 1, 0), Player);
        // Of the three steps only the first W moved the player, from (1, 0) to (1, 1).
        Assert.Equal(1, moves);
    }

    [Fact]
    public void LeavingATileChangesItAndRaisesTheSea()
    {
        Load(3);
        Tile desert = TileOf("Desert");
        RectTransform marker = Find<RectTransform>("SeaLevelMarker");
        Step(D);
        Assert.Equal(Two, desert.currentNumber);
        Assert.Equal("#.......#", Pattern(desert));
        Assert.Equal(5, marker.anchoredPosition.y);
        Step(D);
        Assert.Equal(Two, TileOf("Lava").currentNumber);
        Assert.Equal(5, marker.anchoredPosition.y);
    }

    [Fact]
    public void TilesChangeByTypeAndLeaveTheirRange()
    {
        Load(3);
        Tile desert = TileOf("Desert"), lava = TileOf("Lava"), icy = TileOf("Icy");
        // Start has already snapped the Lava tile that Level 1 places at (3.4, -0.3).
        Assert.Equal(new Vector3(3, 0, 1), lava.transform.position);
        desert.OnPlayerLeave();
        lava.OnPlayerLeave();
        icy.OnPlayerLeave();
        Assert.Equal((Two, Five), (desert.currentNumber, lava.currentNumber));
        // The Icy tile is destroyed on leaving, yet its C# object still answers IsAccessible.
        Assert.True(icy == null);
        Assert.False(icy.IsAccessible());
        Load(4);
        Tile grassy = TileOf("Grassy"), icyTwo = TileOf("Icy");
        grassy.OnPlayerLeave();
        icyTwo.OnPlayerLeave();
        Assert.Equal((Two, One), (grassy.currentNumber, icyTwo.currentNumber));
    }

    [Fact]
    public void TheLastStarEndsTheLevel()
    {
        Load(3);
        Step(D, D, D, D, W);
        Assert.Equal(4, Scene);
        Step(W, W, W, D);
        Assert.Equal(4, Scene);
        // Level 1's only star led to scene 4; there the first of two stars is taken, one remains,
        // and the scene stays 4 until the last.
        Assert.Single(Engine.Objects, o => o.tag == "Star");
        Step(D);
        Assert.Equal(0, Scene);
    }

    [Fact]
    public void KeysAndButtonsChangeScenes()
    {
        Load(3);
        LevelManager first = LevelManager.Instance;
        Step(R);
        Assert.Equal(3, Scene);
        // The reload destroyed the old LevelManager, and the new one took over Instance.
        Assert.True(first == null);
        Assert.Same(Find<LevelManager>("LevelManager"), LevelManager.Instance);
        Step(Escape);
        Assert.Equal(0, Scene);
        Assert.Equal(1, Click(s => s.NextScene()));
        Assert.Equal(2, Click(s => s.RulesScene()));
        Assert.Equal(0, Click(s => s.BacktoHomeScreen()));
        Load(3);
        Click(s => s.PauseGame());
        Assert.Equal(3, Click(s => s.RestartGame()));
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0, Click(s => s.QuitGame()));
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void PauseFreezesAStep()
    {
        Load(3);
        Click(s => s.UpdateSceneStatus());
        Step(D);
        Assert.Equal(0, Time.timeScale);
        // With time paused the step has not moved the player; after resuming, 20 frames finish it
        // at x = 2 although D is no longer held.
        Assert.Equal(new Vector3(1, 0, 0), Player);
        Click(s => s.ResumeGame());
        Frames(20);
        Assert.Equal(new Vector3(2, 0, 0), Player);
    }

    [Fact]
    public void SmoothMovementFollowsTheAxes()
    {
        Game.BuildList(true);
        Load(3);
        Rigidbody2D body = Find<Rigidbody2D>("Player");
        Input.Press(D);
        Frames(20);
        // The velocity approaches the playerSpeed of 5 set in Game.Level, and drops back near 0
        // once D is released.
        Assert.InRange(body.velocity.x, 4.9f, 5);
        Assert.True(Player.x > 2);
        Input.Release(D);
        Frames(20);
        Assert.InRange(body.velocity.x, 0, 0.1f);
    }
}
