using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UIExtension;
using CitrusFramework;
using I2.Loc;

/// <summary>
/// Class UIFriendMailView.
/// </summary>
public class UIFriendMailView : MonoBehaviour
{
    /// <summary>
    /// The non empty group
    /// </summary>
    public GameObject nonEmptyGroup;
    /// <summary>
    /// The empty group
    /// </summary>
    public GameObject emptyGroup;
    /// <summary>
    /// The mail item prefab
    /// </summary>
    public GameObject mailItemPrefab;
    /// <summary>
    /// The grid
    /// </summary>
    public Transform grid;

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
    }

    /// <summary>
    /// Called when [enable].
    /// </summary>
    void OnEnable()
    {
        // The view is refreshed before the listener is added, so it is current as soon as it is
        // enabled.
        UpdateView();
        CitrusEventManager.instance.AddListener<UpdateMailEvent>(OnUpdateMailEvent);
    }

    /// <summary>
    /// Called when [disable].
    /// </summary>
    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<UpdateMailEvent>(OnUpdateMailEvent);
    }

    /// <summary>
    /// Called when [update mail event].
    /// </summary>
    /// <param name="e">The e.</param>
    void OnUpdateMailEvent(UpdateMailEvent e)
    {
        UpdateView();
    }

    /// <summary>
    /// Updates the view.
    /// </summary>
    void UpdateView()
    {
        // The grid is only rebuilt when there are requests; the empty group covers the zero case.
        bool bNoRequest = (UserSocialManager.Instance.SocialSave.RequestsList.Count == 0);
        UpdateGroup(bNoRequest);
        if (!bNoRequest)
        {
            UpdateGrid();
        }
    }

    /// <summary>
    /// Updates the group.
    /// </summary>
    /// <param name="bEmpty">if set to <c>true</c> [b empty].</param>
    public void UpdateGroup(bool bEmpty)
    {
        nonEmptyGroup.SetActive(!bEmpty);
        emptyGroup.SetActive(bEmpty);
    }

    /// <summary>
    /// Updates the grid.
    /// </summary>
    void UpdateGrid()
    {
        int childCount = grid.childCount;
        int requestCount = UserSocialManager.Instance.SocialSave.RequestsList.Count;
        List<object> removeObjectList = new List<object>();
        for (int i = 0; i < requestCount; i++)
        {
            var requestObject = UserSocialManager.Instance.SocialSave.RequestsList[i];
            System.Collections.Generic.Dictionary<string, object> requestDictObject = requestObject as System.Collections.Generic.Dictionary<string, object>;
            // Requests without a "from" key are deleted on the server and removed from the local
            // list after the loop, because removing inside the loop would shift the indices.
            if (!requestDictObject.ContainsKey("from"))
            {
                string id = requestDictObject["id"] as string;
                Singleton<NetworkHost>.Instance.DeleteMessage(id);
                removeObjectList.Add(requestObject);
                if (i < childCount)
                {
                    grid.GetChild(i).gameObject.SetActive(false);
                }
                continue;
            }

            UIMailItem mailItem = null;
            // Row i matches request i; the row of a skipped request is hidden above.
            if (i < childCount)
            {
                mailItem = grid.GetChild(i).GetComponent<UIMailItem>();
                mailItem.gameObject.SetActive(true);
            }
            else
            {
                var mailItemObject = Instantiate(mailItemPrefab);
                TransformUtility.SetParent(mailItemObject.transform, grid, false);
                mailItem = mailItemObject.GetComponent<UIMailItem>();
            }
            mailItem.UpdateInformation(requestObject);
        }

        for (int i = 0; i < removeObjectList.Count; i++)
        {
            UserSocialManager.Instance.SocialSave.RequestsList.Remove(removeObjectList[i]);
        }

        removeObjectList.Clear();

        // Rows beyond requestCount are hidden. The count was taken before removals; the rows of
        // removed requests were hidden in the loop.
        for (int i = requestCount; i < childCount; i++)
        {
            grid.GetChild(i).gameObject.SetActive(false);
        }
        UpdateGroup(UserSocialManager.Instance.SocialSave.RequestsList.Count == 0);
    }
}
