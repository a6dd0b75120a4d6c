// The tests' shared set-up and input: the app started through the start's own scene building on a
// save folder of its own, the start's input script, Rewired actions and UI clicks followed by
// frames, finding objects, and frames run until a condition holds.
using System;
using System.Collections.Generic;
using System.IO;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

internal static class TestApp
{
    // ----------------------------------------------------------------------
    public static AppManager App => AppManager.Instance;

    /// <summary>The start's input script of the app last booted.</summary>
    public static Start.Script Script { get; private set; }

    /// <summary>A new, empty save folder under the temp folder.</summary>
    public static string NewSaveDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Starts the app on the save folder through the start's scene building (the intro opens the first level or the menu), with a new input script, and runs the frames.</summary>
    public static void Boot(string saveDir, bool mobile = false, bool dev = false, int frames = 120)
    {
        Host.Reset();
        Host.PersistentDataPath = saveDir;
        Host.SetPlatform(mobile ? RuntimePlatform.Android : RuntimePlatform.WindowsPlayer, mobile, dev);
        Start.Scenes.Register();
        SceneManager.LoadScene(0);
        Script = new Start.Script();
        Run("frames " + frames);
    }

    /// <summary>Runs frames until the condition holds (checked before each frame and after the last), at most maxFrames; returns the frames run.</summary>
    public static int RunUntil(Func<bool> condition, int maxFrames)
    {
        int frames = 0;
        while (!condition() && frames < maxFrames)
        {
            Host.RunFrame();
            frames++;
        }
        return frames;
    }

    // ----------------------------------------------------------------------
    /// <summary>Runs lines of the start's input script.</summary>
    public static void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Script.Run(line);
        }
    }

    /// <summary>Presses a Rewired action for one frame, then runs the frames.</summary>
    public static void Press(int action, int frames = 60)
    {
        StubInput.Press(action);
        Host.RunFrame();
        StubInput.Release(action);
        Run("frames " + frames);
    }

    /// <summary>Holds a Rewired axis at the value for one frame, then runs the frames.</summary>
    public static void Move(int axis, float value, int frames = 20)
    {
        StubInput.SetAxis(axis, value);
        Host.RunFrame();
        StubInput.SetAxis(axis, 0f);
        Run("frames " + frames);
    }

    /// <summary>Clicks the named UI object, then runs the frames.</summary>
    public static void Click(string name, int frames = 120)
    {
        StubEvents.PointerClick(Host.Find(name));
        Run("frames " + frames);
    }

    // ----------------------------------------------------------------------
    public static bool Active(string name) => Host.Find(name) != null && Host.Find(name).activeInHierarchy;
    public static string Text(string name) => Host.Find(name).GetComponent<TMP_Text>().text;

    /// <summary>The components of the type on the named object's children, in order.</summary>
    public static T[] Children<T>(string parent) where T : Component
    {
        List<T> found = new List<T>();
        Transform t = Host.Find(parent).transform;
        for (int i = 0; i < t.childCount; i++)
        {
            T c = t.GetChild(i).GetComponent<T>();
            if (c != null)
            {
                found.Add(c);
            }
        }
        return found.ToArray();
    }
}
