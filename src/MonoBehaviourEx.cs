using UnityEngine;

// The base of the game's behaviours that take part in the level scene.
public class MonoBehaviourEx : MonoBehaviour
{
}
