// Stand-in behaviour the jobs rest on: Easy Save files across a reopen, a corrupt save throwing,
// UI button clicks honouring interactable, and Rewired's one-frame button-down edge.
using System;
using System.IO;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[Collection("Host")]
public class StandInTests
{
    static string NewSaveDir()
    {
        Host.Reset();
        Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
        return Host.PersistentDataPath;
    }

    [Fact]
    public void Es3ValuesSurviveReopenAfterSync()
    {
        NewSaveDir();
        ES3File file = new ES3File("GameProgress.ES3");
        file.Save("LVL_W1_L1", new[] { true, true });
        file.Save("name", "W1");
        file.Save("count", 3);
        file.Save("volume", 0.5f);
        file.Sync();

        ES3File reopened = new ES3File(new ES3Settings("GameProgress.ES3"));
        Assert.Equal(new[] { true, true }, reopened.Load<bool[]>("LVL_W1_L1"));
        Assert.Equal("W1", reopened.Load<string>("name"));
        Assert.Equal(3, reopened.Load<int>("count"));
        Assert.Equal(0.5f, reopened.Load<float>("volume"));
        Assert.Equal(4, reopened.GetKeys().Length);
        Assert.True(ES3.KeyExists("name", reopened.settings));
    }

    [Fact]
    public void Es3UnreadableFileThrows()
    {
        string dir = NewSaveDir();
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "Settings.ES3"), "\u0001not a save");
        Assert.ThrowsAny<Exception>(() => new ES3File("Settings.ES3"));
    }

    [Fact]
    public void ButtonClickInvokesOnClickOnlyWhenInteractable()
    {
        Host.Reset();
        GameObject go = new GameObject("Play", typeof(RectTransform));
        Button button = go.AddComponent<Button>();
        int clicks = 0;
        button.onClick.AddListener(() => clicks++);

        StubEvents.PointerClick(go);
        Assert.Equal(1, clicks);

        button.interactable = false;
        StubEvents.PointerClick(go);
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void RewiredButtonDownLastsOneFrame()
    {
        Host.Reset();
        Player player = ReInput.players.GetPlayer(0);
        StubInput.Press(4);
        Host.RunFrame();
        Assert.True(player.GetButtonDown(4));
        Host.RunFrame();
        Assert.False(player.GetButtonDown(4));
        Assert.True(player.GetButton(4));
        StubInput.Release(4);
        Host.RunFrame();
        Assert.True(player.GetButtonUp(4));
        Assert.False(player.GetButton(4));
    }
}
