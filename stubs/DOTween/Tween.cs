// Stand-in for DOTween's tween types and tween engine, written for this project from the game's calls: tweens really run over frames.
// Hooks: TweenRunner.Update is registered on UnityEngine.Engine.Updaters (advances every live tween by Time.deltaTime each frame) and TweenRunner.Clear on Engine.Resetting, when the first tween is made.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutSine,
        OutCubic
    }

    public class ABSSequentiable
    {
        internal ABSSequentiable()
        {
        }
    }

    public class Tween : ABSSequentiable
    {
        internal object target;            // the object tweened (null for DOTween.To); a destroyed target drops the tween
        internal float duration;
        internal float elapsed;
        internal Ease ease = Ease.Linear;
        internal bool autoKill = true;
        internal bool started;
        internal bool completed;
        internal bool killed;
        internal TweenCallback onComplete;
        internal Action begin;             // reads the start value, on the first update
        internal Action<float> apply;      // writes the value at eased progress 0..1

        internal Tween()
        {
        }
    }

    public class Tweener : Tween
    {
        internal Tweener()
        {
        }
    }

    internal static class TweenRunner
    {
        internal static readonly List<Tween> Live = new List<Tween>();

        static TweenRunner()
        {
            Engine.Updaters += Update;
            Engine.Resetting += Clear;
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            Live.Add(tween);
            return tween;
        }

        // Drops every tween without completing it (on Engine.Reset).
        internal static void Clear()
        {
            foreach (Tween t in Live)
            {
                t.killed = true;
            }
            Live.Clear();
        }

        internal static void Update(float dt)
        {
            // Callbacks may start or kill tweens; tweens started now begin on the next frame.
            foreach (Tween t in Live.ToArray())
            {
                if (t.killed || t.completed)
                {
                    continue;
                }
                if (t.target is UnityEngine.Object o && o == null)
                {
                    Kill(t, false);
                    continue;
                }
                try
                {
                    if (!t.started)
                    {
                        t.started = true;
                        t.begin?.Invoke();
                    }
                    t.elapsed += dt;
                    float k = t.duration <= 0f || t.elapsed >= t.duration ? 1f : t.elapsed / t.duration;
                    t.apply(Evaluate(t.ease, k));
                    if (k >= 1f)
                    {
                        Complete(t);
                    }
                }
                catch (Exception e)
                {
                    Kill(t, false);
                    Debug.LogError("Tween stopped by an exception in its setter or callback: " + e);
                }
            }
        }

        internal static void Complete(Tween t)
        {
            t.completed = true;
            t.onComplete?.Invoke();
            if (t.autoKill)
            {
                Kill(t, false);
            }
        }

        internal static void Kill(Tween t, bool complete)
        {
            if (t.killed)
            {
                return;
            }
            if (complete && !t.completed)
            {
                if (!t.started)
                {
                    t.started = true;
                    t.begin?.Invoke();
                }
                t.apply(1f);
                t.completed = true;
                t.onComplete?.Invoke();
            }
            t.killed = true;
            Live.Remove(t);
        }

        internal static float Evaluate(Ease ease, float k)
        {
            switch (ease)
            {
                case Ease.OutSine:
                    return (float)Math.Sin(k * Math.PI / 2);
                case Ease.OutCubic:
                    float r = 1f - k;
                    return 1f - r * r * r;
                default:
                    return k;
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal TweenerCore()
        {
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions
    {
    }

    public struct VectorOptions
    {
    }

    public struct QuaternionOptions
    {
    }
}
