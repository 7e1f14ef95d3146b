using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh engine with the host's scenes and its own persistent-data folder, recording what the host would print.</summary>
public sealed class Game
{
    public readonly List<string> log = new List<string>();

    public Game(string scene)
    {
        EngineLoop.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        EngineLoop.Log += log.Add;
        Scenes.Register();
        SceneManager.LoadScene(scene);
        Program.Frame();
    }

    public void Wait(float seconds) => Program.Wait(seconds);

    public void Tap() => Program.Tap();

    public T Page<T>() where T : UIMgr => (T)Program.Page();
}
