/*
 * Resets saved prefs and the game's static flags, then loads a scene and runs one frame. It also
 * offers shortcuts to find, click and type into scene objects by name, and to capture console
 * output. Tests call Load first. Level and Player read GameManager.instance, so they only work
 * after a scene that creates it has loaded.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads the example's scenes on the stand-in engine, each time with fresh saved settings and statics.
public static class Harness
{
    static bool registered;

    public static void Load(string scene, bool admin = false)
    {
        // Scene registration happens only on the first load in the process; later loads reuse it.
        if (!registered) Scenes.Register();
        registered = true;
        PlayerPrefs.DeleteAll();
        // Admin rights are set after DeleteAll so the wipe cannot erase them.
        if (admin) SaveLoadManager.setAdminRights(55);
        GameManager.isRunning = false;
        BuildManager.serverCSVs = null;
        Input.SetTouch(false, Vector3.zero);
        SceneManager.LoadScene(scene);
        // One step of the player loop runs before returning, so tests see the scene after its
        // first frame.
        PlayerLoop.Step();
    }

    public static LevelGenerator Level => GameManager.instance.levelGenerator;
    public static AgentController Player => Level.agentControllers[0];
    public static GameObject Find(string name) => Program.Find(name);
    public static T Find<T>(string name) => Program.Find(name).GetComponent<T>();
    public static void Click(string name) => Program.Click(Program.Find(name));

    public static void Type(string name, string text) => Program.Type(Program.Find(name), text);

    // What the code writes (Debug.Log, OpenURL, the stand-ins) while it runs.
    public static string Output(Action action)
    {
        var before = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try { action(); }
        finally { Console.SetOut(before); }
        // Console.Out is restored in finally, so a throwing action still leaves the console as it
        // was and the exception propagates.
        return writer.ToString();
    }
}
