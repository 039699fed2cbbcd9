/*
 * Steers a rigidbody ball from mouse or touch input in FixedUpdate, while the game runs and the
 * ball is not in a hole. A press records a pivot near the touch point. While the press is held,
 * the ball turns toward the direction from that pivot to the finger at a rate set by the test
 * manager. It keeps its speed along the new heading on a flat plane and gets a forward velocity
 * push that shrinks when its heading lags behind the target.
 */
using UnityEngine;

public class TouchController : MonoBehaviour
{
    public Rigidbody rb;
    [HideInInspector] public float speedFactor;
    public bool inHole;
    private Vector2 touchPivot = 0.5f * Vector2.one;

    private void FixedUpdate ()
    {
        if (!GameManager.isRunning)
            return;

        if (inHole)
            return;

        // Begin touch
        if (Input.GetMouseButtonDown(0))
        {
            Vector2 touchPos = GameManager.instance.cameraController.mainCam.ScreenToViewportPoint(Input.mousePosition);
            // The pivot starts 0.0866 viewport units from the touch toward the screen centre, or
            // at the centre when the touch is closer than that. A touch at (0.9, 0.5) gets a pivot
            // at (0.8134, 0.5).
            touchPivot = touchPos + Vector2.ClampMagnitude(0.5f * Vector2.one - touchPos, 0.0866f);
            return;
        }

        // Keep the centre of the screen on touched side
        if (Input.GetMouseButton(0))
        {
            Vector2 touchPos = GameManager.instance.cameraController.mainCam.ScreenToViewportPoint(Input.mousePosition);
            Vector2 touchSlide = touchPos - touchPivot;
            
            // lose touch after a certain distance
            if (touchSlide.sqrMagnitude > 0.0075f) // norm > 0.0866
                touchPivot = Vector2.Lerp(touchPivot, touchPos, Time.fixedDeltaTime);

            // Atan2(x, y) measures the angle from the viewport's up axis toward its right, so a
            // slide straight up gives 0 degrees and a slide straight right gives 90.
            float touchAngle = Mathf.Atan2(touchSlide.x, touchSlide.y) * Mathf.Rad2Deg;
            Quaternion lerpRot = Quaternion.Lerp(
                Quaternion.Euler(0, rb.rotation.eulerAngles.y, 0),
                Quaternion.Euler(0, touchAngle, 0),
                Time.fixedDeltaTime * GameManager.instance.testManager.rotationLimit
            );

            rb.rotation = lerpRot;
            // The ball's height is pinned to 0 each step.
            rb.position = new Vector3(rb.position.x, 0f, rb.position.z);

            float speed = rb.velocity.magnitude;
            // Projecting the speed onto the new forward direction keeps the magnitude but drops
            // sideways drift after a turn.
            rb.velocity = rb.transform.forward * speed;

            // A 40-degree gap gives (40 - 10) / 45 ≈ 0.67, which is clamped to 0.5, halving the
            // push. A gap under 10 degrees gives the full push.
            float speedMultiplier = (Mathf.Abs(Mathf.DeltaAngle(touchAngle, rb.rotation.eulerAngles.y)) - 10) / 45;
            float speedFactor = 1 - Mathf.Clamp(speedMultiplier, 0f, 0.5f);

            // Move ball
            rb.AddForce(
                rb.rotation * Vector3.forward
                * GameManager.instance.testManager.playerSpeed
                * speedFactor,
                ForceMode.VelocityChange
            );
        }
    }

    public void SetActive(bool isActive)
    {
        // Only activation resets the ball, and false does nothing.
        if (!isActive)
            return;

        // Puts the ball back at its parent origin, stopped, unrotated and out of the hole, ready
        // for the next run.
        rb.transform.localPosition = Vector3.zero;
        rb.velocity = Vector2.zero;
        rb.angularVelocity = Vector2.zero;
        rb.rotation = Quaternion.identity;
        inHole = false;
        speedFactor = GameManager.instance.testManager.playerSpeed;
    }
}
