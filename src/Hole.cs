/*
 * Sets up a hole's look from a scale and a z rotation, then removes its own component, so it runs
 * only once.
 */
using UnityEngine;

public class Hole : MonoBehaviour
{
    public Transform leftHalfCircle, rightHalfCircle;
    public Transform layerChanger;
    public void SetAppearance(Vector3 scale, int rotation)
    {
        scale.x /= 10;
        scale.z /= 10;

        transform.rotation = Quaternion.Euler(0, 0, rotation);

        rightHalfCircle.SetLocalScaleX(scale.z);
        rightHalfCircle.SetLocalScaleZ(scale.z);
        
        leftHalfCircle.SetLocalScaleX(scale.z);
        leftHalfCircle.SetLocalScaleZ(scale.z);

        // The x and z scales were divided by ten above. For example, a scale of (20, y, 30) gives
        // half-circles of 3 and a layer changer of (3.12, 2.8, 2.8).
        layerChanger.localScale = new Vector3(scale.x + 1.12f, scale.z - 0.2f, scale.z - 0.2f);

        Destroy(this);
    }
}
