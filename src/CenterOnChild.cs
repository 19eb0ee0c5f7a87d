using UnityEngine;
using CitrusFramework;

/// <summary>
/// Centres a scrolled grid on one of its children: the child nearest to this object's centre is
/// moved onto it, and CenterFinishEvent tells which child that is.
/// </summary>
public class CenterOnChild : MonoBehaviour
{
    public Transform grid;

    public void Init()
    {
        if (grid.childCount == 0)
        {
            return;
        }
        int nearest = 0;
        float nearestDistance = float.MaxValue;
        for (int i = 0; i < grid.childCount; ++i)
        {
            float distance = Mathf.Abs(grid.GetChild(i).position.y - transform.position.y);
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearest = i;
            }
        }
        float offset = transform.position.y - grid.GetChild(nearest).position.y;
        grid.position = new Vector3(grid.position.x, grid.position.y + offset, grid.position.z);
        CitrusEventManager.instance.Raise(new CenterFinishEvent(nearest));
    }
}
