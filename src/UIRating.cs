using UnityEngine;

/// <summary>
/// The rate-the-game popup. Rate records the rating and its coin reward (collected by the caller
/// after the popup closes), opens the store page and closes.
/// </summary>
public class UIRating : UIMoveAnimationView
{
    const int RatingReward = 25;
    const string StoreUrl = "https://store.example/app";

    public void Rate()
    {
        ToggleButtonActive(false);
        UserStatusManager.Instance.SetRatingReward(RatingReward);
        Application.OpenURL(StoreUrl);
        Close();
    }
}
