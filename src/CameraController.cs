/*
 * Follows a target with a smoothed offset whose direction comes from the camera pitch and whose
 * length grows with the square root of the target's scale; SetMarketAngle instead glides the
 * camera to a fixed viewpoint while facing the target.
 */
using System.Collections;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public Camera mainCam;
    public Transform target;
    private Vector3 cameraLocation;
    public float cameraDistance;

    private void LateUpdate()
    {
        if (!target) return;

        // Closes 2 × deltaTime of the remaining gap each frame.
        transform.position = Vector3.Lerp(transform.position, target.position + cameraLocation, 2 * Time.deltaTime);
    }

    public void SetInitialLocation(float? degree = null)
    {
        float XAngle = degree ?? transform.rotation.eulerAngles.x;
        transform.rotation = Quaternion.Euler(XAngle, 0, 0);
        cameraLocation.x = 0;
        // E.g. distance 20 at 50° gives y ≈ 15.3 and z ≈ −12.9; a target scale of 4 then doubles
        // both.
        cameraLocation.y = cameraDistance * Mathf.Sin(XAngle * Mathf.Deg2Rad);
        cameraLocation.z = -cameraDistance * Mathf.Cos(XAngle * Mathf.Deg2Rad);
        cameraLocation *= Mathf.Sqrt(target.localScale.x);
    }

    public IEnumerator SetMarketAngle()
    {
        var cameraLocation = target.position + new Vector3(9, 20, 12);
        WaitForSeconds waitTime = new WaitForSeconds(Time.deltaTime / 2);
        // Stops once within 1 unit of target position + (9, 20, 12).
        while((transform.position - cameraLocation).sqrMagnitude > 1)
        {
            transform.position = Vector3.Lerp(transform.position, cameraLocation, Time.deltaTime);
            transform.LookAt(target);
            yield return waitTime;
        }        
    }
}
