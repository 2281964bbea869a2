/*
 * Sweeps an AudioLowPassFilter's cutoff from startCutoff to endCutoff over duration seconds with
 * smoothstep easing.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioLowPassFilter))]
public class LowPassAudioLerp : MonoBehaviour
{
    [Header("Cutoff (Hz)")]
    [SerializeField] private float startCutoff = 600f;
    [SerializeField] private float endCutoff   = 22000f;

    [Header("Timing")]
    [SerializeField] private float duration = 2f;

    [SerializeField] private AudioLowPassFilter lowPass;

    private void OnEnable()
    {
        if (!lowPass)
            lowPass = GetComponent<AudioLowPassFilter>();
    }

    // Call this to kick off the rack-closing effect (e.g. after music track 1 ends).
    public void StartLowPass()
    {
        // Restarting cancels any sweep in progress, so only one coroutine writes the cutoff.
        StopAllCoroutines();
        lowPass.cutoffFrequency = startCutoff;
        StartCoroutine(Run());
    }

    private IEnumerator Run()
    {
        float t = 0f;

        while (t < duration)
        {
            // Unscaled time keeps the sweep running even when Time.timeScale is 0.
            t += Time.unscaledDeltaTime;

            float normalized = Mathf.Clamp01(t / duration);
            // Smoothstep eases both ends: 0.25 becomes 0.156, and 0.5 stays 0.5.
            normalized = normalized * normalized * (3f - 2f * normalized);

            lowPass.cutoffFrequency = Mathf.Lerp(startCutoff, endCutoff, normalized);
            yield return null;
        }

        // Snaps to the exact end value after the final frame.
        lowPass.cutoffFrequency = endCutoff;
    }
}
