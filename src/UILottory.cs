using UnityEngine;

/// <summary>
/// The lottery view of the level scene (GameMain.LottoryView); the level shows no lottery.
/// </summary>
public class UILottory : MonoBehaviour
{
}
