using UnityEngine;

public class BusStopScroller : MonoBehaviour
{
    // Called by GameFlowManager when the bus leaves this stop's biome.
    public void Retire()
    {
        gameObject.SetActive(false);
    }
}
