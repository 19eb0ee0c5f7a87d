/*
 * Extends a scene with popup hooks that do nothing here, and with coroutines that sequence reward
 * flows on top of those hooks. Each flow shows a view and waits frame by frame while the matching
 * Have method reports it open. It then runs the duplicate-exchange step, which shows a currency
 * reward for items converted from duplicates and resets the stored exchange. The claw flows end by
 * clearing the unfinished reward id and raising a reset event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CitrusFramework;

public class UnitySceneWithCommonPopups : UnityScene
{
     /// <summary>
     /// The reward coroutines wait while this returns true, so an override that never returns false
     /// stalls them.
     /// </summary>
     public virtual bool HaveMessage()
     {
          return false;
     }

     public virtual GameObject ShowChestView()
     {
          return null;
     }
     public virtual bool HaveChestView()
     {
          return false;
     }

     public virtual void ShowSkinCollection(int id)
     {
     }
     public virtual bool HaveSkinCollection()
     {
          return false;
     }

     public virtual void ShowRewards(List<int> Items, List<int> Count, int tipIndex = 0)
     {
     }

     public virtual void ShowLottoryView(bool bShow)
     {
     }
     public virtual void ShowLottoryPreviewView()
     {
     }

     public virtual void ShowLottoryReward(GameDataLottory reward)
     {
     }

     public virtual bool HaveRewardView()
     {
          return false;
     }

     public IEnumerator crBigClaw()
     {
          yield return new WaitForSeconds(0.2f);

          // Reads the pending reward id from saved status; the id must exist in the lottery table
          // or the lookup throws.
          int rewardId = UserStatusManager.Instance.GetUnfinishedClawRewardId();
          GameDataLottory lottoryReward = (GameLottoryManager.Instance.LottoryDic[rewardId] as GameDataLottory);
          // The first reward entry is mapped through the item manager to a skin id, which drives
          // the chest and skin collection views.
          yield return StartCoroutine(crProcessSkinGain(GameItemManager.Instance.GetItem(lottoryReward.RewardContent[0]).Value));
          ResetLottory();
          GameTutorialMain.Instance.CheckIsDeleyDone(7);
     }
     public IEnumerator crSmallClaw()
     {
          yield return new WaitForSeconds(0.2f);

          int rewardId = UserStatusManager.Instance.GetUnfinishedClawRewardId();
          GameDataLottory lottoryReward = (GameLottoryManager.Instance.LottoryDic[rewardId] as GameDataLottory);
          ShowRewards(lottoryReward.RewardContent, lottoryReward.RewardNumber, 0);
          // Reward type 5 plays the large package sound and any other type the small one.
          if (lottoryReward.RewardType == 5)
          {
          GameSoundManager.Instance.Play(GameSoundManager.Instance.lottoryPackageLarge);
               
          }
          else
          {
          GameSoundManager.Instance.Play(GameSoundManager.Instance.lottoryPackageSmall);
          }
          while (HaveMessage())
          {
               yield return null;
          }
          yield return StartCoroutine(crProcessDuplicate());
          ResetLottory();
          GameTutorialMain.Instance.CheckIsDeleyDone(7);
     }

     IEnumerator crProcessDuplicate()
     {
          yield return new WaitForSeconds(0.2f);
          // Shows the count stored by crProcessReward as item 5, with the stored type as the tip
          // index; the stored values are reset even when the count is 0.
          int count = UserStatusManager.Instance.GetDuplicateItemExchange();
          if (count > 0)
          {
               List<int> items = new List<int>();
               List<int> counts = new List<int>();
               items.Add(5);
               counts.Add(count);
               ShowRewards(items, counts, UserStatusManager.Instance.GetDuplicateItemType());
               while (HaveMessage())
               {
                    yield return null;
               }
          }
          ResetDuplicate();
     }

     public IEnumerator crProcessSkinGain(int skinId)
     {
          ShowChestView();
          while (HaveChestView())
           {
               yield return null;
           }
          ShowSkinCollection(skinId);
          while (HaveSkinCollection())
          {
               yield return null;
          }
          yield return StartCoroutine(crProcessDuplicate());
           
     }

     public IEnumerator crProcessReward(int rewardId, int count)
     {
          int TypeId;
          // Adds the reward or exchanges part of it. When some was exchanged and a type came back,
          // the exchanged count is granted as item 5 and saved for crProcessDuplicate to show.
          int exchangeCount = UserItemManager.Instance.TryToExchangeOrAdd(rewardId, count, out TypeId);
          if (exchangeCount > 0 && TypeId != 0)
          {
               UserItemManager.Instance.AddItem(5, exchangeCount);
               UserStatusManager.Instance.SetDuplicateItemExchange(exchangeCount);
               UserStatusManager.Instance.SetDuplicateItemType(TypeId);
          }

          // Listeners refresh the resource displays and show the reward; the loop below then waits
          // while a message is open.
          CitrusEventManager.instance.Raise(new ResourceUpdateEvent());
          CitrusEventManager.instance.Raise(new ShowRewardEvent(rewardId, count));
          while (HaveMessage())
          {
               yield return null;
          }
           
          yield return StartCoroutine(crProcessDuplicate());
     }

     public void ResetDuplicate()
     {
          UserStatusManager.Instance.SetDuplicateItemExchange(0);
          UserStatusManager.Instance.SetDuplicateItemType(0);
     }

     public void ResetLottory()
     {
          // Stores -1 as the unfinished claw reward id before listeners hear of the reset.
          UserStatusManager.Instance.SetUnfinishedClawRewardId(-1);
          CitrusEventManager.instance.Raise(new ResetLottoryEvent());
     }
}
