using System.Collections.Generic;
using UnityEngine;

// The whole route: its biomes in driving order, the last one the safehouse.
public class RouteData : ScriptableObject
{
    public List<BiomeData> biomes = new List<BiomeData>();
}
