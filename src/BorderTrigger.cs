/*
 * Starts the game whenever a collider leaves this trigger.
 */
using UnityEngine;

public class BorderTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider collision)
    {

    }
    private void OnTriggerExit(Collider collision)
    {
        GameManager.instance.StartGame();
    }
}
