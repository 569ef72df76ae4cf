// Small working replacement for the iTween tween library (MoveTo and ShakeScale, as src/ uses them): a hidden "~iTween"
// runner advances every tween each frame by Time.deltaTime.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs MoveTo and ShakeScale tweens from one static list, which a hidden runner object created on
/// first use steps each frame and Reset destroys. Unlike iTween, which adds its own component to
/// each tweened object, the stub adds nothing to the target.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeOutCubic,
        linear
    }

    private abstract class Tween
    {
        public GameObject target;
        public float time = 1f;
        public float elapsed;
        public bool started;

        public abstract void Begin();
        public abstract void Apply(float ratio);

        // Returns false once the tween is over or its object is gone.
        public bool Step(float dt)
        {
            if (target == null)
                return false;
            if (!started)
            {
                started = true;
                Begin();
            }
            elapsed += dt;
            float ratio = time <= 0f ? 1f : Mathf.Min(elapsed / time, 1f);
            Apply(ratio);
            return ratio < 1f;
        }
    }

    // Moves the world position's y to "y".
    private class MoveTween : Tween
    {
        public Hashtable args;
        /// <summary>
        /// Left unset, this is easeOutCubic, the enum's first value, where iTween's default is
        /// easeOutExpo. Of the position keys iTween accepts, the stub reads only "y".
        /// </summary>
        public EaseType ease;
        private Vector3 from, to;

        public override void Begin()
        {
            // A new move replaces a move already running on the same object.
            tweens.RemoveAll(t => t != this && t is MoveTween && t.target == target && t.started);
            from = target.transform.position;
            to = from;
            if (args.Contains("y")) to.y = Convert.ToSingle(args["y"]);
        }

        public override void Apply(float ratio)
        {
            target.transform.position = ratio >= 1f ? to : from + (to - from) * Ease(ease, ratio);
        }
    }

    // Shakes the local scale by up to "amount", fading out, then puts the scale back.
    private class ShakeScaleTween : Tween
    {
        public Vector3 amount;
        private Vector3 original;
        private bool first = true;

        public override void Begin()
        {
            original = target.transform.localScale;
        }

        public override void Apply(float ratio)
        {
            if (ratio >= 1f)
            {
                target.transform.localScale = original;
                return;
            }
            Vector3 shake = amount;
            if (!first)
            {
                float k = 1f - ratio;
                shake = new Vector3(UnityEngine.Random.Range(-amount.x * k, amount.x * k),
                    UnityEngine.Random.Range(-amount.y * k, amount.y * k),
                    UnityEngine.Random.Range(-amount.z * k, amount.z * k));
            }
            first = false;
            target.transform.localScale = original + shake;
        }
    }

    private static readonly List<Tween> tweens = new List<Tween>();
    private static iTween runner;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length; i += 2)
            table.Add(args[i], args[i + 1]);
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        args = Clean(args);
        var tween = new MoveTween { target = target, args = args };
        if (args.Contains("time")) tween.time = Convert.ToSingle(args["time"]);
        if (args.Contains("easetype")) tween.ease = (EaseType)args["easetype"];
        Add(tween);
    }

    public static void ShakeScale(GameObject target, Vector3 amount, float time)
    {
        Add(new ShakeScaleTween { target = target, amount = amount, time = time });
    }

    // Keys are matched without regard to case, as iTween does.
    private static Hashtable Clean(Hashtable args)
    {
        var clean = new Hashtable(args.Count);
        foreach (DictionaryEntry entry in args)
            clean[entry.Key.ToString().ToLowerInvariant()] = entry.Value;
        return clean;
    }

    private static void Add(Tween tween)
    {
        if (runner == null)
        {
            var go = new GameObject("~iTween");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<iTween>();
        }
        tweens.Add(tween);
    }

    private static float Ease(EaseType ease, float t)
    {
        switch (ease)
        {
            case EaseType.easeOutCubic:
                t -= 1f;
                return t * t * t + 1f;
            default:
                return t;
        }
    }

    private void Update()
    {
        float dt = Time.deltaTime;
        foreach (Tween tween in tweens.ToArray())
        {
            if (tweens.Contains(tween) && !tween.Step(dt))
                tweens.Remove(tween);
        }
    }

    internal static void Reset()
    {
        tweens.Clear();
        if (runner != null)
            Destroy(runner.gameObject);
        runner = null;
    }
}
