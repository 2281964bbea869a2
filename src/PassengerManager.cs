/*
 * Seats each stop's riders, keeps them in riders and removes them on departure, raising an event
 * when boarding or a departure round ends. Each rider is a new object parented to its seat and
 * holding its own copy of the route's data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PassengerManager : MonoBehaviour
{
    [Header("Seats")]
    [SerializeField] private Transform[] seats;

    public event Action OnAllPassengersBoarded;
    public event Action OnAllDeparturesComplete;

    private readonly List<Passenger> riders = new List<Passenger>();

    public void SpawnPassengersForStop(BusStopData stop)
    {
        foreach (PassengerData data in stop.passengers)
        {
            // A seat is free when no rider is parented to it, so seats fill in array order and
            // reuse the ones emptied by departures.
            Transform seat = Array.Find(seats, s => !riders.Exists(r => r.transform.parent == s));
            var rider = new GameObject(data.passengerName);
            rider.transform.position = seat.position;
            rider.transform.SetParent(seat);
            Passenger passenger = rider.AddComponent<Passenger>();
            passenger.Data = data.Copy();
            riders.Add(passenger);
        }
        // Raised once per stop, even when it had no passengers.
        OnAllPassengersBoarded?.Invoke();
    }

    // Riders stamped Denied get off at the next stop.
    public void ProcessDepartures()
    {
        // FindAll gives a separate list, so Remove can edit riders while walking it.
        Remove(riders.FindAll(r => r.Data.Stamp == IDStamp.Denied));
        OnAllDeparturesComplete?.Invoke();
    }

    public void DepartAllPassengers()
    {
        Remove(new List<Passenger>(riders));
        OnAllDeparturesComplete?.Invoke();
    }

    /// <summary>
    /// Unlike DepartAllPassengers, raises no event.
    /// </summary>
    public void ClearAllPassengers()
    {
        Remove(new List<Passenger>(riders));
    }

    /// <summary>
    /// The live list, so callers see later changes.
    /// </summary>
    public List<Passenger> GetActivePassengers() => riders;

    // Counts the riders still welcome aboard: everyone not stamped Denied.
    public (int humans, int total) GetPassengerCounts()
    {
        // Mara approved, Tobias unstamped and the Lodger denied give (1, 2): Tobias counts toward
        // total but not humans.
        int humans = 0, total = 0;
        foreach (Passenger p in riders)
        {
            if (p.Data.Stamp == IDStamp.Denied) continue;
            total++;
            if (p.Data.isHuman) humans++;
        }
        return (humans, total);
    }

    private void Remove(List<Passenger> leaving)
    {
        foreach (Passenger p in leaving)
        {
            riders.Remove(p);
            // The rider is already out of the list, so a Destroy that is not immediate cannot
            // leave it counted.
            Destroy(p.gameObject);
        }
    }
}
