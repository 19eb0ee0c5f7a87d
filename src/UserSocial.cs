using System.Collections.Generic;

namespace SampleClassLibrary
{
    /// <summary>
    /// The current user's social save: friends as the server sends them, the friend info cache,
    /// friends' level progress, help requests, and store receipts waiting for their check.
    /// Loaded when made; Save writes it to the "UserSocial" file under the user's id.
    /// </summary>
    public class UserSocial : UserData
    {
        public static string SaveName = "UserSocial";

        /// <summary>
        /// Friends who play the game, each a dictionary with "id", "name" and
        /// "picture" / "data" / "url".
        /// </summary>
        public List<object> CurrentFriendList = new List<object>();

        /// <summary>
        /// Friends who can be invited, in the same form.
        /// </summary>
        public List<object> PendingFriendList = new List<object>();

        /// <summary>
        /// The current friends by id.
        /// </summary>
        public Dictionary<string, object> CurrentFriendDictionary = new Dictionary<string, object>();

        /// <summary>
        /// Level id to the id of a friend whose progress is at that level.
        /// </summary>
        public Dictionary<int, string> FriendProgress = new Dictionary<int, string>();

        public List<string> FriendIDs = new List<string>();

        /// <summary>
        /// Requests received from friends, each a dictionary with "id" and "from".
        /// </summary>
        public List<object> RequestsList = new List<object>();

        /// <summary>
        /// Friends who helped unlock the next world.
        /// </summary>
        public List<string> HelpedFriends = new List<string>();

        /// <summary>
        /// Friends asked for lives today.
        /// </summary>
        public List<string> RequestStaminaFacebookIds = new List<string>();

        /// <summary>
        /// Friends asked today to unlock a world.
        /// </summary>
        public List<string> RequestUnlockFacebookIds = new List<string>();

        /// <summary>
        /// Receipt id to its purchase.
        /// </summary>
        public Dictionary<string, IAPData> VerityIAPDic = new Dictionary<string, IAPData>();

        /// <summary>
        /// Friend id to the friend's info as last fetched.
        /// </summary>
        public Dictionary<string, FriendInfo> FriendInfoDic = new Dictionary<string, FriendInfo>();

        private string mLastDay = string.Empty;

        public UserSocial(string userId)
        {
            Load();
        }

        public bool TrytoGetFriendInfo(string id, out FriendInfo result)
        {
            return FriendInfoDic.TryGetValue(id, out result);
        }

        /// <summary>
        /// The state of a receipt; a receipt not kept here counts as ended.
        /// </summary>
        public IAPData.IAPState GetIAPState(string receipt)
        {
            IAPData data;
            if (VerityIAPDic.TryGetValue(receipt, out data))
            {
                return data.State;
            }
            return IAPData.IAPState.End;
        }

        /// <summary>
        /// Moves a kept receipt to the state and saves, so the state survives a restart.
        /// </summary>
        public void SetIAPState(string receipt, IAPData.IAPState state)
        {
            IAPData data;
            if (VerityIAPDic.TryGetValue(receipt, out data))
            {
                data.State = state;
                Save();
            }
        }

        /// <summary>
        /// True while a kept receipt is bought but not yet granted (its check not finished).
        /// </summary>
        public bool ReceiptWaiting(string receipt)
        {
            IAPData.IAPState state = GetIAPState(receipt);
            return VerityIAPDic.ContainsKey(receipt) && (state == IAPData.IAPState.FinishPurchase || state == IAPData.IAPState.BeginVerify);
        }

        /// <summary>
        /// On the first call of a day, forgets which friends were asked for lives or unlocks.
        /// </summary>
        public void UpdatePerDay()
        {
            string today = UnbiasedTime.Instance.Now().ToString("yyyyMMdd");
            if (today != mLastDay)
            {
                mLastDay = today;
                RequestStaminaFacebookIds.Clear();
                RequestUnlockFacebookIds.Clear();
                Save();
            }
        }

        public override void Read(ES2Reader reader)
        {
            if (TagExists("IAP"))
            {
                VerityIAPDic = reader.ReadDictionary<string, IAPData>(TagWithId("IAP"));
            }
            if (TagExists("FriendInfo"))
            {
                FriendInfoDic = reader.ReadDictionary<string, FriendInfo>(TagWithId("FriendInfo"));
            }
            if (TagExists("FriendProgress"))
            {
                FriendProgress = reader.ReadDictionary<int, string>(TagWithId("FriendProgress"));
            }
            if (TagExists("Ids"))
            {
                Dictionary<string, List<string>> ids = reader.ReadDictionary<string, List<string>>(TagWithId("Ids"));
                FriendIDs = ids["FriendIDs"];
                HelpedFriends = ids["HelpedFriends"];
                RequestStaminaFacebookIds = ids["RequestStamina"];
                RequestUnlockFacebookIds = ids["RequestUnlock"];
            }
            if (TagExists("Friends"))
            {
                Dictionary<string, string> friends = reader.ReadDictionary<string, string>(TagWithId("Friends"));
                CurrentFriendList = MiniJSON.Json.Deserialize(friends["CurrentFriendList"]) as List<object>;
                PendingFriendList = MiniJSON.Json.Deserialize(friends["PendingFriendList"]) as List<object>;
                RequestsList = MiniJSON.Json.Deserialize(friends["RequestsList"]) as List<object>;
                CurrentFriendDictionary = MiniJSON.Json.Deserialize(friends["CurrentFriendDictionary"]) as Dictionary<string, object>;
                mLastDay = friends["Day"];
            }
        }

        public override void Write(ES2Writer writer)
        {
            writer.Write<string, IAPData>(VerityIAPDic, TagWithId("IAP"));
            writer.Write<string, FriendInfo>(FriendInfoDic, TagWithId("FriendInfo"));
            writer.Write<int, string>(FriendProgress, TagWithId("FriendProgress"));

            Dictionary<string, List<string>> ids = new Dictionary<string, List<string>>();
            ids["FriendIDs"] = FriendIDs;
            ids["HelpedFriends"] = HelpedFriends;
            ids["RequestStamina"] = RequestStaminaFacebookIds;
            ids["RequestUnlock"] = RequestUnlockFacebookIds;
            writer.Write<string, List<string>>(ids, TagWithId("Ids"));

            Dictionary<string, string> friends = new Dictionary<string, string>();
            friends["CurrentFriendList"] = MiniJSON.Json.Serialize(CurrentFriendList);
            friends["PendingFriendList"] = MiniJSON.Json.Serialize(PendingFriendList);
            friends["RequestsList"] = MiniJSON.Json.Serialize(RequestsList);
            friends["CurrentFriendDictionary"] = MiniJSON.Json.Serialize(CurrentFriendDictionary);
            friends["Day"] = mLastDay;
            writer.Write<string, string>(friends, TagWithId("Friends"));
        }

        protected override string GetFileName()
        {
            return SaveName;
        }
    }
}
