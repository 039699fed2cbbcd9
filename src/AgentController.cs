/*
 * Holds an agent's growth, looks and feedback for both the player (touchController set) and bots
 * (aiController set). Absorbed volume goes through UpdateLevelUpFill, which carries any overflow
 * into SizeUp; SizeUp and SizeDown scale the transform by the level's expansion percentage, scale
 * mass by its square, refresh the fill bar and, for the player, recompute the camera offset.
 * GameManager.levelUpConfig supplies one volume threshold and one expansion per level.
 */
using EZCameraShake;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AgentController : MonoBehaviour
{
    public TouchController touchController;
    public AIController aiController;
    public float totalVolume;
    public int playerLevel;
    public Image objectFillImage;
    public int chosenAgentTypeNo;
    public MeshFilter shellMesh;
    public MeshCollider shellCollider;
    public GameObject shellExtra;
    public Material material;

    /// <summary>
    /// Only true does anything: it re-enables the object, resets the physics controller, sets mass
    /// 10, the configured start scale and clears level progress.
    /// </summary>
    public void SetActive(bool isActive)
    {
        if (isActive)
        {
            gameObject.SetActive(true);
            gameObject.SetLayer("Player");
            if (touchController != null)
            {
                touchController.SetActive(true);
                touchController.rb.mass = 10;
            }
            else
            {
                aiController.SetActive(true);
                aiController.rb.mass = 10;
            }
            transform.localScale = Vector3.one * GameManager.instance.testManager.initialAgentSize;
            playerLevel = 0;
            totalVolume = 0;
            UpdateLevelUpFill(0);
        }
    }

    public void UpdateLevelUpFill(float objectSize)
    {
        // At the top level the bar stays full and further volume is discarded.
        if (playerLevel == GameManager.instance.levelUpConfig.Count)
        {
            objectFillImage.fillAmount = 1;
            return;
        }
        totalVolume += objectSize;
        float remainingVolume;
        // Strictly greater, so reaching exactly the threshold does not level up. With thresholds
        // 10 then 20: volume 8 plus 5 gives 13, 3 carries over, SizeUp runs and the bar ends at
        // 3/20.
        if ((remainingVolume = totalVolume - GameManager.instance.levelUpConfig[playerLevel].mass) > 0)
        {
            totalVolume = remainingVolume;
            // SizeUp calls back here with 0, so a carry larger than the next threshold levels up
            // again before returning.
            SizeUp();
            if (playerLevel == GameManager.instance.levelUpConfig.Count) return;
        }
        objectFillImage.fillAmount = totalVolume / GameManager.instance.levelUpConfig[playerLevel].mass;
    }

    public void SizeUp()
    {
        if (playerLevel == GameManager.instance.levelUpConfig.Count) return;

        // Expansion is a percentage: 20 gives ratio 1.2, so scale grows ×1.2 and mass ×1.44.
        float ratio = 1 + GameManager.instance.levelUpConfig[playerLevel].expansion / 100;
        transform.localScale *= ratio;
        if (touchController != null)
        {
            touchController.rb.mass *= ratio * ratio;
            GameManager.instance.cameraController.SetInitialLocation();
        }
        else aiController.rb.mass *= ratio * ratio;

        playerLevel++;
        UpdateLevelUpFill(0);
    }

    public void SizeDown()
    {
        if (playerLevel == 0) return;

        // Decrementing first divides by the same ratio SizeUp applied to reach the current level,
        // undoing it exactly.
        playerLevel--;
        float ratio = 1 + GameManager.instance.levelUpConfig[playerLevel].expansion / 100;
        transform.localScale /= ratio;
        if (touchController != null)
        {
            touchController.rb.mass /= ratio * ratio;
            GameManager.instance.cameraController.SetInitialLocation();
        }
        else
        {
            aiController.rb.mass /= ratio * ratio;
        }
        // The kept totalVolume is checked against the lower level's threshold, so a large carry
        // levels the agent straight back up.
        UpdateLevelUpFill(0);
    }

    public void TempSwitchAgentType(int change = 0)
    {
        AgentType[] agentTypes = GameManager.instance.agentDresser.agentTypes;
        // Adding Length keeps the index non-negative for steps down to −Length; e.g. index 0,
        // change −1 with 5 types gives 4.
        chosenAgentTypeNo = (chosenAgentTypeNo + change + agentTypes.Length) % agentTypes.Length;

        shellMesh.mesh = agentTypes[chosenAgentTypeNo].shellMesh;
        shellCollider.sharedMesh = agentTypes[chosenAgentTypeNo].shellMesh;
        material.mainTexture = agentTypes[chosenAgentTypeNo].texture;

        bool hasShellExtra = agentTypes[chosenAgentTypeNo].shellExtraMesh != null;
        shellExtra.SetActive(hasShellExtra);
        if (hasShellExtra)
        {
            shellExtra.GetComponent<MeshFilter>().mesh = agentTypes[chosenAgentTypeNo].shellExtraMesh;
            shellExtra.GetComponent<MeshCollider>().sharedMesh = agentTypes[chosenAgentTypeNo].shellExtraMesh;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject == null) return;
        if (!GameManager.isRunning) return;

        if (collision.gameObject.CompareTag("Floor")) return;
        // Squared impact speed over 120 becomes the sound value; floor contacts stay silent.
        GameManager.instance.soundManager.PlayCollisionSound(collision.relativeVelocity.sqrMagnitude / 120);
    }

    public Coroutine holeCoroutine;

    public IEnumerator dropAnimation()
    {
        CameraShaker.Instance.Shake(CameraShakePresets.Drop);
        // Shrinks from scale 1 by 0.02 every 0.1 s of real time, about 49 steps or five seconds,
        // whatever Time.timeScale is.
        WaitForSecondsRealtime wait = new WaitForSecondsRealtime(0.1f);
        float scale = 1;
        while (scale > 0.02f)
        {
            scale -= 0.02f;
            transform.localScale = Vector3.one * scale;
            yield return wait;
        }
    }
}
