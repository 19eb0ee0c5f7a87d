using UnityEngine;
using CitrusFramework;
using UIExtension;
using I2.Loc;

/// <summary>
/// Class UIFetchingCircle.
/// </summary>
public class UIFetchingCircle : MonoBehaviour
{
    /// <summary>
    /// The rotation speed
    /// </summary>
    const float rotationSpeed = 100f;

    /// <summary>
    /// Starts this instance.
    /// </summary>
    void Start()
    {
    }

    /// <summary>
    /// Updates this instance.
    /// </summary>
    void Update()
    {
        float curAngle = transform.eulerAngles.z;
        // Turns clockwise at 100 degrees per second; at 60 fps that is about 1.67 degrees per
        // frame.
        float targetAngle = curAngle - Time.deltaTime * rotationSpeed;
        transform.eulerAngles = new Vector3(0.0f, 0.0f, targetAngle);
    }

    /// <summary>
    /// Called when [enable].
    /// </summary>
    void OnEnable()
    {
        // Each time the spinner is enabled, it starts again from zero rotation.
        transform.eulerAngles = Vector3.zero;
    }
}
