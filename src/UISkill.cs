/*
 * Shows a skill as a UIObject: SetSkill sets the id and image, and ShowDetail puts either the
 * given text or the loaded skill description into the bottom text.
 */
using UnityEngine;
using CitrusFramework;

public class UISkill:UIObject
{
	public UISkill ()
	{
	}

	public void SetSkill (int id)
	{
		SetUIObject (id, UIUtilityManager.GetSkillImage (id));
	}

	public void ShowDetail (string detail = null)
	{
		if (string.IsNullOrEmpty (detail)) {
			GameDataSkill skill = GameSkillManager.Instance.LoadSkill (Id);
			SetBottomText (skill.Desc);
		} else {
			SetBottomText (detail);
		}
	}
}
