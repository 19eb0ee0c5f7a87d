/*
 * Redeems a gift code taken from a URL and reports progress through status and noGiftType, which
 * callers poll. UrlDown parses the type and code and sets Confirming. Verify posts the code to the
 * gift endpoint, and a zero error code leads to GetGift. GetGift fetches rewards through
 * BonusUtility.GetBonus, adds them to UserStatusManager and sets HasGift. Each failure path
 * handled here ends in NoGift with a reason.
 */
using CitrusFramework;
using System.Collections.Generic;
using UnityEngine;

public class GiftUtility : Singleton<GiftUtility>
{
    public enum Status
    {
        NotUrl,
        Confirming,
        NoGift,
        HasGift,
    }

    public enum NoGiftType
    {
        /// <summary>
        /// Verify casts the reply's error number straight to this enum, so NotExist is 16 and the
        /// following members are 17 to 20. Other nonzero numbers give unnamed values.
        /// </summary>
        NotExist = 16,
        RunOut,
        AlreadyGot,
        Channel,
        Error
    }

    private Status _status;
    private NoGiftType _noGiftTypy;
    private string _code;
    private string _type;

    private string _giftUrl = "gift/get";
    private string _bonusUrl = "bonus/get";

    public Status status
    {
        get { return _status; }
    }

    public NoGiftType noGiftType
    {
        get { return _noGiftTypy; }
    }

    /// <summary>
    /// Expects "type=" before the first "&amp;" and "code=" running to the end:
    /// "...type=a&amp;code=XYZ" gives type "a" and code "XYZ". Status is Confirming while the
    /// request is out. A URL missing any marker, or with "type=" after the first "&amp;", ends as
    /// NoGift with Error.
    /// </summary>
    public void UrlDown(string url)
    {
        _status = Status.Confirming;

        string head_type = "type=";
        string head_code = "code=";
        if (url.Contains(head_type) && url.Contains(head_code) && url.Contains("&") && url.IndexOf(head_type) < url.IndexOf("&"))
        {
            int index = url.IndexOf(head_type) + head_type.Length;
            int index_and = url.IndexOf("&");
            // _type is parsed and stored, but Verify sends only the code.
            _type = url.Substring(index, index_and - index);
            index = url.IndexOf(head_code) + head_code.Length;
            index_and = url.Length;
            _code = url.Substring(index, index_and - index);
            Verify();
        }
        else
        {
            NetWorkError();
        }
    }

    /// <summary>
    /// The channel sent is always "Android". A reply without an "error" field changes nothing, so
    /// status stays Confirming.
    /// </summary>
    private void Verify()
    {
        string channel = "Android";
        var data = new Dictionary<string, object>();
        data.Add("ProjectName","KeplerLite");
        data.Add("UDID", CitrusFramework.Singleton<NetworkHost>.Instance.GetUDID());
        data.Add("Channel", channel);
        data.Add("Code", _code);

        StartCoroutine(NetWorkUtility.WWWCall(_giftUrl, obj =>
        {
            if (obj.HasField("error"))
            {
                int error = (int) obj.GetField("error").n;
                if (error != 0)
                {
                    _noGiftTypy = (NoGiftType) error;
                    _status = GiftUtility.Status.NoGift;
                }
                else
                {
                    // HasGift
                    GetGift();
                }
            }
        }, NetWorkError, data, 10f));
    }

    private void GetGift()
    {
        // This singleton acts as the MonoBehaviour that hosts BonusUtility's coroutine. Rewards
        // are added before HasGift is set, and an empty or failed bonus fetch ends as NoGift with
        // Error.
        BonusUtility.GetBonus(this, (RewardList obj) =>
        {
            UserStatusManager.Instance.AddRewardList(obj);
            _status = GiftUtility.Status.HasGift;
        }, () =>
        {
            NetWorkError();
        });
    }

    private void NetWorkError()
    {
        _status = GiftUtility.Status.NoGift;
        _noGiftTypy = NoGiftType.Error;
    }

    private GiftType GetGiftType(string str)
    {
        GiftType type = GiftType.error;
        if (str.Contains("Coins"))
        {
            type = GiftType.Coins;
        }
        else if (str.Contains("Hammers"))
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
