/*
 * Handles the current user's social data and in-app purchase fulfilment through one lazily created
 * instance whose SocialSave is loaded from the current user on first access. Friend lookups read
 * SocialSave first, queue any missing id in waitingFriendInfoIds for a later network fetch, and
 * feed two ranking routines that sort by selection. For purchases, crVerify posts the store
 * receipt for verification, waits up to about five seconds, and then calls ReceiveIAP_Pack, which
 * calls GrantGift to grant the item by product id and update the purchase statistics. Progress
 * through verification is tracked by the IAP state stored in SocialSave under
 * NetworkHost.currentReceiptID, which each exit path of crVerify clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using CitrusFramework;
using SampleClassLibrary;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Facebook.Unity;

public class UserSocialManager
{
	/// <summary>
	/// Holds the single instance that Instance creates on first access.
	/// </summary>
	private static UserSocialManager sSelf;

	public UserSocialManager()
	{
	}

	/// <summary>
	/// The first access builds the object and calls Init, so SocialSave belongs to whichever user
	/// UserStatusManager reports as current at that moment.
	/// </summary>
	public static UserSocialManager Instance
	{
		get
		{
			if (sSelf == null)
			{
				sSelf = new UserSocialManager();
				sSelf.Init();
			}
			return sSelf;
		}
	}

	/// <summary>
	/// Per-user save data that almost every method here reads or writes; it is assigned only in
	/// Init.
	/// </summary>
	public UserSocial SocialSave;

	/// <summary>
	/// Ids asked for through GetFriendInfo that SocialSave could not resolve; the Contains check
	/// keeps each id at most once until SetWaitingFriendInfoIds removes it.
	/// </summary>
	private List<string> waitingFriendInfoIds = new List<string>();

	protected void Init()
	{
		SocialSave = new UserSocial(UserStatusManager.Instance.GetCurrentUser());
	}

	public void SaveData()
	{
		SocialSave.Save();
	}

	/// <summary>
	/// Returns a FriendInfo built fresh from UserStatusManager when the id is the current user's,
	/// filling only Icon and Name. Any other id is looked up in SocialSave. On a miss the id is
	/// queued for fetching and the caller gets whatever the lookup left in result, which callers
	/// here treat as null.
	/// </summary>
	public FriendInfo GetFriendInfo(string id, bool immediately = true)
	{
		FriendInfo result = null;
		if (string.Compare(id, UserStatusManager.Instance.GetCurrentUserId()) == 0)
		{
			result = new FriendInfo();
			result.Icon = UserStatusManager.Instance.GetIcon();
			result.Name = UserStatusManager.Instance.GetName();
			return result;
		}
		if (!SocialSave.TrytoGetFriendInfo(id, out result))
		{
			if (!waitingFriendInfoIds.Contains(id))
			{
				waitingFriendInfoIds.Add(id);
			}
			if (immediately)
			{
			}
		}
		return result;
	}

	/// <summary>
	/// Drops from the waiting list every id that arrived in friends. The loop stops early once the
	/// list is empty. Example: waiting {a,b} and friends [b,c,a] leaves {a} after index 0 and {}
	/// after index 2.
	/// </summary>
	public void SetWaitingFriendInfoIds(List<FriendInfo> friends)
	{
		for (int i = 0; waitingFriendInfoIds.Count > 0 && friends.Count > i; i++)
		{
			FriendInfo friendInfo = friends[i];
			if (waitingFriendInfoIds.Contains(friendInfo.UDID))
			{
				waitingFriendInfoIds.Remove(friendInfo.UDID);
			}
		}
	}

	/// <summary>
	/// Sends the waiting list as it stands and does not clear it; ids stay queued until
	/// SetWaitingFriendInfoIds sees them arrive.
	/// </summary>
	public void FetchWaitingFriendInfos()
	{
		if (waitingFriendInfoIds.Count > 0)
		{
			Singleton<NetworkHost>.Instance.FetchFriends(waitingFriendInfoIds);
		}
	}

	/// <summary>
	/// Requests every saved friend id, whether or not it is already resolved.
	/// </summary>
	public void FetchAllFriendInfos()
	{
		if (SocialSave.FriendIDs.Count > 0)
		{
			Singleton<NetworkHost>.Instance.FetchFriends(SocialSave.FriendIDs);
		}
	}

	/// <summary>
	/// Resolves each saved friend id, skipping misses, which are queued as a side effect. It then
	/// sorts by repeatedly removing the best entry: higher Progress wins, and TotalStar breaks a
	/// Progress tie. Example: A(5,10), B(5,12), C(7,0) gives C, B, A. A full tie keeps the earlier
	/// entry first because only a strict greater-than replaces best.
	/// </summary>
	public List<FriendInfo> GetFriendsRank()
	{
		List<string> friendIDs = SocialSave.FriendIDs;
		List<FriendInfo> list = new List<FriendInfo>();
		for (int i = 0; i < friendIDs.Count; i++)
		{
			string id = friendIDs[i];
			FriendInfo friendInfo = GetFriendInfo(id);
			if (friendInfo != null)
			{
				list.Add(friendInfo);
			}
		}
		List<FriendInfo> ranked = new List<FriendInfo>();
		while (list.Count > 0)
		{
			FriendInfo best = null;
			foreach (FriendInfo current in list)
			{
				if (best == null)
				{
					best = current;
				}
				else if (current.Progress > best.Progress || (current.Progress == best.Progress && current.TotalStar > best.TotalStar))
				{
					best = current;
				}
			}
			ranked.Add(best);
			list.Remove(best);
		}
		return ranked;
	}

	/// <summary>
	/// Keeps the order of scores and produces exactly one entry per score; an unresolved id becomes
	/// a placeholder FriendInfo carrying only its UDID.
	/// </summary>
	public List<FriendInfo> GetLevelRank(int levelId, List<FriendScore> scores)
	{
		List<FriendInfo> list = new List<FriendInfo>();
		for (int i = 0; i < scores.Count; i++)
		{
			string id = scores[i].UDID;
			FriendInfo friendInfo = GetFriendInfo(id);
			if (friendInfo == null)
			{
				friendInfo = new FriendInfo();
				friendInfo.UDID = id;
			}
			list.Add(friendInfo);
		}
		return list;
	}

	/// <summary>
	/// Copies scores so the caller's list is left unchanged, then sorts descending by Score parsed
	/// as an int before building the entries. Example: "120","300","120" gives 300 and then the two
	/// 120s in their original order. A Score that is not an integer makes int.Parse throw.
	/// </summary>
	public List<FriendInfo> GetFriendsLevelRank(int levelId, List<FriendScore> scores)
	{
		List<FriendScore> remaining = new List<FriendScore>(scores.ToArray());
		List<FriendScore> sorted = new List<FriendScore>();
		while (remaining.Count > 0)
		{
			FriendScore friendScore = null;
			foreach (FriendScore current in remaining)
			{
				if (friendScore == null)
				{
					friendScore = current;
				}
				else if (int.Parse(current.Score) > int.Parse(friendScore.Score))
				{
					friendScore = current;
				}
			}
			remaining.Remove(friendScore);
			sorted.Add(friendScore);
		}
		return GetLevelRank(levelId, sorted);
	}

	public void UpdatePerDay()
	{
		SocialSave.UpdatePerDay();
	}

	/// <summary>
	/// Keys are collected first and removed afterwards, because removing from a Dictionary while
	/// enumerating its Keys throws. The save is written even when nothing was removed.
	/// </summary>
	public void RemoveFinishedIAPData()
	{
		List<string> list = new List<string>();
		foreach (string current in SocialSave.VerityIAPDic.Keys)
		{
			if (CanBeRemoved(current))
			{
				list.Add(current);
			}
		}
		for (int i = 0; i < list.Count; i++)
		{
			SocialSave.VerityIAPDic.Remove(list[i]);
		}
		list.Clear();
		SocialSave.Save();
	}

	/// <summary>
	/// Only receipts in BeginVerify or FinishPurchase are kept; every other state counts as
	/// finished.
	/// </summary>
	private bool CanBeRemoved(string receipt)
	{
		IAPData.IAPState state = SocialSave.GetIAPState(receipt);
		return state != IAPData.IAPState.BeginVerify && state != IAPData.IAPState.FinishPurchase;
	}

	/// <summary>
	/// For a receipt still in BeginVerify, sends the stored item id and tokens to the server again;
	/// DelayPurchase and all other states do nothing.
	/// </summary>
	private void VerityIAP(string receipt)
	{
		IAPData iAPData = SocialSave.VerityIAPDic[receipt];
		switch (SocialSave.GetIAPState(receipt))
		{
		case IAPData.IAPState.BeginVerify:
			Singleton<NetworkHost>.Instance.PurchaseItem(iAPData.ItemID, receipt, iAPData.tokens);
			break;
		case IAPData.IAPState.DelayPurchase:
			break;
		}
	}

	public void RefundIAP_Pack(string receipt)
	{
	}

	/// <summary>
	/// Grants the item only when SocialSave still reports the receipt as waiting, so a receipt that
	/// is no longer waiting is not granted again. The upload and the BlockUserInput event happen in
	/// every case.
	/// </summary>
	public void ReceiveIAP_Pack(string receipt, Dictionary<string, string> extra, bool bVerify = false, bool bSandBox = false)
	{
		if (SocialSave.ReceiptWaiting(receipt))
		{
			IAPData iAPData = SocialSave.VerityIAPDic[receipt];
			string itemID = iAPData.ItemID;
			GrantGift(extra, itemID, bVerify, bSandBox);
		}
		Singleton<NetworkHost>.Instance.UploadAllUserData(false);
		CitrusEventManager.instance.Raise(new BlockUserInput(false, true));
	}

	/// <summary>
	/// Chooses a branch by product id to grant the item and report success, then always runs the
	/// shared bookkeeping below. The three ids in the first test skip granting entirely, and an id
	/// that matches no branch is not granted either; in both cases the bookkeeping still runs, with
	/// priceCents left at 0.
	/// </summary>
	public void GrantGift(Dictionary<string, string> extra, string ItemID, bool bVerify = false, bool bSandBox = false)
	{
		int priceCents = 0;
		float price = 0f;
		string transactionId = string.Empty;
		string fullReceipt = string.Empty;
		if (extra.ContainsKey("transactionId"))
		{
			transactionId = extra["transactionId"];
		}
		if (extra.ContainsKey("fullReceipt"))
		{
			fullReceipt = extra["fullReceipt"];
		}
		if (ItemID != "com.kepler.valtefen.unlockworld" && ItemID != "com.kepler.valtefen.diamond21" && ItemID != "com.kepler.valtefen.davinci")
		{
			// The theme's price comes from its Price string. Ownership is read before ObtainTheme
			// so the finish event can report whether the theme was already owned.
			if (ItemID.StartsWith("com.keplerlite.theme"))
			{
				GameTheme theme = Singleton<NetworkHost>.Instance.GameThemeArray.Find((GameTheme th) => th.ProductId == ItemID);
				price = float.Parse(theme.Price);
				// Converts to whole cents by truncation, for example 2.5 becomes 250.
				priceCents = (int)(price * 100f);
				bool theme_status = UserStatusManager.Instance.HaveObtainedTheme(theme.ThemeName);
				UserStatusManager.Instance.ObtainTheme(theme.ThemeName);
				CitrusEventManager.instance.Raise(new ThemeStatusEvent(theme.ThemeName));
				Singleton<NetworkHost>.Instance.iapController.ProcessSuccess(transactionId, ItemID, fullReceipt, 0, price, bVerify, bSandBox, 0);
				Singleton<GameAssetManager>.Instance.StartAutoDownload(theme);
				CitrusEventManager.instance.Raise(new ThemePurchaseFinishEvent(theme.ThemeName, theme_status));
			}
			else if (ItemID == "com.keplerlite.weeklycard")
			{
				price = 2.99f;
				priceCents = 299;
				ExecuteWeeklyCardPurchase();
				Singleton<NetworkHost>.Instance.iapController.ProcessSuccess(transactionId, ItemID, fullReceipt, 175, 2.99f, bVerify, bSandBox, 0);
				UserStatusManager.Instance.SetTotalWeekly(UserStatusManager.Instance.GetTotalWeekly() + 1);
			}
			else if (ItemID.StartsWith("com.keplerlite.pack"))
			{
				// The pack index selects both the price and the reward row. The item grants run in
				// a coroutine started on the current scene, so they finish after this method has
				// returned.
				int packageIndex = GameUtility.GetPackageIndex(ItemID);
				price = Singleton<NetworkHost>.Instance.iapController.PackPrice[packageIndex];
				priceCents = (int)(price * 100f);
				UnityScene.GetCurrentScene().StartCoroutine(crExecutePackPurchase(packageIndex));
				Singleton<NetworkHost>.Instance.iapController.ProcessSuccess(transactionId, ItemID, fullReceipt, Singleton<NetworkHost>.Instance.iapController.PackReward[packageIndex][0], price, bVerify, bSandBox, Singleton<NetworkHost>.Instance.iapController.PackReward[packageIndex][1]);
			}
			else
			{
				// A "_2x" suffix doubles the amount and is stripped before the diamond data
				// lookup. When no diamond data is found, nothing is granted and the price stays 0.
				int multiple = 1;
				if (ItemID.EndsWith("_2x"))
				{
					multiple = 2;
					UserStatusManager.Instance.PurchasedDoubleCoin(GameUtility.SwitchDiamondIdToInt(ItemID.Replace("_2x", string.Empty)));
				}
				GameDataDiamond gameDataDiamond = GameDiamondManager.Instance.GetDiamondDataByItemId(ItemID.Replace("_2x", string.Empty));
				if (gameDataDiamond != null)
				{
					if (ItemID == "com.kepler.valtefen.diamond31")
					{
						UserStatusManager.Instance.SetHotDealPurchase(1);
					}
					Singleton<GameSoundManager>.Instance.Play(Singleton<GameSoundManager>.Instance.earnDiamondSound, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
					UserItemManager.Instance.AddItem(1, gameDataDiamond.diamondInformation.Diamond * multiple);
					CitrusEventManager.instance.Raise(new ResourceUpdateEvent());
					Singleton<NetworkHost>.Instance.iapController.ProcessSuccess(transactionId, ItemID, fullReceipt, gameDataDiamond.diamondInformation.Diamond * multiple, gameDataDiamond.diamondInformation.Price, bVerify, bSandBox, 0);
					priceCents = (int)(gameDataDiamond.diamondInformation.Price * 100f);
					price = gameDataDiamond.diamondInformation.Price;
					// The purchase counts toward a stamina or hammer IAP counter depending on the
					// global diamond status at the time of purchase.
					if (UserStatusManager.currentDiamondStatus == UserStatusManager.DiamondStatus.refill_lives)
					{
						UserStatusManager.Instance.SetTotalStaminaIAPTime(UserStatusManager.Instance.GetTotalStaminaIAPTime() + 1L);
					}
					else if (UserStatusManager.currentDiamondStatus == UserStatusManager.DiamondStatus.buy_items)
					{
						UserStatusManager.Instance.SetTotalHammerIAPTime(UserStatusManager.Instance.GetTotalHammerIAPTime() + 1L);
					}
					if (gameDataDiamond.diamondInformation.Unlimited == 1)
					{
						UserStatusManager.Instance.AddUnlimited();
						CitrusEventManager.instance.Raise(new DiamondPurchaseSucceedEvent(true, gameDataDiamond.diamondInformation.Diamond * multiple));
					}
					else
					{
						CitrusEventManager.instance.Raise(new DiamondPurchaseSucceedEvent(false, gameDataDiamond.diamondInformation.Diamond * multiple));
					}
				}
			}
		}
		// Runs for every product: the purchase count grows by one and the total value grows by the
		// price in cents.
		int iAPCount = UserStatusManager.Instance.GetIAPCount();
		int iAPValue = UserStatusManager.Instance.GetIAPValue();
		UserStatusManager.Instance.SetIAPCount(iAPCount + 1);
		UserStatusManager.Instance.SetIAPValue(iAPValue + priceCents);
		UserStatusManager.Instance.SaveData();
		Singleton<AdsUtility>.Instance.HideBanner();
		// Keeps the largest single purchase in cents, for example a stored 499 followed by a 999
		// purchase becomes 999.
		if (priceCents > UserStatusManager.Instance.GetIAPMax())
		{
			UserStatusManager.Instance.SetIAPMax(priceCents);
		}
		// Adds to the running IAP total only while the puzzle scene is active.
		if (UnityScene.GetCurrentScene().CurrentSceneType == UnityScene.SceneType.GamePuzzleMain)
		{
			GameMain.Instance.AddTotalIAP(price);
		}
		UserStatusManager.Instance.SetLastIAPTick(UnbiasedTime.Instance.Now().Ticks);
		Singleton<NotificationUtility>.Instance.ResetAllNotification();
	}

	/// <summary>
	/// Grants 25 of item 1 and stores the purchase tick along with both card flags. The remaining
	/// days are then computed from that same tick and the same now value.
	/// </summary>
	public void ExecuteWeeklyCardPurchase()
	{
		UserItemManager.Instance.AddItem(1, 25);
		DateTime now = UnbiasedTime.Instance.Now();
		long ticks = now.Ticks;
		UserStatusManager.Instance.SetWeeklyCardTick(ticks);
		UserStatusManager.Instance.SetWeeklyCardStatus(1L);
		UserStatusManager.Instance.SetCardRenewStatus(1L);
		Singleton<BIUtility>.Instance.WeeklyCardPurchase(UserStatusManager.currentWeeklyStatus.ToString());
		CitrusEventManager.instance.Raise(new ResourceUpdateEvent());
		Singleton<GameSoundManager>.Instance.Play(Singleton<GameSoundManager>.Instance.earnDiamondSound, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
		Singleton<NetworkHost>.Instance.UploadAllUserData(false);
		int dayOfRemain = (int)GameUtility.CalculateTheDayAfterTick(ticks, now);
		CitrusEventManager.instance.Raise(new ShowCardRewardEvent(dayOfRemain));
	}

	/// <summary>
	/// Index 3 records the sale time, index 4 resets the package timer, and indices 0 to 2 move the
	/// next pack to index + 1. The reward row must have at least three entries: item 1, item 401,
	/// and a value multiplied by 60 for AddUnlimited, so 30 becomes 1800.0.
	/// </summary>
	public IEnumerator crExecutePackPurchase(int index)
	{
		if (index == 3)
		{
			UserStatusManager.Instance.SetLastWeekEndSaleTick(UnbiasedTime.Instance.Now().Ticks);
		}
		if (index == 4)
		{
			UserStatusManager.Instance.ResetPackageTimer();
		}
		int[] rewards = Singleton<NetworkHost>.Instance.iapController.PackReward[index];
		if (index <= 2)
		{
			UserStatusManager.Instance.SetNextPack(index + 1);
		}
		CitrusEventManager.instance.Raise(new UpdatePackCellEvent());
		UserItemManager.Instance.AddItem(1, rewards[0]);
		UserItemManager.Instance.AddItem(401, rewards[1]);
		UserStatusManager.Instance.AddUnlimited((double)(rewards[2] * 60));
		CitrusEventManager.instance.Raise(new ResourceUpdateEvent());
		CitrusEventManager.instance.Raise(new UpdateBattleItemEvent(401));
		Singleton<GameSoundManager>.Instance.Play(Singleton<GameSoundManager>.Instance.earnDiamondSound, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
		Singleton<NetworkHost>.Instance.UploadAllUserData(false);
		RewardList list = new RewardList(new int[]
		{
			rewards[0],
			rewards[1],
			0,
			rewards[2]
		});
		CitrusEventManager.instance.Raise(new ShowRewardViewEvent(list));
		// Polls once per frame until the reward view closes, so the unlimited view opens only
		// after it.
		while (UnityScene.GetCurrentSceneWithCommonPopups().HaveRewardView())
		{
			yield return null;
		}
		CitrusEventManager.instance.Raise(new ShowUnlimitedViewEvent(rewards[2]));
		yield break;
	}

	/// <summary>
	/// Serializes the receipt and signature to JSON and posts it, marks the current receipt as
	/// BeginVerify, and logs a start-verify event with the same per-product amounts that GrantGift
	/// uses. It then waits for the response and finishes through one of four paths.
	/// </summary>
	public IEnumerator crVerify(string receiptId, Dictionary<string, string> extra, string itemId)
	{
		// extra must contain "signature" and "originalJson"; a missing key throws here.
		string key = extra["signature"];
		string receipt = extra["originalJson"];
		Dictionary<string, object> dic = new Dictionary<string, object>();
		dic.Add("ProjectName", "KeplerLite");
		dic.Add("Platform", "googlePlay");
		dic.Add("receiptData", receipt);
		dic.Add("sign", key);
		string jsonStr = MiniJSON.Json.Serialize(dic);
		GameDebug.Log(jsonStr);
		WWW www = new WWW("https://payment-verify.example:8443/liteapi/check/google", Encoding.UTF8.GetBytes(jsonStr));
		// Verification state is keyed by NetworkHost.currentReceiptID, which every exit path below
		// resets to empty.
		Instance.SocialSave.SetIAPState(Singleton<NetworkHost>.Instance.currentReceiptID, IAPData.IAPState.BeginVerify);
		string transactionId = string.Empty;
		string fullReceipt = string.Empty;
		if (extra.ContainsKey("transactionId"))
		{
			transactionId = extra["transactionId"];
		}
		if (extra.ContainsKey("fullReceipt"))
		{
			fullReceipt = extra["fullReceipt"];
		}
		if (itemId.StartsWith("com.keplerlite.theme"))
		{
			GameTheme theme = Singleton<NetworkHost>.Instance.GameThemeArray.Find((GameTheme th) => th.ProductId == itemId);
			Singleton<BIUtility>.Instance.IAPStartVerify(transactionId, itemId, fullReceipt, 0, float.Parse(theme.Price), 0);
		}
		else if (itemId == "com.keplerlite.weeklycard")
		{
			Singleton<BIUtility>.Instance.IAPStartVerify(transactionId, itemId, fullReceipt, 175, 2.99f, 0);
		}
		else if (itemId.StartsWith("com.keplerlite.pack"))
		{
			int index = GameUtility.GetPackageIndex(itemId);
			Singleton<BIUtility>.Instance.IAPStartVerify(transactionId, itemId, fullReceipt, Singleton<NetworkHost>.Instance.iapController.PackReward[index][0], Singleton<NetworkHost>.Instance.iapController.PackPrice[index], Singleton<NetworkHost>.Instance.iapController.PackReward[index][1]);
		}
		else
		{
			int multiples = (!itemId.EndsWith("_2x")) ? 1 : 2;
			GameDataDiamond diamond = GameDiamondManager.Instance.GetDiamondDataByItemId(itemId.Replace("_2x", string.Empty));
			Singleton<BIUtility>.Instance.IAPStartVerify(transactionId, itemId, fullReceipt, diamond.diamondInformation.Diamond * multiples, diamond.diamondInformation.Price, 0);
		}
		// The wait ends when the request is done, when it reports an error, or when the summed
		// frame time passes 5 seconds, which is about 300 frames at 60 fps.
		float timer = 0f;
		float timeOut = 5f;
		bool failed = false;
		while (!www.isDone && string.IsNullOrEmpty(www.error))
		{
			if (timer > timeOut)
			{
				failed = true;
				break;
			}
			timer += Time.deltaTime;
			yield return null;
		}
		Singleton<AdsUtility>.Instance.SwitchIAPStatus(false);
		// On a timeout the purchase is still passed to ReceiveIAP_Pack with bVerify false, and the
		// state is set to End.
		if (failed)
		{
			GameDebug.Log("There is a time out in this purchase");
			CitrusEventManager.instance.Raise(new BlockUserInput(false, true));
			if (extra != null)
			{
				ReceiveIAP_Pack(Singleton<NetworkHost>.Instance.currentReceiptID, extra, false, false);
			}
			Instance.SocialSave.SetIAPState(Singleton<NetworkHost>.Instance.currentReceiptID, IAPData.IAPState.End);
			Singleton<NetworkHost>.Instance.currentReceiptID = string.Empty;
		}
		else if (!string.IsNullOrEmpty(www.error))
		{
			// A network error is handled the same way as a timeout: the purchase is granted
			// unverified and the state ends as End.
			GameDebug.Log(www.error);
			CitrusEventManager.instance.Raise(new BlockUserInput(false, true));
			if (extra != null)
			{
				ReceiveIAP_Pack(Singleton<NetworkHost>.Instance.currentReceiptID, extra, false, false);
			}
			Instance.SocialSave.SetIAPState(Singleton<NetworkHost>.Instance.currentReceiptID, IAPData.IAPState.End);
			Singleton<NetworkHost>.Instance.currentReceiptID = string.Empty;
		}
		else
		{
			GameDebug.Log(www.text);
			JSONObject jsonObject = new JSONObject(www.text, -2, false, false);
			// An errorCode of 0 counts as success; the optional IsSandbox flag is passed through
			// to the grant.
			if (jsonObject.GetField("errorCode").n == 0.0)
			{
				GameDebug.Log("Verify success");
				bool bSandBox = false;
				if (jsonObject.HasField("IsSandbox") && jsonObject.GetField("IsSandbox").b)
				{
					bSandBox = true;
				}
				CitrusEventManager.instance.Raise(new BlockUserInput(false, true));
				if (extra != null)
				{
					ReceiveIAP_Pack(Singleton<NetworkHost>.Instance.currentReceiptID, extra, true, bSandBox);
				}
				Instance.SocialSave.SetIAPState(Singleton<NetworkHost>.Instance.currentReceiptID, IAPData.IAPState.Verified);
				Singleton<NetworkHost>.Instance.currentReceiptID = string.Empty;
			}
			else
			{
				// A rejected receipt is not granted; it is marked Failed and reported through
				// ProcessFailure.
				GameDebug.Log("Verify fail");
				CitrusEventManager.instance.Raise(new BlockUserInput(false, true));
				Instance.SocialSave.SetIAPState(Singleton<NetworkHost>.Instance.currentReceiptID, IAPData.IAPState.Failed);
				Singleton<NetworkHost>.Instance.iapController.ProcessFailure(itemId, "Internet Error", transactionId);
				Singleton<NetworkHost>.Instance.currentReceiptID = string.Empty;
			}
		}
		yield break;
	}
}
