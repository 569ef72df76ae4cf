// Small working replacement for Dented Pixel's LeanTween (only the tweens src/ starts): a hidden "~LeanTween" runner
// advances every tween each frame by Time.deltaTime and applies the eased value (position, scale or alpha).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LTDescr
{
    internal GameObject target;
    internal float time;
    internal float passed;
    internal bool started;
    internal Func<float, float> ease = LeanTween.Linear;
    internal Vector3 from;
    internal Vector3 to;
    internal Func<Vector3> readFrom; // read when the tween starts, as LeanTween does
    internal Action<Vector3> apply;

    /// <summary>
    /// Only these three eases can be set here, while LeanTween's LTDescr also offers setDelay,
    /// setOnComplete, loop setters and many other options.
    /// </summary>
    public LTDescr setEaseOutQuart() { ease = LeanTween.EaseOutQuart; return this; }
    public LTDescr setEaseOutBack() { ease = LeanTween.EaseOutBack; return this; }
    public LTDescr setEaseInBack() { ease = LeanTween.EaseInBack; return this; }

    // Returns false once the tween is over or its object is gone.
    internal bool Step(float dt)
    {
        if (target == null)
            return false;
        if (!started)
        {
            started = true;
            from = readFrom();
        }
        passed += dt;
        float ratio = time <= 0f ? 1f : Mathf.Min(passed / time, 1f);
        apply(ratio >= 1f ? to : from + (to - from) * ease(ratio));
        return ratio < 1f;
    }
}

public class LeanTween : MonoBehaviour
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static LeanTween runner;

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Push(gameObject, to, time, () => t.position, v => t.position = v);
    }

    // A RectTransform moves by its anchored position.
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        // Only x and y reach the target and the z of to is dropped, whereas LeanTween's
        // RectTransform move tweens anchoredPosition3D.
        return Push(rectTrans.gameObject, to, time, () => rectTrans.anchoredPosition,
            v => rectTrans.anchoredPosition = new Vector2(v.x, v.y));
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Push(gameObject, to, time, () => t.localScale, v => t.localScale = v);
    }

    // Sprites: the alpha of the object's SpriteRenderer and of its children's.
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        return Push(gameObject, new Vector3(to, 0f, 0f), time, () =>
        {
            SpriteRenderer sr = gameObject.GetComponent<SpriteRenderer>();
            return new Vector3(sr != null ? sr.color.a : 1f, 0f, 0f);
        }, v => SetAlpha(gameObject.transform, v.x, typeof(SpriteRenderer)));
    }

    // UI: the alpha of the Image on the RectTransform, and of the Images and Texts below it.
    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        return Push(rectTrans.gameObject, new Vector3(to, 0f, 0f), time, () =>
        {
            Image image = rectTrans.GetComponent<Image>();
            return new Vector3(image != null ? image.color.a : 1f, 0f, 0f);
        }, v => SetAlpha(rectTrans, v.x, typeof(Image), typeof(Text)));
    }

    // UI: the alpha of the Text on the RectTransform and of the Texts below it.
    public static LTDescr alphaText(RectTransform rectTransform, float to, float time)
    {
        return Push(rectTransform.gameObject, new Vector3(to, 0f, 0f), time, () =>
        {
            Text text = rectTransform.GetComponent<Text>();
            return new Vector3(text != null ? text.color.a : 1f, 0f, 0f);
        }, v => SetAlpha(rectTransform, v.x, typeof(Text)));
    }

    private static LTDescr Push(GameObject gameObject, Vector3 to, float time, Func<Vector3> readFrom, Action<Vector3> apply)
    {
        if (runner == null)
        {
            var go = new GameObject("~LeanTween");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<LeanTween>();
        }
        var tween = new LTDescr { target = gameObject, to = to, time = time, readFrom = readFrom, apply = apply };
        tweens.Add(tween);
        return tween;
    }

    private static void SetAlpha(Transform t, float a, params Type[] kinds)
    {
        foreach (Type kind in kinds)
        {
            Component c = t.GetComponent(kind);
            if (c is SpriteRenderer sr)
            {
                Color color = sr.color;
                color.a = a;
                sr.color = color;
            }
            else if (c is Image image)
            {
                Color color = image.color;
                color.a = a;
                image.color = color;
            }
            else if (c is Text text)
            {
                Color color = text.color;
                color.a = a;
                text.color = color;
            }
        }
        for (int i = 0; i < t.childCount; i++)
            SetAlpha(t.GetChild(i), a, kinds);
    }

    private void Update()
    {
        float dt = Time.deltaTime;
        foreach (LTDescr tween in tweens.ToArray())
        {
            if (!tween.Step(dt))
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

    internal static float Linear(float t) { return t; }

    internal static float EaseOutQuart(float t)
    {
        t -= 1f;
        return 1f - t * t * t * t;
    }

    private const float BackOvershoot = 1.70158f;

    internal static float EaseOutBack(float t)
    {
        t -= 1f;
        return t * t * ((BackOvershoot + 1f) * t + BackOvershoot) + 1f;
    }

    internal static float EaseInBack(float t)
    {
        return t * t * ((BackOvershoot + 1f) * t - BackOvershoot);
    }
}
