using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One Facebook friend row: name, picture (the default one; pictures are not downloaded), a check
/// mark for selection, and the friend's Facebook id.
/// </summary>
public class UICurrentFriend : MonoBehaviour
{
    public Image checkMark;
    public Image questionMark;
    public Image image;
    public Sprite defaultImage;
    public Text nameText;

    string mFacebookId;
    string mPictureUrl;

    public void UpdateInformation(string friendName, string pictureUrl, string id)
    {
        nameText.text = friendName;
        mPictureUrl = pictureUrl;
        mFacebookId = id;
        image.sprite = defaultImage;
    }

    public string GetFriendFacebookID()
    {
        return mFacebookId;
    }
}
