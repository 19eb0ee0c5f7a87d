/*
 * Shows the level and diamond count from the remote save, and lets the player keep either side
 * through a sync confirmation. Choosing remote overwrites local data with the remote "Misc" object
 * before uploading and raising refresh events. Choosing local only uploads.
 */
using UnityEngine;
using CitrusFramework;
using UnityEngine.UI;

public class UpdateLevelEvent : CitrusGameEvent
{}

public class UISyncView : UIMoveAnimationView
{
	public Text remoteLevel,
		remoteDiamond;
	/// <summary>
	/// Filled by UpdateInformation, which must run before DidSelectRemote uses it.
	/// </summary>
	JSONObject remoteMisc;

	void Start()
	{
		
	}
	
	void Update()
	{
		
	}

	public void UpdateInformation()
	{
		string remoteData = NetworkHost.Instance.GetRemoteData();
		JSONObject remoteRoot = new JSONObject(remoteData, -2, false, false);
		remoteMisc = remoteRoot.GetField("Misc");
		remoteLevel.text = "Level "+GetLevel(remoteMisc);
		remoteDiamond.text = "x"+GameUtility.TransformToShorterForm(GetDiamond(remoteMisc));
	}

	public void SelectRemote()
	{
		// DidSelectRemote runs only if the confirmation calls it back.
		CitrusEventManager.instance.Raise(new ShowConfirmationEvent(string.Empty, DidSelectRemote, UIConfirmation.Type.Sync));
	}

	public void SelectLocal()
	{
		CitrusEventManager.instance.Raise(new ShowConfirmationEvent(string.Empty, DidSelectLocal, UIConfirmation.Type.Sync));
	}

	void DidSelectRemote()
	{
		// Overwrites before uploading, so the upload sends the remote data.
		NetworkHost.Instance.OverwriteData(remoteMisc);
		NetworkHost.Instance.UploadAllUserData(true);
		NetworkHost.Instance.ResetRemote();
		CitrusEventManager.instance.Raise(new ConfirmationCloseEvent());
		base.Close();
		CitrusEventManager.instance.Raise(new ResourceUpdateEvent());
		CitrusEventManager.instance.Raise(new UpdateLevelEvent());
		CitrusEventManager.instance.Raise(new EventWindowCloseEvent());
	}

	void DidSelectLocal()
	{
		NetworkHost.Instance.UploadAllUserData(true);
		NetworkHost.Instance.ResetRemote();
		CitrusEventManager.instance.Raise(new ConfirmationCloseEvent());
		base.Close();
	}

	int GetLevel(JSONObject json)
	{
		return (int)json.GetField("mlv").n;
	}
	
	int GetDiamond(JSONObject json)
	{
		// Reads the "items" dictionary by key as a string and parses it. A missing key or
		// non-numeric value throws.
		return int.Parse(json.GetField("items").ToDictionary()["1"]);
	}

	int GetCoin(JSONObject json)
	{
		return int.Parse(json.GetField("items").ToDictionary()["0"]);
	}
}
