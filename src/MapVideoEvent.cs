/*
 * Declares an event type that carries no data beyond being a WelnetoGameEvent.
 */
using UnityEngine;
using WelnetoFramework;

public class MapVideoEvent : WelnetoGameEvent
{
    public MapVideoEvent()
    {

    }
}
