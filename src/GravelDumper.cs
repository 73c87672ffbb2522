/*
 * Lets a vehicle carry one load of gravel. Touching a trigger tagged GravelStock loads it. When
 * the pitch bone's angle enters the dumping range, the load is dropped at the waypoint through the
 * hazard populator. The indicator shows whether gravel is carried.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class GravelDumper : MonoBehaviour
{
    private Transform m_ApparatusPitchBone;
    private HazardPopulator _hazards;
    
    public bool HasGravel { get; private set; }

    [SerializeField] private float _minimumDumpingRange;
    [SerializeField] private float _maxDumpingRange;
    [SerializeField] private Transform _gravelDropWaypoint;
    [SerializeField] private GameObject _hasGravelIndicator;

    private void Start()
    {
        m_ApparatusPitchBone = transform.FindRecursive("PITCH01");

        _hazards = FindObjectOfType<HazardPopulator>();
    }

    private void Update()
    {
        _hasGravelIndicator.SetActive(HasGravel);
        
        // localEulerAngles gives 0 to 360, so a tilt below zero, such as -5, reads as 355. Both
        // range bounds are exclusive.
        var currentPitch = m_ApparatusPitchBone.localEulerAngles.x;
        if (currentPitch > _minimumDumpingRange && currentPitch < _maxDumpingRange && HasGravel)
        {
            HasGravel = false;
            _hazards.GenerateGravelAt(_gravelDropWaypoint);
        }
        
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("GravelStock"))
        {
            HasGravel = true;
        }
        
    }
}
