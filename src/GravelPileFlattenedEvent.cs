/*
 * Copies the pile's position when the event is built, so the position stays usable after the pile
 * is destroyed.
 */
using UnityEngine;

internal class GravelPileFlattenedEvent : GameEvent
{

    public GravelPileFlattenedEvent(GameObject gameObject)
    {
        this.gameObject = gameObject;
        AtPosition = gameObject.transform.position;
    }

    public Vector3 AtPosition { get; }

    private GameObject gameObject;
}
