/*
 * Drives the admin level editor the way a user would. Each test loads the Game scene with admin
 * rights, types into named input fields, clicks buttons and steps frames. It then asserts on
 * BuildManager, TestManager, GameManager and the scene's objects. Bm, Tm and Txt are looked up
 * again on every use, so after each H.Load they refer to the newly loaded scene. Until covers work
 * that finishes over several frames, such as generating sections or downloading them from a local
 * HTTP server started by the last test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using H = Harness;

public class EditorTests
{
    /// <summary>
    /// Expression-bodied, so Find runs on every access; a reference cached before H.Load would
    /// point at the previous scene's object.
    /// </summary>
    static BuildManager Bm => H.Find<BuildManager>("BuildManager");
    static TestManager Tm => GameManager.instance.testManager;
    static string Txt(string input) => H.Find<InputField>(input).text;

    /// <summary>
    /// Each round checks done first, fails once 10 s of wall-clock time have passed, then sleeps 10
    /// ms and steps one frame. The sleep gives outside work, such as the python server, real time
    /// to progress. The frame step lets in-game coroutines notice the result.
    /// </summary>
    static void Until(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.ElapsedMilliseconds < 10000, "timed out");
            Thread.Sleep(10);
            PlayerLoop.Step();
        }
    }

    [Fact]
    public void GenerateBuildsTheConfigSectionsWithOnePreviewPerBlockAndNonAdminsLoseTheEditor()
    {
        H.Load("Game", admin: true);
        // Section names come before the first bar, and a name may repeat. Each occurrence becomes
        // its own block: 014 listed twice gives two blocks named 014.
        H.Type("inp_config", "010,014,014|-1|3");
        H.Click("btn_generate");
        PlayerLoop.Step();
        var names = H.Level.blocks.Select(b => b.csvName).OrderBy(n => n).ToArray();
        Assert.Equal(new[] { "010", "014", "014" }, names);
        // Each child of Preview carries one Text with a block's name. Comparing the sorted lists
        // checks that there is exactly one preview per block, in any order.
        var preview = H.Find("Preview").transform.Cast<Transform>().Select(t => t.GetComponentInChildren<Text>().text);
        Assert.Equal(names, preview.OrderBy(n => n));
        // Loading again without admin must leave neither the admin UI nor the BuildManager in the
        // scene.
        H.Load("Game");
        Assert.Null(GameObject.Find("AdminParent"));
        Assert.Null(GameObject.Find("BuildManager"));
    }

    [Fact]
    public void EditorInputsFallBackOnEmptyZeroNegativeAndBadEntriesAndArrowsStopAt0And50()
    {
        H.Load("Game", admin: true);
        var cam = GameManager.instance.cameraController;
        // Each row holds an input name, a valid entry, a reader for the setting, the value the
        // entry should produce, and the default restored by a bad entry. Speed and size are the
        // typed percent divided by 100 (50 → 0.5, 75 → 0.75), and the rotation limit is divided by
        // 10 (25 → 2.5).
        foreach (var (input, good, read, value, fallback) in new (string, string, Func<float>, float, float)[]
        {
            ("inp_cameraDist", "30", () => cam.cameraDistance, 30, 20),
            ("inp_speed", "50", () => Tm.playerSpeed, 0.5f, 0.3f),
            ("inp_rotationLimit", "25", () => Tm.rotationLimit, 2.5f, 4),
            ("inp_size", "75", () => Tm.initialAgentSize, 0.75f, 0.5f),
        })
            foreach (var bad in new[] { "", "0", "-3" })
            {
                H.Type(input, good);
                // A non-numeric entry is ignored, so the value from the good entry survives. An
                // empty, zero or negative entry instead resets the setting to its fallback and
                // empties the field.
                H.Type(input, "x");
                Assert.Equal(value, read(), 3);
                H.Type(input, bad);
                Assert.Equal(fallback, read(), 3);
                Assert.Equal("", Txt(input));
            }
        H.Type("inp_bots", "5");
        H.Type("inp_bots", "x");
        // As above, "x" keeps the previous count of 5, while the negative count restores the
        // default of 8.
        Assert.Equal(5, Bm.botCount);
        H.Type("inp_bots", "-2");
        Assert.Equal(8, Bm.botCount);
        var border = H.Find("Border").transform;
        // A height of 0 hides the border; a negative height shows it again at the default height
        // of 16.
        H.Type("inp_borderHeight", "0");
        Assert.False(border.gameObject.activeSelf);
        H.Type("inp_borderHeight", "-1");
        Assert.True(border.gameObject.activeSelf);
        Assert.Equal(16, border.localScale.y);
        // For the level-up count, "x" counts as bad as well, unlike the inputs above. Every bad
        // entry leaves one level row and one size text. A bad mass shows and stores 1, and a bad
        // expansion stores 1.
        foreach (var bad in new[] { "", "0", "-1", "x" })
        {
            H.Type("inp_levelUps", "3");
            H.Type("inp_levelUps", bad);
            Assert.Single(GameManager.instance.levelUpConfig);
            Assert.Single(Bm.agentSizeTexts);
            H.Type("LevelRows/0/mass", "4");
            H.Type("LevelRows/0/mass", bad);
            Assert.Equal("1", Txt("LevelRows/0/mass"));
            Assert.Equal(1, GameManager.instance.levelUpConfig[0].mass);
            H.Type("LevelRows/0/expansion", "4");
            H.Type("LevelRows/0/expansion", bad);
            Assert.Equal(1, GameManager.instance.levelUpConfig[0].expansion);
            PlayerLoop.Step();
        }
        // The click counts are more than enough to reach each end, so the results prove that
        // enlargement is clamped to 0 and 50 and that the label follows.
        for (int i = 0; i < 5; i++) H.Click("btn_arrowLeft");
        Assert.Equal(0, Bm.enlargement);
        for (int i = 0; i < 60; i++) H.Click("btn_arrowRight");
        Assert.Equal(50, Bm.enlargement);
        Assert.Equal("50", H.Find<Text>("txt_enlargement").text);
    }

    [Fact]
    public void SaveThenApplyRestoresCameraLightBorderSpeedSizeRotationLimitAndLevelRows()
    {
        H.Load("Game", admin: true);
        // Types v[i] into the i-th of the nine inputs in this fixed order, then steps one frame; v
        // must have at least nine entries.
        void Set(params string[] v)
        {
            var names = new[] { "inp_cameraDist", "inp_cameraAngle", "inp_lightX", "inp_lightY", "inp_borderHeight", "inp_speed", "inp_size", "inp_rotationLimit", "inp_levelUps" };
            for (int i = 0; i < names.Length; i++) H.Type(names[i], v[i]);
            PlayerLoop.Step();
        }
        Set("30", "40", "20", "90", "10", "50", "75", "25", "2");
        H.Type("LevelRows/1/mass", "6");
        H.Type("LevelRows/1/expansion", "9");
        // Save records the current settings. The edits below change the live values, through
        // level-row edits, empty entries (which reset to fallbacks) and four level-ups, so that
        // Apply has to bring them all back.
        H.Click("btn_save");
        H.Type("LevelRows/1/mass", "2");
        H.Type("LevelRows/1/expansion", "2");
        Set("", "", "", "", "", "", "", "", "4");
        H.Click("btn_apply");
        var cam = GameManager.instance.cameraController;
        Assert.Equal(30, cam.cameraDistance);
        Assert.Equal(40, cam.transform.rotation.eulerAngles.x, 2);
        var light = H.Find("Directional Light").transform.localRotation.eulerAngles;
        Assert.Equal(20, light.x, 2);
        Assert.Equal(90, light.y, 2);
        Assert.Equal(10, H.Find("Border").transform.localScale.y);
        Assert.Equal(0.5f, Tm.playerSpeed, 3);
        Assert.Equal(0.75f, Tm.initialAgentSize, 3);
        Assert.Equal(2.5f, Tm.rotationLimit, 3);
        var levels = GameManager.instance.levelUpConfig;
        Assert.Equal(2, levels.Count);
        // The count returns from 4 to the saved 2. Row 0 has the values 3 and 20, and row 1 gets
        // back the 6 and 9 typed before saving rather than the later 2 and 2.
        Assert.Equal((3f, 20f, 6f, 9f), (levels[0].mass, levels[0].expansion, levels[1].mass, levels[1].expansion));
    }

    [Fact]
    public void ConfigStringWithSeveralSectionsFillsTheRowsEnlargementAndDistribution()
    {
        H.Load("Game", admin: true);
        // Collects the output written during the action, so an exception logged by the generation
        // can be detected afterwards.
        var output = H.Output(() =>
        {
            H.Type("inp_config", "010,010,014|-2|5");
            H.Click("btn_generate");
            // A row shows "..." while its section is loading, so the wait ends when both rows have
            // resolved.
            Until(() => Txt("CsvRows/1") != "..." && Txt("CsvRows/2") != "...");
        });
        Assert.DoesNotContain("Exception", output);
        // Repeated sections merge into one row with a count: 010 listed twice gives rep 2, and 014
        // gives rep 1.
        Assert.Equal(("010", "2"), (Txt("CsvRows/1"), Txt("CsvRows/1/rep")));
        Assert.Equal(("014", "1"), (Txt("CsvRows/2"), Txt("CsvRows/2/rep")));
        Assert.Equal("5", H.Find<Text>("txt_enlargement").text);
        Assert.False(H.Find<CustomButton>("dist2").interactable);
        Assert.True(H.Find<CustomButton>("dist1").interactable);
    }

    [Fact]
    public void SectionOnlyTheServerHoldsIsFetchedAndOneNobodyHoldsShowsErr()
    {
        H.Load("Game", admin: true);
        var repo = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(repo, "stubs", "sections"))) repo = Path.GetDirectoryName(repo.TrimEnd('/'));
        // Binding to port 0 lets the OS choose a free port. The listener is stopped again at once
        // so that the python server can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var server = Process.Start(new ProcessStartInfo("python3", $"-m http.server {port} --bind 127.0.0.1 --directory {repo}/stubs/sections")
            { RedirectStandardOutput = true, RedirectStandardError = true });
        try
        {
            // Waits until the server accepts TCP connections, since the process may start before
            // it listens.
            Until(() =>
            {
                try { new TcpClient("127.0.0.1", port).Dispose(); return true; }
                catch (SocketException) { return false; }
            });
            Bm.sectionServer = $"http://127.0.0.1:{port}/";
            // Typing a name starts a fetch, which ends with the name, a rep of 1 and the file
            // content cached in BuildManager.serverCSVs. A name that cannot be loaded makes the
            // row show "err".
            H.Type("CsvRows/1", "070");
            Until(() => Txt("CsvRows/1") != "...");
            Assert.Equal("070", Txt("CsvRows/1"));
            Assert.Equal("1", Txt("CsvRows/1/rep"));
            Assert.StartsWith("v3;;;", BuildManager.serverCSVs["070"]);
            H.Type("CsvRows/2", "071");
            Until(() => Txt("CsvRows/2") != "...");
            Assert.Equal("err", Txt("CsvRows/2"));
        }
        finally { server.Kill(); }
    }
}
