/*
 * Event that carries a child index, set once through the constructor.
 */
using UnityEngine;
using CitrusFramework;

public class CenterFinishEvent : CitrusGameEvent {
     public int childIndex = 0;
     public CenterFinishEvent(int index) {
          childIndex = index;
     }
}
