using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves each active biome's lamps toward negative X while the bus is Driving. A lamp at or below
/// rearThreshold jumps forward by the biome's full range. Speed eases up with acceleration and down
/// with deceleration.
/// </summary>
public class LampScroller : MonoBehaviour
{
    [Header("Scrolling")]
    [SerializeField] private float scrollSpeed = 30f;

    [Header("Easing")]
    [Tooltip("How quickly the scroll speed ramps up when the bus starts driving (units/sec²).")]
    [SerializeField] private float acceleration = 20f;
    [Tooltip("How quickly the scroll speed ramps down when the bus stops (units/sec²).")]
    [SerializeField] private float deceleration = 8f;

    [Header("Biomes")]
    [SerializeField] private BiomeLamps[] biomes;

    [Header("Transition")]
    [Tooltip("How many upcoming outgoing lamps (sorted nearest-first) to leave as " +
             "old-biome during a biome transition. They cover terrain tiles still " +
             "sliding off. Remaining upcoming lamps are pushed off-screen immediately.")]
    [SerializeField] private int transitionKeepLamps = 4;

    protected float _currentSpeed;

    private void Update()
    {
        float targetSpeed = (GameFlowManager.Instance != null &&
                             GameFlowManager.Instance.CurrentPhase == GameFlowManager.GamePhase.Driving)
            ? scrollSpeed : 0f;

        // Deceleration applies whenever speed is at or above target. At the defaults, stopping
        // from 30 takes 30 / 8 = 3.75 s.
        float accel = _currentSpeed < targetSpeed ? acceleration : deceleration;
        _currentSpeed = Mathf.MoveTowards(_currentSpeed, targetSpeed, accel * Time.deltaTime);

        if (_currentSpeed <= 0f) return;

        float delta = _currentSpeed * Time.deltaTime;

        foreach (BiomeLamps biome in biomes)
        {
            if (biome.lamps == null || biome.lamps.Length == 0) continue;
            // The first lamp stands for the whole set: if it is inactive in the hierarchy, the
            // biome is skipped.
            if (!biome.lamps[0].gameObject.activeInHierarchy) continue;

            // Example: -270 to 270 gives 540, so a lamp reaching -271 moves to 269.
            float fullRange = biome.frontThreshold - biome.rearThreshold;

            foreach (Transform lamp in biome.lamps)
            {
                Vector3 pos = lamp.position;
                pos.x -= delta;

                if (!biome.noWrap && pos.x <= biome.rearThreshold)
                    pos.x += fullRange;

                lamp.position = pos;
            }

            // Once force-placed lamps have all slid out of the frustum, clean
            // up and let any subsequently-activated lamps wrap normally.
            if (biome.noWrap && (biome.lamps.Length == 0 ||
                                 !biome.lamps[0].gameObject.activeInHierarchy))
                biome.noWrap = false;
        }
    }

    // Called by GameFlowManager before activating the incoming biome's root.
    // The per-biome rear/front positional formula can't distinguish old and new
    // biomes during a transition, so we force-place lamps directly here.
    // Sorts by X rather than relying on hierarchy order: lamp roots can't be renamed
    // and their child order is unreliable at this call site.
    public void PrepareTransition(int outgoingIndex, int incomingIndex)
    {
        // Out-of-range indices or empty lamp arrays make this a no-op.
        if (outgoingIndex < 0 || outgoingIndex >= biomes.Length) return;
        if (incomingIndex < 0 || incomingIndex >= biomes.Length) return;

        BiomeLamps outgoing = biomes[outgoingIndex];
        BiomeLamps incoming = biomes[incomingIndex];

        if (outgoing.lamps == null || outgoing.lamps.Length == 0) return;
        if (incoming.lamps == null || incoming.lamps.Length == 0) return;

        // Uniform spacing derived from the outgoing biome's range
        float spacing = (outgoing.frontThreshold - outgoing.rearThreshold) / outgoing.lamps.Length;

        // Find the rearmost outgoing X — new lamps must start behind all existing ones,
        // regardless of which lamp has the highest hierarchy index.
        float rearMost = float.MinValue;
        foreach (Transform lamp in outgoing.lamps)
            if (lamp != null && lamp.position.x > rearMost)
                rearMost = lamp.position.x;

        // Sort upcoming lamps by proximity to the player-side threshold (smallest X first)
        var upcoming = new List<Transform>();
        foreach (Transform lamp in outgoing.lamps)
            if (lamp != null && lamp.position.x > 0f) upcoming.Add(lamp);
        upcoming.Sort((a, b) => a.position.x.CompareTo(b.position.x));

        // Keep the nearest N lamps as-is — they cover terrain still sliding off screen.
        // Push the rest beyond the rear threshold immediately so new biome lamps can slide in.
        int slot = 0;
        // The first transitionKeepLamps entries stay put. The rest land at rearThreshold -
        // spacing, then -2·spacing, and so on: -315, -360 with the defaults.
        for (int i = transitionKeepLamps; i < upcoming.Count; i++)
        {
            Vector3 pos = upcoming[i].position;
            pos.x = outgoing.rearThreshold - spacing * ++slot;
            upcoming[i].position = pos;
        }

        // Place new lamps at rearMost + spacing, +2*spacing, etc.
        // Sort by X so placement order is independent of hierarchy indices.
        Transform[] sortedIncoming = (Transform[])incoming.lamps.Clone();
        System.Array.Sort(sortedIncoming, (a, b) => a.position.x.CompareTo(b.position.x));
        for (int i = 0; i < sortedIncoming.Length; i++)
        {
            Vector3 pos = sortedIncoming[i].position;
            // Incoming lamps line up at the largest outgoing X + spacing, +2·spacing and onward,
            // in X order.
            pos.x = rearMost + spacing * (i + 1);
            sortedIncoming[i].position = pos;
        }

        // Suppress positional wrap for the outgoing biome — new lamps are already
        // placed behind the rear threshold and must not be teleported forward.
        outgoing.noWrap = true;
    }
}

[System.Serializable]
public class BiomeLamps
{
    [Tooltip("All lamp transforms for this biome. They will scroll and wrap within the thresholds below.")]
    public Transform[] lamps;

    [Tooltip("Lamps wrap when their X position falls at or below this value.")]
    public float rearThreshold = -270f;

    [Tooltip("Used to compute wrap distance: wrapAmount = frontThreshold - rearThreshold.")]
    public float frontThreshold = 270f;

    /// <summary>
    /// Runtime-only, so it always starts false and is never saved with the asset.
    /// </summary>
    [System.NonSerialized] public bool noWrap;
}
