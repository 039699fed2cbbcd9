/*
 * Runs a one-time frame-rate test to choose between two quality levels. A single instance persists
 * across scenes: it caps the frame rate at 60, sets quality level 2 and stores the device as not
 * high-end. A coroutine then measures frame rate over up to three game sessions, detected by
 * GameManager.isRunning turning on and then off. If the average exceeds 55 and the minimum stays
 * above 45, it raises quality to 3 and stores the device as high-end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QualityController : MonoBehaviour
{
    private static QualityController instance = null;
    private bool isCalculating = false;
    private float fpsTotal;
    private float minFps;
    private int totalUpdate;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
            Application.targetFrameRate = 60;
            HighEndDeviceCheck();
            // Disabling the component stops Update until FpsControl re-enables it. The coroutine
            // keeps running while the component is disabled.
            this.enabled = false;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }


    private void Update()
    {
        if (!isCalculating)
            return;
         
        totalUpdate++;
        // The per-frame rate is 1 / deltaTime, so a 0.02 s frame adds 50 to the total.
        fpsTotal += (1 / Time.deltaTime);

        if ((1 / Time.deltaTime) < minFps)
            minFps = (1 / Time.deltaTime);
    }

    public void HighEndDeviceCheck()
    {
        SaveLoadManager.setHighEndDevice(0);
        QualitySettings.SetQualityLevel(2);
        StartCoroutine("FpsControl");
    }

    IEnumerator FpsControl()
    {
        for (int i=0; i<3; i++)
        {
            yield return new WaitUntil(() => GameManager.isRunning);
            isCalculating = true;
            Debug.Log("logging fps");
            yield return new WaitUntil(() => !GameManager.isRunning);
            isCalculating = false;
            Debug.Log(fpsTotal/totalUpdate);

            // Update is first enabled here, after the first session ends, so samples are collected
            // from the second session onward.
            if (i==0) {
                minFps = 999999f;
                this.enabled = true;
            }

            // A minimum below 45 ends testing early, and the same condition also blocks the
            // quality upgrade below.
            if (minFps<45f)
                {
                    break;
                }
        }

        Debug.Log("Minimum FPS: " + minFps + " | Average FPS: " + fpsTotal / totalUpdate + " | Upgrading quality: " + ((fpsTotal / totalUpdate > 55f && minFps>45f)));
        if (fpsTotal / totalUpdate > 55f && minFps>45f)
        {
            QualitySettings.SetQualityLevel(3);
            SaveLoadManager.setHighEndDevice(1);    
        }

        this.enabled = false;

    }
}
