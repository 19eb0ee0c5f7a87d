/*
 * Defines two events: one carries a selected skin's id with valid, usable and perm flags, where
 * perm defaults to true, and the other carries a collected character id.
 */
using UnityEngine;
using Facebook.Unity;
using UnityEngine.UI;
using DG.Tweening;
using CitrusFramework;

public class SelectSkinEvent:CitrusGameEvent
{
	public int selectId;
	public bool valid;
	public bool usable;
	public bool perm;

	public SelectSkinEvent (int id, bool bValid, bool bUsable, bool bPerm = true)
	{
		selectId = id;
		valid = bValid;
		usable = bUsable;
		perm = bPerm;
	}
}

public class SkinCollectEvent:CitrusGameEvent
{
	public int Id;

	public SkinCollectEvent (int charId)
	{
		Id = charId;
	}
}
