// Stands in for the DOTween tweening plugin (DG.Tweening): colour tweens on UI graphics, run by a hidden runner object.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal Object target;
        internal float duration, elapsed;
        internal Action<float> apply;
        internal TweenCallback onComplete;
    }

    public class Tweener : Tween { }

    public static class ShortcutExtensions
    {
        public static Tweener DOColor(this Image target, Color endValue, float duration) => ColorTween(target, endValue, duration);

        public static Tweener DOColor(this Text target, Color endValue, float duration) => ColorTween(target, endValue, duration);

        static Tweener ColorTween(Graphic target, Color endValue, float duration)
        {
            var start = target.color;
            var tween = new Tweener { target = target, duration = duration, apply = p => target.color = Color.Lerp(start, endValue, p) };
            DOTweenComponent.Add(tween);
            return tween;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
                t.onComplete = action;
            return t;
        }
    }

    class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent runner;
        readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
            runner.tweens.Add(tween);
        }

        void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.target == null)
                {
                    tweens.Remove(t);
                    continue;
                }
                t.elapsed += Time.deltaTime;
                float p = t.duration <= 0 ? 1 : Math.Min(1f, t.elapsed / t.duration);
                t.apply(p * (2 - p)); // DOTween's default ease, OutQuad
                if (p < 1)
                    continue;
                tweens.Remove(t);
                try
                {
                    t.onComplete?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
