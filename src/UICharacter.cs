/*
 * Implements a character icon with a check mark. SetCharacter fills the icon and name unless the
 * id is unchanged, and -1 clears it. The three-argument overload also makes clicks toggle the
 * check. In unique mode, checking one icon unchecks the one stored in
 * UILoadLevelView.activeCharacter and takes its place.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICharacter : UIObject
{
    public Image checkImg;
    private bool isChecked;//是否选中

    public bool IsChecked
    {
        get
        {
            return isChecked;
        }
    }

    public void SetCharacter(int id, bool showCheck, bool unique = false)
    {
        // With a bool second argument this resolves to the two-argument overload below, not to
        // itself.
        SetCharacter(id, true);
        Button btn = GetComponent<Button>();
        // Existing listeners are removed first, so repeated setup leaves a single toggle handler.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            ShowCheckPic(unique);
        });//点击宠物图标直接显示多选框
    }

    public void SetCharacter(int id, bool isShow = true)
    {
        // An unchanged id returns at once, so setting the same character again does no work.
        if (Id == id)
            return;
        if(id == -1)
        {
            SetUIObject(id, null, string.Empty);
            return;
        }

        SetUIObject(id, UIUtilityManager.GetCharacterImage(id), GameSkillManager.Instance.LoadAlly(id).Name);
    }

    void Start()
    {
        if (checkImg)//如果checkImg存在则将设置隐藏。。。显示
            checkImg.gameObject.SetActive(isChecked);//开启多选框主题显示
    }

    public void ShowCheckPic(bool unique = false)
    {
        //here show result
        isChecked = !isChecked;
        if (isChecked)
        {
            if (unique)//如果只选一个
            {
                //hide others
                UICharacter uc = UILoadLevelView.activeCharacter;
                // The previous icon is toggled with unique false, which just unchecks it without
                // recursing further.
                if (uc && uc != this && uc.isChecked)
                    uc.ShowCheckPic();
                UILoadLevelView.activeCharacter = this;
            }
        }
        checkImg.gameObject.SetActive(isChecked);
        checkImg.sprite = UIUtilityManager.GetUICheckImage(isChecked);
    }

    public void HiddenPet()
    {
    }
}
