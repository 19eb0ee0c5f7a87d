using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An icon with a name and a bottom text, for an object with an id (character, skill, item).
/// </summary>
public class UIObject : MonoBehaviour
{
    public Image image;
    public Text nameText;
    public Text bottomText;

    [HideInInspector]
    public int Id;

    public void SetUIObject(int id, Sprite sprite, string name)
    {
        SetUIObject(id, sprite);
        nameText.text = name;
    }

    public void SetUIObject(int id, Sprite sprite)
    {
        Id = id;
        image.sprite = sprite;
    }

    public void SetBottomText(string desc)
    {
        bottomText.text = desc;
    }
}

public class UIItem : UIObject
{
}
