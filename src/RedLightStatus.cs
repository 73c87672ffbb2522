using UnityEngine;

/// <summary>
/// Turns the first child light red while this group is the intersection's red group, green
/// otherwise.
/// </summary>
public class RedLightStatus : MonoBehaviour
{
    public int lightGroupId;
    public TrafficSimulation.Intersection intersection;

    private Light pointLight;

    // Start is called before the first frame update
    void Start()
    {
        // Expects the first child to carry the Light.
        pointLight = transform.GetChild(0).GetComponent<Light>();
        SetTrafficLightColor();
    }

    // Update is called once per frame
    void Update()
    {
        // Checked every frame, so the light follows the intersection with no event.
        SetTrafficLightColor();
    }

    private void SetTrafficLightColor()
    {
        if (lightGroupId == intersection.curLightRed)
            pointLight.color = new Color(1,0,0);
        else
            pointLight.color = new Color(0,1,0);
    }

}
