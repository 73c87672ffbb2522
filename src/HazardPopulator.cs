/*
 * Places hazards when the scene starts and can drop gravel when asked. Start copies the map's
 * hazard waypoints into a working list, then takes one random entry for a rockfall and another for
 * a pothole. Each entry taken is removed from the list, so the two hazards never reuse the same
 * entry. The pothole is also given the map tile closest to its position. Every spawned object is
 * parented under this component's transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class HazardPopulator : MonoBehaviour
{
    [SerializeField] Map _map;

    /// <summary>
    /// Hazard positions still unused; entries are removed as hazards claim them.
    /// </summary>
    List<Vector3> _freeHazardWaypoints;

    [SerializeField] GameObject _rockfallPrefab;
    [SerializeField] GameObject _potholePrefab;
    [SerializeField] GameObject _gravelPrefab;

    void Start()
    {
        // init waypoint slot list
        _freeHazardWaypoints = _map.GetHazardWaypoints().ToList();
        
        // rockfall in a random location
        RockfallInRandomLocation();
        
        // pothole at a random waypoint
        PotholeAtRandomWaypoint();
    }

    void PotholeAtRandomWaypoint()
    {
        var p = pop_free_hazard_waypoint();
        PotholeAt(p);
    }

    Vector3 pop_free_hazard_waypoint()
    {
        // The integer overload of Random.Range excludes its upper bound, so with 5 waypoints the
        // index is 0 to 4.
        var randomIndex = Random.Range(0, _freeHazardWaypoints.Count);
        return _freeHazardWaypoints.UnorderedRemove(randomIndex);
    }

    internal void GenerateGravelAt(Transform gravelDropWaypoint)
    {
        // Only the waypoint's position is used; the yaw comes from the integer overload, so it is
        // a whole number of degrees from 0 to 359.
        Instantiate(_gravelPrefab, gravelDropWaypoint.position
            , Quaternion.Euler(0, Random.Range(0, 360), 0)
            , transform);
    }

    void RockfallInRandomLocation()
    {
        Vector3 p = pop_free_hazard_waypoint();
        RockfallAt(p);
    }

    void PotholeAt(Vector3 p)
    {
        var newPothole = Instantiate(_potholePrefab, p, Quaternion.identity
            , transform);
        // The tile is looked up from the pothole's spawn position, using the full tile list rather
        // than the hazard-capable subset.
        newPothole.GetComponent<Pothole>().SetUpWithTile(_map.GetClosestTileTo(p));
    }

    void RockfallAt(Vector3 freeHazardWaypoint)
    {
        Instantiate(_rockfallPrefab, freeHazardWaypoint, Quaternion.identity
            , transform);
    }

    void Update()
    {
        
    }
}
