/*
 * Scene-wide hub: Awake publishes the singleton that other scripts reach through instance, Start
 * sets the opening camera pitch, and StartGame activates every agent and sets the static isRunning
 * flag that gates bot steering and collision sounds.
 */
using Firebase.RemoteConfig;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// One entry per level: mass is the volume needed to pass it, expansion the percent growth on
    /// passing it.
    /// </summary>
    [Serializable]
    public class LevelUpConfig
    {
        public float mass;
        public float expansion;
    }

    public static GameManager instance;
    public LevelGenerator levelGenerator;
    public UIManager uiManager;
    public CameraController cameraController;
    public RateManager rateManager;
    public TestManager testManager;
    public SoundManager soundManager;
    public AgentDresser agentDresser;
    public List<LevelUpConfig> levelUpConfig;
    public Shader agentShader;
    public float score;
    public static bool isRunning;
    public static bool isContinueUsed;
    public List<int> speedList = new List<int>();
    public static int rewardedUsage;
    private float timer;

    private void Awake()
    {
        instance = this;
        uiManager.speedUpTimer();
        GC.Collect();
        testManager.SetFirebaseValues();
    }

    private void Start()
    {
        cameraController.SetInitialLocation(50);
    }

    public void StartGame()
    {
        foreach (var agent in levelGenerator.agentControllers)
        {
            agent.SetActive(true);
        }
        uiManager.startGameAnim();
        isRunning = true;
    }
}
