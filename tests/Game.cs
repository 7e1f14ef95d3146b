using System;
using System.Collections.Generic;
using System.IO;
using CC;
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
        // A new install: no player data or settings from another test.
        GC.current = new CC.PlayerData();
        GC.option = new CC.OptionData();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        EngineLoop.Log += log.Add;
        Scenes.Register();
        SceneManager.LoadScene(scene);
        Program.Frame();
    }

    /// <summary>A new run started from the title, as the player starts one, on the defence page.</summary>
    public static Game NewRun(CC.MawangKey eMawang = CC.MawangKey.eMWTest)
    {
        var game = new Game("1_Title");
        var title = game.Page<pageTitle>();
        game.Wait(0.1f);
        title.OnClickNewGame();
        title.SelectMawang(eMawang);
        title.SelectLevel(1);
        game.Wait(3f);
        return game;
    }

    /// <summary>
    /// A new run offered the gold option alone; the player takes it and ends the options, so the
    /// tree (with row 0 as given) is laid out by the reloaded page.
    /// </summary>
    public static Game ToTree(params TaskKey[] arrRow0)
    {
        var game = NewRun();
        for (int x = 0; x < arrRow0.Length; x++)
            GC.current.eTaskTree[x, 0] = arrRow0[x];
        pageDefence.obj.InitStartOptionEvnet(new List<StartOptionData> { BData.GetStartOption(EventKey.eStartOptionGold) });
        pageDefence.obj.listEventItem[0].OnClick();
        game.Wait(1f);
        pageDefence.obj.listEventItem[0].OnClick();
        game.Wait(4f);
        return game;
    }

    public void NoError() => Assert.DoesNotContain(log, l => l.StartsWith("error"));

    public void Wait(float seconds) => Program.Wait(seconds);

    public void Tap() => Program.Tap();

    public T Page<T>() where T : UIMgr => (T)Program.Page();
}
