/*
 * Describes one biome of the route, serialized inline, with its stop list never null by default.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BiomeData
{
    public string biomeName;
    public Color fogColor;
    public AudioClip biomeMusic;
    public bool isSafehouse;
    public List<BusStopData> stops = new List<BusStopData>();
}
