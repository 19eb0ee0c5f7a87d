/*
 * Event type with no data; only its type is used to signal.
 */
using UnityEngine;
using CitrusFramework;

public class AdExtraHammerFinishEvent : CitrusGameEvent
{
	
}
