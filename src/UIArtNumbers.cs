using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class UIArtNumbers : MonoBehaviourEx
{
    public Transform numbersGrid;
    public List<Sprite> numbers;

    /// <summary>
    /// ShowNumbers indexes numbers by digit 0 to 9, so ten sprites are needed.
    /// </summary>
    void Start()
    {
        if (numbers.Count < 10)
        {
            CitrusFramework.GameDebug.LogError("Please check the pictures of number!");
        }
    }

    public void ShowNumbers(int num)
    {
        TransformUtility.KillChildren(numbersGrid);

        AddNumbers(num);
    }
    #region internal function
    /// <summary>
    /// Digits are added from the lowest up, each placed before the ones added so far, so 42 adds 2
    /// and then 4 before it; zero or a negative value adds nothing.
    /// </summary>
    protected void AddNumbers(int num)
    {
        int first = numbersGrid.childCount;
        while(num > 0)
        {
            AddNumber(num % 10);
            numbersGrid.GetChild(numbersGrid.childCount - 1).SetSiblingIndex(first);
            num /= 10;
        }
    }

    protected void AddNumber(int index)
    {
        GameObject num = new GameObject("Num "+ index);
        Image img = num.AddComponent<Image>();
        img.sprite = numbers[index];
        img.transform.SetParent(numbersGrid, false);
    }

    #endregion
}
