/*
 * Lets agents and obstacles fall through a hole. Things that enter move to another layer and stop
 * colliding with nearby "Hole" colliders, and leaving undoes both. Each agent gets a
 * CheckPlayerPos coroutine, stored on the agent, which marks it as in the hole once it is near the
 * centre. An obstacle that leaves below y -0.1 adds its mass to the agent whose index is its name.
 * An agent that leaves below that height gets RestartGame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HoleTrigger : MonoBehaviour
{
    /// <summary>
    /// Entries are only added, never removed. Every ignore call applies to all of them.
    /// </summary>
    List<Collider> holesNearby = new List<Collider>();

    private void OnTriggerEnter(Collider collision)
    {
        if (collision.gameObject == null)
            return;

        if (collision.gameObject.CompareTag("Obstacle"))
        {
            collision.gameObject.SetLayer("HoleObstacle");
            foreach (var hole in holesNearby)
                Physics.IgnoreCollision(collision.gameObject.GetComponent<Collider>(), hole);
        }
        else if (collision.gameObject.CompareTag("Player") || collision.gameObject.CompareTag("Bot"))
        {
            var agent = collision.attachedRigidbody.GetComponent<AgentController>();
            // The stored coroutine is a guard: if the agent enters again before it leaves, it
            // starts no second check, layer change or lift.
            if(agent.holeCoroutine == null)
            {
                agent.holeCoroutine = StartCoroutine("CheckPlayerPos", agent);
                SetLayerRecursively(collision.attachedRigidbody.gameObject, 10);
                collision.attachedRigidbody.position += Vector3.up * 0.03f;
            }
            foreach (var hole in holesNearby)
                Physics.IgnoreCollision(collision, hole);
        }
        else if (collision.gameObject.CompareTag("Hole"))
        {
            holesNearby.Add(collision);
        }
    }

    private void OnTriggerExit(Collider collision)
    {
        if (collision.gameObject == null)
            return;

        if (collision.gameObject.CompareTag("Obstacle"))
        {
            // Leaving below -0.1 means the obstacle fell through. Its name, set by Obstacle, is an
            // index into agentControllers, and "-1" means no agent gets the credit.
            if (collision.gameObject.transform.position.y < -0.1f)
            {
                if (collision.gameObject.name == "-1")
                    return;

                GameManager.instance.levelGenerator.agentControllers[collision.gameObject.name.ToInt()].UpdateLevelUpFill(collision.attachedRigidbody.mass);
            }
            collision.gameObject.SetLayer("Obstacle");
            foreach (var hole in holesNearby)
                Physics.IgnoreCollision(collision, hole, false);
        }
        else if (collision.gameObject.CompareTag("Player") || collision.gameObject.CompareTag("Bot"))
        {
            var agent = collision.attachedRigidbody.GetComponent<AgentController>();
            if (agent.holeCoroutine != null)
            {
                StopCoroutine(agent.holeCoroutine);
                SetLayerRecursively(collision.attachedRigidbody.gameObject, 8);
                collision.attachedRigidbody.position += Vector3.up * 0.03f;
                agent.holeCoroutine = null;
            }
            // An agent that is still above -0.1 left the hole sideways, so only its inHole flag is
            // cleared.
            if (collision.attachedRigidbody.position.y < -0.1f)
            {
                StartCoroutine("RestartGame", agent);
            }
            else
            {
                if (agent.touchController != null)
                {
                    agent.touchController.inHole = false;
                }
                else
                    agent.aiController.inHole = false;
            }
            foreach (var hole in holesNearby)
                Physics.IgnoreCollision(collision, hole, false);
        }
    }

    static void SetLayerRecursively(GameObject go, int layerNumber)
    {
        foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
        {
            trans.gameObject.layer = layerNumber;
        }
    }

    IEnumerator RestartGame(AgentController agent)
    {
        yield return new WaitForSeconds(1);
        agent.SetActive(true);
    }

    /// <summary>
    /// maxScale is this trigger's y scale plus 0.21. For example, a y scale of 1 gives maxScale
    /// 1.21 and inHoleDist 1.21 × 0.9 − 0.6 = 0.489. An agent wider than maxScale in x ends the
    /// check without being marked.
    /// </summary>
    IEnumerator CheckPlayerPos(AgentController agent)
    {
        var scaleDiff = 0.21f;
        var maxScale = transform.localScale.y + scaleDiff;

        float inHoleDist = maxScale * 0.9f - 0.6f;

        if (agent.transform.localScale.x > maxScale)
        {
            yield break;
        }

        yield return new WaitUntil(() => Vector3.Distance(agent.transform.position, transform.position) < inHoleDist);
        if (agent.touchController != null)
        {
            agent.touchController.inHole = true;
        }
        else
            agent.aiController.inHole = true;
    }
}
