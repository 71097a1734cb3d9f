// Part of the plain stand-in for the Unity engine: scenes, built by the host's build list.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement;

public record struct Scene(int buildIndex, string name);

// The host fills the build list, as Unity's Build Settings; a load waits for the next frame.
public static class SceneManager
{
    public static readonly List<(string name, Action build)> buildList = new();
    private static int active = -1, queued = -1;

    public static int sceneCountInBuildSettings => buildList.Count;
    public static Scene GetActiveScene() => new(active, buildList[active].name);
    public static void LoadScene(int sceneBuildIndex) => queued = sceneBuildIndex;
    public static void LoadScene(string sceneName) => queued = buildList.FindIndex(scene => scene.name == sceneName);

    internal static void LoadQueued()
    {
        if (queued >= 0)
        {
            Engine.objects.ToList().ForEach(Object.Destroy);
            (active, queued) = (queued, -1);
            buildList[active].build();
        }
    }
}
