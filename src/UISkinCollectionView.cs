using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a newly collected skin (pet): its picture and name. It stays open until closed.
/// </summary>
public class UISkinCollectionView : UIMoveAnimationView
{
    public Image petImage;
    public Transform petName;

    public void UpdateInformation(int petId)
    {
        petImage.sprite = UIUtilityManager.GetCharacterImage(petId);
        UIUtility.SetText(petName, GameSkillManager.Instance.LoadAlly(petId).Name);
        Show();
    }
}
