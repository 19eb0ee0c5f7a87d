/*
 * A toggle tab in the right column. Each change of its value plays the tab sound, opens or closes
 * the column depending on whether any toggle in the parent group is on, and shows the arrow when
 * this tab is on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using CitrusFramework;


public class UIRightColumeTab : MonoBehaviour {
	
	[SerializeField]
	private UIRightColume Colume;
	public GameObject Arrow;
	public AudioClip clip;
	private ToggleGroup TGroup;

	void Awake()
	{
		GetComponent<Toggle>().onValueChanged.AddListener( OnValueChange );
		// The group is looked up once in Awake, so the tab must be under a ToggleGroup at that
		// point.
		TGroup = GetComponentInParent<ToggleGroup>();
	}

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

	void OnValueChange( bool val )
	{		
		if( GameMenuMain.Instance.bLockScreen )
		{
			// While the menu screen is locked, the toggle is forced off and nothing else happens.
			GetComponent<Toggle>().isOn = false;
			return;
		}

		Singleton<GameSoundManager>.Instance.Play( clip );
		// Moving from one tab to another leaves a toggle on, so the column stays open.
		if (TGroup.AnyTogglesOn ()) {
			Colume.Play (true);
		}
		else {
			Colume.Play (false);
		}
		Arrow.SetActive(GetComponent<Toggle>().isOn);
	}
}
