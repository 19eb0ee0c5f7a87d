/*
 * A list row for a pending friend invite. UpdateInformation fills the name, starts the picture
 * download on NetworkHost's coroutine host, and keeps the invite id that GetInviteID returns.
 * ToggleCheckMark flips the check mark, which serves as the row's selected state.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIPendingFriend : MonoBehaviour {

    public Text name;
    public Image image;
    public Image checkMark;

    private string inviteID;
    // Use this for initialization
    void Start ()
    {
    }
	
	// Update is called once per frame
	void Update () {
	}

    public string GetInviteID()
    {
        return inviteID;
    }

    public void ToggleCheckMark()
    {
        // This tests activeInHierarchy, so while a parent is inactive the mark reads as hidden and
        // the toggle sets it active.
        if(checkMark.gameObject.activeInHierarchy)
        {
            checkMark.gameObject.SetActive(false);
        }else
        {
            checkMark.gameObject.SetActive(true);
        }
    }

    public void UpdateInformation(string friendName, string picture, string friendID)
    {
        name.text = friendName;
        NetworkHost.Instance.StartCoroutine(NetworkHost.Instance.UpdateImage(picture, image, false, string.Empty));
        inviteID = friendID;
    }
}
