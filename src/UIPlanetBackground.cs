/*
 * Scrolls two background layers at their own rates as the planet grid moves. Start caches the grid
 * and an offset built from the cell height and the canvas reference height. Each frame the grid's
 * y plus that offset is scaled by each layer's factor, then wrapped by its repeat length so the
 * layer tiles.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlanetBackground : MonoBehaviour
{
    public Transform mostBackGroup;
    public float mostBackFactor;
    public int mostBackRepeat;

    public Transform cloudGroup;
    public float cloudFactor;
    public int cloudRepeat;

    private Transform grid;
    private float gridOffset;
    private float referenceY;

    void Start ()
    {
        grid = GameMenuMain.Instance.PlanetIndex.GetComponent<UIPlanetIndexView>().planetGrid;
        referenceY = GameMenuMain.Instance.PlanetIndex.GetComponentInParent<CanvasScaler>().referenceResolution.y;

        // The offset is 1.5 cell heights minus half the reference height.
        gridOffset = grid.GetComponent<GridLayoutGroup>().cellSize.y * 1.5f - referenceY / 2.0f;
    }

    void Update ()
    {
        float offsetY;

        offsetY = (grid.localPosition.y + gridOffset) * mostBackFactor;
        mostBackGroup.localPosition = new Vector3(0.0f, GetCorrectYPosition(offsetY, mostBackRepeat));

        offsetY = (grid.localPosition.y + gridOffset) * cloudFactor;
        cloudGroup.localPosition = new Vector3(0.0f, GetCorrectYPosition(offsetY, cloudRepeat));
    }

    /// <summary>
    /// Wraps a position into the range -repeat to 0. With repeat 100, 250 gives offset 2 and 250 -
    /// 200 - 100 = -50. An input of -250 gives offset -2 and -250 + 200 = -50. repeat must be
    /// non-zero, because the integer division throws on 0.
    /// </summary>
    float GetCorrectYPosition(float originalY, int repeat)
    {
        int offset = (int)originalY / repeat;
        if (originalY > 0)
        {
            return originalY - offset * repeat - repeat;
        }
        else
        {
            return originalY - offset * repeat;
        }
    }
}
