/*
 * Fetches a device's pending bonus rewards from the server and returns them as a RewardList.
 * GetBonus posts a fixed project name, the device UDID and the app version through
 * NetWorkUtility.WWWCall. The request runs as a coroutine on the caller's MonoBehaviour. Every
 * BonusArray entry's Items are then flattened into MyReward objects, using GetGiftType to read
 * each type. For a finished request at most one callback runs: resultAction when at least one
 * valid reward was read, otherwise errorAction if one was given.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class BonusUtility
{
    static private string _bonusUrl = "bonus/get";
    static public void GetBonus( MonoBehaviour helper, Action<RewardList> resultAction, Action errorAction=null )
    {
        var data = new Dictionary<string, object>();
        data.Add("ProjectName", "KeplerLite");
        data.Add("UDID", CitrusFramework.Singleton<NetworkHost>.Instance.GetUDID() );
        data.Add("Version", Application.version);

        RewardList list = new RewardList();
        // The coroutine runs on helper, so it stops if helper's GameObject is destroyed or
        // deactivated, and then neither callback runs.
        helper.StartCoroutine(NetWorkUtility.WWWCall(_bonusUrl, obj =>
        {
            if (obj.HasField("BonusArray"))
            {
                List<JSONObject> _list = obj.GetField("BonusArray").list;
                foreach (var j in _list)
                {
                    if (j.HasField("Items"))
                    {
                        List<JSONObject> _rewards = j.GetField("Items").list;
                        foreach (var r in _rewards)
                        {
                            // Items lacking Type or Number are skipped without notice. Number is
                            // read as a float and cast to int, so 2.9 becomes 2.
                            if (r.HasField("Type") && r.HasField("Number"))
                            {
                                MyReward reward = new MyReward();
                                reward.type = GetGiftType(r.GetField("Type").str);
                                reward.value = (int)r.GetField("Number").n;
                                // Valid drops unknown types and amounts of zero or less. A reply
                                // in which every item fails this check ends in errorAction.
                                if( reward.Valid )
                                {
                                    list.list.Add(reward);
                                }
                            }
                        }
                    }
                }
            }

            // resultAction is invoked without a null check, so callers must supply it.
            if( list.list.Count > 0 )
            {
                resultAction.Invoke(list);
            }
            else if( errorAction != null )
            {
                errorAction.Invoke();
            }

        }, () => {
            if (errorAction != null)
            {
                errorAction.Invoke();
            }
        }, data, 10f));
    }

    /// <summary>
    /// Checks run in order and the first matching word wins. A string containing none of the four
    /// words maps to GiftType.error, which MyReward.Valid rejects.
    /// </summary>
    static private GiftType GetGiftType(string str)
    {
        GiftType type = GiftType.error;
        if( str.Contains( "Coins" ) )
        {
            type = GiftType.Coins;
        }
        else if( str.Contains( "Hammers" ) )
        {
            type = GiftType.Hammers;
        }
        else if (str.Contains("Lives"))
        {
            type = GiftType.Lives;
        }
        else if (str.Contains("UnlimitedLive"))
        {
            type = GiftType.UnlimitedLive;
        }

        return type;
    }
}
