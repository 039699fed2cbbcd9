/*
 * Steers a bot agent by physics: each fixed step, while the game runs and the agent is not in a
 * hole, it picks or keeps a wandering target on the platform, turns part way toward it, pins the
 * body to y = 0 and pushes it forward. SetActive(true) resets the body and puts the first target
 * at the agent's own position.
 */
using UnityEngine;

public class AIController : MonoBehaviour
{
    public Rigidbody rb;
    public bool inHole;
    private Vector3 target;
    private float angle;

    private Vector2 touchPivot = 0.5f * Vector2.one;

    private void FixedUpdate()
    {
        if (!GameManager.isRunning)
        {
            return;
        }
        if (inHole) return;
        SetRandomAngle();

        // Each step covers 0.8 × fixedDeltaTime of the remaining yaw (about 1.6% at a 0.02 s
        // step), so turns are gradual; pitch and roll are dropped.
        Quaternion angleRot = Quaternion.Lerp(Quaternion.Euler(0, rb.rotation.eulerAngles.y, 0), Quaternion.Euler(0, angle, 0), 0.8f * Time.fixedDeltaTime);
        rb.rotation = angleRot;
        Vector3 rbPosition = rb.position;
        rbPosition.y = 0;
        rb.position = rbPosition;
        // Keeps the current speed but points it along the new facing, so the bot turns without
        // sliding sideways.
        var magnitude = rb.velocity.magnitude;
        rb.velocity = rb.transform.forward * magnitude;
        // Full thrust within 10° of the wanted heading, falling to half at 32.5° and beyond; e.g.
        // 20° off gives 1 − 10/45 ≈ 0.78.
        float multiplier = 1 - Mathf.Clamp((Mathf.Abs(Mathf.DeltaAngle(angle, rb.rotation.eulerAngles.y)) - 10) / 45, 0, 0.5f);
        rb.AddForce(rb.rotation * Vector3.forward * GameManager.instance.testManager.playerSpeed * multiplier, ForceMode.VelocityChange);
    }

    private void SetRandomAngle()
    {
        Vector3 position = rb.position;
        float nextAngle = AngleBetweenVector3(rb.transform.forward, target - position);

        if (Vector3.Distance(position, target) < 1 || (rb.velocity.sqrMagnitude < 0.1f && Mathf.Abs(angle - nextAngle) < 1))
        {
            int x = Random.Range(-10, 10);
            int y = Random.Range(-10, 10);
            // Integer Random.Range excludes 10 and Mathf.Sign(0) is 1, so each axis offset lies in
            // −20..−11 or 10..19; e.g. x = −3 gives −13.
            Vector3 newAngle = new Vector3(x + 10 * Mathf.Sign(x), 0, y + 10 * Mathf.Sign(y));

            target += newAngle;
            // Undoes the rejected step and rerolls until the target is within half the stage size
            // of the world origin.
            while (target.magnitude > GameManager.instance.levelGenerator.mainStage.size / 2f)
            {
                target -= newAngle;
                x = Random.Range(-10, 10);
                y = Random.Range(-10, 10);
                newAngle = new Vector3(x + 10 * Mathf.Sign(x), 0, y + 10 * Mathf.Sign(y));
                target += newAngle;
            }
        }
        angle = nextAngle;
        Debug.DrawLine(position, target, Color.red);
    }

    private float AngleBetweenVector3(Vector3 vec1, Vector3 vec2)
    {
        // Uses (dz, dx) of vec2 − vec1 so the signed angle from +x matches Unity yaw: a pure +x
        // difference gives 90°, a pure +z difference 0°.
        Vector2 interRight = (vec2.x - vec1.x) * Vector2.up + (vec2.z - vec1.z) * Vector2.right;
        return Vector2.SignedAngle(Vector2.right, interRight);
    }

    public void SetActive(bool isActive)
    {
        if (!isActive)
        {
            return;
        }
        rb.transform.localPosition = Vector3.zero;
        target = rb.position;
        rb.velocity = Vector2.zero;
        rb.angularVelocity = Vector2.zero;
        rb.rotation = Quaternion.identity;
        inHole = false;
    }
}
