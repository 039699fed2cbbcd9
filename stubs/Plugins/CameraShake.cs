// Stands in for the EZ Camera Shake plugin (EZCameraShake): fading noise offsets on the shaker's local position.
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShakeInstance
    {
        float magnitude, roughness, fadeInTime, fadeOutTime;
        float fade, tick = Random.Range(-100f, 100f);
        bool sustain;

        public CameraShakeInstance(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            this.magnitude = magnitude;
            this.roughness = roughness;
            this.fadeInTime = fadeInTime;
            this.fadeOutTime = fadeOutTime;
            sustain = fadeInTime > 0;
            fade = sustain ? 0 : 1;
        }

        internal bool Finished => !sustain && fade <= 0;

        internal Vector3 UpdateShake()
        {
            var noise = new Vector3(Mathf.Sin(tick * 7.1f), Mathf.Sin(tick * 9.3f + 1f), Mathf.Sin(tick * 5.7f + 2f)) * 0.5f;
            var offset = noise * (magnitude * Mathf.Max(fade, 0));
            if (sustain && (fade += Time.deltaTime / fadeInTime) >= 1)
            {
                fade = 1;
                sustain = false;
            }
            else if (!sustain)
                fade = fadeOutTime > 0 ? fade - Time.deltaTime / fadeOutTime : 0;
            tick += Time.deltaTime * roughness;
            return offset;
        }
    }

    public static class CameraShakePresets
    {
        public static CameraShakeInstance Drop => new CameraShakeInstance(1.5f, 4, 0.1f, 1);
    }

    public class CameraShaker : MonoBehaviour
    {
        const float PositionInfluence = 0.15f; // the plugin's default position influence
        public static CameraShaker Instance;
        readonly List<CameraShakeInstance> shakes = new List<CameraShakeInstance>();
        Vector3 restPosition;

        void Awake()
        {
            Instance = this;
            restPosition = transform.localPosition;
        }

        void Update()
        {
            var offset = Vector3.zero;
            foreach (var shake in shakes.ToArray())
            {
                offset += shake.UpdateShake();
                if (shake.Finished)
                    shakes.Remove(shake);
            }
            transform.localPosition = restPosition + offset * PositionInfluence;
        }

        public CameraShakeInstance Shake(CameraShakeInstance shake)
        {
            shakes.Add(shake);
            return shake;
        }
    }
}
