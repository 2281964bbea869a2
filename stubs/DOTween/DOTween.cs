// Stand-in for DOTween: linear tweens of a float or a transform's position, advanced each frame in
// scaled time by a kept updater object, as DOTween's own component does.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening;

public sealed class Tween
{
    internal Action<float> apply;
    internal float duration, elapsed;
    internal bool active = true;

    public IEnumerator WaitForCompletion() => new WaitUntil(() => !active);
}

public static class DOTween
{
    private static readonly List<Tween> tweens = new();
    private static DOTweenComponent updater;

    public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration)
    {
        float start = getter();
        return Add(t => setter(start + (endValue - start) * t), duration);
    }

    internal static Tween Add(Action<float> apply, float duration)
    {
        if (!updater) UnityEngine.Object.DontDestroyOnLoad(updater = new GameObject("[DOTween]").AddComponent<DOTweenComponent>());
        var tween = new Tween { apply = apply, duration = duration };
        tweens.Add(tween);
        return tween;
    }

    internal static void Advance()
    {
        foreach (Tween tween in tweens.ToArray())
        {
            tween.elapsed += Time.deltaTime;
            // Progress is applied linearly here, while DOTween's default ease is OutQuad, so
            // mid-tween positions differ from the real library.
            float t = Mathf.Clamp01(tween.elapsed / tween.duration);
            tween.apply(t);
            if (t >= 1f) tweens.Remove(tween);
            tween.active = t < 1f;
        }
    }
}

internal sealed class DOTweenComponent : MonoBehaviour
{
    private void Update() => DOTween.Advance();
}

public static class ShortcutExtensions
{
    public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
    {
        Vector3 start = target.position;
        return DOTween.Add(t => { if (target) target.position = start + (endValue - start) * t; }, duration);
    }
}
