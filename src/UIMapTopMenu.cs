using UnityEngine;
using CitrusFramework;

/// <summary>
/// The map's top menu. After lives are bought on the map, bWillShowEffect is set and the refill
/// effect plays once the restore-life view has closed.
/// </summary>
public class UIMapTopMenu : MonoBehaviour
{
    // Seconds the refill effect stays on.
    private const float EffectTime = 1.5f;

    public GameObject lifeEffect;

    [HideInInspector]
    public bool bWillShowEffect = false;

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<RestoreLifePostCloseEvent>(OnRestoreLifePostCloseEvent);
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<RestoreLifePostCloseEvent>(OnRestoreLifePostCloseEvent);
    }

    void OnRestoreLifePostCloseEvent(RestoreLifePostCloseEvent e)
    {
        if (!bWillShowEffect)
        {
            return;
        }
        bWillShowEffect = false;
        lifeEffect.SetActive(true);
        UnityTimer.Start(this, EffectTime, () =>
        {
            lifeEffect.SetActive(false);
        });
    }
}
