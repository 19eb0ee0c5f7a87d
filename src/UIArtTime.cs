/*
 * Builds an hours:minutes:seconds display from the inherited digit sprites, appending to the
 * grid's existing children. A colon image separates the fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIArtTime : UIArtNumbers
{
    public Sprite colon;
    
    public void ShowTime(int hours,int minites,int seconds)
    {

        // Values under 10 get a zero image first, then their own digits, so 7 minutes shows as 0
        // then 7.
        if (hours < 10)
        {
            AddNumber(0);
        }
        AddNumbers(hours);
        AddColon();
        
        if (minites < 10)
        {
            AddNumber(0);
        }
        AddNumbers(minites);
        AddColon();
        
        if (seconds < 10)
        {
            AddNumber(0);
        }
        AddNumbers(seconds);

    }
    protected void AddColon()
    {
        GameObject colonObject = new GameObject("colon ");
        Image img = colonObject.AddComponent<Image>();
        img.sprite = colon;
        img.transform.SetParent(numbersGrid, false);
    }
}
