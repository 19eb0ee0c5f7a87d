using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using CitrusFramework;

/// <summary>
/// Shows a single reward: the image whose index matches the reward type, plus a count label.
/// </summary>
public class UIReward : MonoBehaviour 
{
    public List<GameObject> images; 
    public Text number;

    void Start () 
    {
    }

    void Update () 
    {
    }

    public void Setup( MyReward reward, string extraText = "x" )
    {
        for( int i = 0; i < images.Count; i ++ )
        {
            // Relies on the order of images matching the GiftType enum values.
            images[i].SetActive( i == (int) reward.type );
        }

		if( reward.type == GiftType.UnlimitedLive)
		{
			// Unlimited lives are shown as hours, for example 2 becomes "2h"; other rewards get
			// the prefix, for example "x5".
			number.text    = reward.value.ToString() + "h";
		}
		else
		{
	        number.text    = extraText + reward.value.ToString();
		}
    }

    /// <summary>
    /// One active cell per reward in the grid: cells already there are reused, missing ones are
    /// made from the prefab, and the cells left over are hidden.
    /// </summary>
    public static void ShowInGrid( Transform grid, GameObject prefab, IList<int> ids, IList<int> counts )
    {
        for( int i = 0; i < ids.Count; ++i )
        {
            GameObject cell;
            if( i < grid.childCount )
            {
                cell = grid.GetChild( i ).gameObject;
            }
            else
            {
                cell = Instantiate( prefab );
                cell.transform.SetParent( grid, false );
            }
            cell.SetActive( true );
            cell.GetComponent<UIReward>().UpdateInformation( ids[i], counts[i] );
        }
        for( int i = ids.Count; i < grid.childCount; ++i )
        {
            grid.GetChild( i ).gameObject.SetActive( false );
        }
    }

    public void UpdateInformation( int id, int count )
    {
		MyReward reward = new MyReward();
		reward.value = count;

		if( id == (int)ConsumableItem.COIN )
		{
			reward.type = GiftType.Coins;
		}
		else if( id == (int)ConsumableItem.HAMMER )
		{
			reward.type = GiftType.Hammers;
		}
		else if( id == (int)NonConsumableItem.HEART )
		{
			reward.type = GiftType.Lives;
		}
		else if( id == 1001 )
		{
			reward.type = GiftType.UnlimitedLive;
		}

		// Ids that match no branch keep the default type, Coins, so the check below always passes
		// and they are shown as coins.
		if( reward.type != GiftType.error )
			Setup( reward );
    }
}
