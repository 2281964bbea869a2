/*
 * One stop's ambience clip and the passengers spawned there.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BusStopData
{
    public AudioClip ambienceClip;
    public List<PassengerData> passengers = new List<PassengerData>();
}
