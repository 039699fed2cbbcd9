/*
 * Names an obstacle after whatever pushed it last, so HoleTrigger can give the credit to that
 * agent. Once its rigidbody sleeps, the name goes back to "-1".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Obstacle : MonoBehaviour
{
    public Rigidbody rb;
    IEnumerator OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Floor") == true)
            yield break;

        if (collision.gameObject.CompareTag("Obstacle"))
        {
            // Of two obstacles that hit, the slower one takes the faster one's name, so the credit
            // passes along a chain of pushes. The player is "0", and a bot gives its rigidbody's
            // name.
            if (collision.rigidbody.velocity.sqrMagnitude > rb.velocity.sqrMagnitude)
                name = collision.gameObject.name;
            else
                collision.gameObject.name = name;
        }
        else if (collision.gameObject.CompareTag("Player"))
        {
            name = "0";
        }
        else if (collision.gameObject.CompareTag("Bot"))
        {
            name = collision.rigidbody.name;
        }

        yield return new WaitUntil(rb.IsSleeping);

        name = "-1";
    }
}
