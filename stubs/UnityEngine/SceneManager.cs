// Stand-in for Unity's scene loading: the host registers each scene's builder by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public static class SceneManager
{
    public static readonly Dictionary<string, Action> scenes = new();

    public static void LoadScene(string sceneName) => Engine.Load(scenes[sceneName]);
}
