/*
 * Fills the notice grid with up to three cells built from notice entries 1 to 3, each paired with
 * the sprite at its slot number.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISystemNoticeCell : MonoBehaviour
{
    public Text title;
    public Text desc;
    public Image image;
    public List<Sprite> spriteArray;

    void Start()
    {

    }

    void Update()
    {

    }

    public void UpdateInformation(GameDataNotice notice, int index)
    {
        title.text = notice.Name;
        desc.text = notice.Desc;
        image.sprite = spriteArray[index];
    }
}

public class UISystemNoticeView : MonoBehaviour
{
    public Image largeImage;
    public GridLayoutGroup grid;
    public GameObject cellPrefab;

    const int MaxCell = 3;

    void Start ()
    {
        int childCount = grid.transform.childCount;
        // Removes any cells already in the grid before new ones are added.
        for(int i = childCount - 1; i >= 0; i--)
        {
            Destroy(grid.transform.GetChild(i).gameObject);
        }

        Dictionary<int, GameDataManager.IDataWrapper> dataDict = GameNoticeManager.Instance.NoticeDic;

		for( int i = 0; i < MaxCell; i++ )
        {
            // A missing id is skipped, but the sprite index stays i. Example: if only notice 2
            // exists, it gets spriteArray[1].
            if (dataDict.ContainsKey(i + 1))
            {
                GameDataNotice data = dataDict[i + 1] as GameDataNotice;

                GameObject cellObj = Instantiate(cellPrefab);
                cellObj.transform.SetParent(grid.transform, false);
                UISystemNoticeCell cell = cellObj.GetComponent<UISystemNoticeCell>();
                cell.UpdateInformation(data, i);
            }
        }
	}

	void Update ()
    {
		
	}
}
