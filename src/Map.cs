/*
 * Holds two inspector-assigned tile arrays: the positions of one serve as hazard waypoints, and
 * the other is searched for the tile nearest a point.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Map : MonoBehaviour
{
    [SerializeField] GameObject[] _tilesWhichCanHaveHazards;

    public IEnumerable<Vector3> GetHazardWaypoints()
    {
        return _tilesWhichCanHaveHazards.Select(t => t.transform.position);
    }

    internal GameObject GetClosestTileTo(Vector3 p)
    {
        // Sorts every tile by distance on each call; First throws if _tiles is left at its empty
        // default.
        return _tiles.OrderBy(t => Vector3.Distance(p, t.transform.position)).First();
    }

    [SerializeField] GameObject[] _tiles = new GameObject[0];
}
