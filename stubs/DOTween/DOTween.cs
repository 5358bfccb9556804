// Stand-in for DOTween's entry points and extension methods (DOTween.To, shortcuts, settings, Kill, DOTweenModuleUI.DOValue), written for this project from the game's calls.
// Each builds a tween for TweenRunner (Tween.cs): start value read on its first update, end value reached after `duration` seconds of scaled time.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return TweenBuild.Float(null, () => getter(), v => setter(v), endValue, duration, false);
        }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return TweenBuild.Float(null, () => startValue, v => setter(v), endValue, duration, false);
        }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return TweenBuild.Float(target, () => target.value, v => target.value = v, endValue, duration, snapping);
        }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<float, float, FloatOptions> DOFloat(this Material target, float endValue, string property, float duration)
        {
            // Starts from the value the material holds (0 if never set).
            return TweenBuild.Float(target, () => target.floats.TryGetValue(property, out float v) ? v : 0f, v => target.SetFloat(property, v), endValue, duration, false);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            Transform tr = target.transform;
            int killed = 0;
            foreach (Tween t in TweenRunner.Live.ToArray())
            {
                // Unlike DOTween, whose DOKill kills only tweens with this exact component as
                // target, this stub also kills tweens on the component's transform. So calling it
                // on a component other than the transform here also stops that object's move,
                // scale and rotate tweens.
                if (!t.killed && (ReferenceEquals(t.target, target) || ReferenceEquals(t.target, tr)))
                {
                    TweenRunner.Kill(t, complete);
                    killed++;
                }
            }
            return killed;
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            var t = new TweenerCore<Vector3, Vector3, VectorOptions>();
            float from = 0f;
            t.begin = () => from = target.localPosition.y;
            t.apply = k =>
            {
                float y = from + (endValue - from) * k;
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, snapping ? Mathf.Round(y) : y, p.z);
            };
            return TweenBuild.Add(t, target, duration);
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            var t = new TweenerCore<Quaternion, Vector3, QuaternionOptions>();
            Vector3 from = Vector3.zero;
            t.begin = () => from = target.localEulerAngles;
            // Each Euler angle is lerped on its own, so going from 350 to 10 degrees turns 340
            // degrees back through 180. DOTween's default rotate mode takes the shortest way
            // instead, here 20 degrees forward.
            t.apply = k => target.localEulerAngles = Vector3.Lerp(from, endValue, k);
            return TweenBuild.Add(t, target, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return TweenBuild.Vector(target, () => target.position, v => target.position = v, endValue, duration, snapping);
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration)
        {
            var t = new TweenerCore<Quaternion, Vector3, QuaternionOptions>();
            Vector3 from = Vector3.zero;
            t.begin = () => from = target.eulerAngles;
            // Same per-angle lerp as DOLocalRotate, in world space, rather than DOTween's
            // shortest-way default.
            t.apply = k => target.eulerAngles = Vector3.Lerp(from, endValue, k);
            return TweenBuild.Add(t, target, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return TweenBuild.Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            TweenRunner.Kill(t, complete);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }
    }

    internal static class TweenBuild
    {
        internal static T Add<T>(T t, object target, float duration) where T : Tween
        {
            t.target = target;
            t.duration = duration;
            return TweenRunner.Add(t);
        }

        internal static TweenerCore<float, float, FloatOptions> Float(object target, Func<float> get, Action<float> set, float endValue, float duration, bool snapping)
        {
            var t = new TweenerCore<float, float, FloatOptions>();
            float from = 0f;
            t.begin = () => from = get();
            t.apply = k =>
            {
                float v = from + (endValue - from) * k;
                set(snapping ? Mathf.Round(v) : v);
            };
            return Add(t, target, duration);
        }

        internal static TweenerCore<Vector3, Vector3, VectorOptions> Vector(object target, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float duration, bool snapping)
        {
            var t = new TweenerCore<Vector3, Vector3, VectorOptions>();
            Vector3 from = Vector3.zero;
            t.begin = () => from = get();
            t.apply = k =>
            {
                Vector3 v = Vector3.Lerp(from, endValue, k);
                set(snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v);
            };
            return Add(t, target, duration);
        }
    }
}
