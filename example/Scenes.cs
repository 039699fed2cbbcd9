/*
 * Sets the app's version, identifier and a 1080×1920 full-screen resolution, names layers 8 to 11,
 * and registers a builder for each of the two scenes. Each builder records its scene name in
 * current, which Program.Status reports.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The project's settings and its scenes, built in code as Unity would load them from the scene files.
public static partial class Scenes
{
    public static string current;

    public static void Register()
    {
        Application.version = "1.0.0";
        Application.identifier = "com.example.ballgame";
        Screen.SetResolution(1080, 1920, true);
        // GameScene puts every agent part on layer 8 and the obstacle prefab on layer 9.
        LayerMask.layerNames[8] = "Player";
        LayerMask.layerNames[9] = "Obstacle";
        LayerMask.layerNames[10] = "InHole";
        LayerMask.layerNames[11] = "HoleObstacle";
        SceneManager.Register("Splash", () => { current = "Splash"; Splash(); });
        SceneManager.Register("Game", () => { current = "Game"; Game(); });
    }

    static void Splash()
    {
        var transmission = new GameObject("SceneTransmission").AddComponent<SceneTransmission>();
        transmission.adminIndicator = new GameObject("AdminIndicator", typeof(SpriteRenderer));
        transmission.adminIndicator.SetActive(false);
        var canvas = new GameObject("Canvas", typeof(RectTransform)).transform;
        // Both splash buttons call their SceneTransmission handler with no argument.
        foreach (var (name, handler) in new[] { ("btn_threeTap", "OnThreeTapButton"), ("btn_oneTap", "OnOneTapButton") })
        {
            var button = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button));
            button.transform.SetParent(canvas, false);
            button.GetComponent<Button>().onClick.AddPersistentListener(transmission, handler);
        }
    }
}
