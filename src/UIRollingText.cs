/*
 * Scrolls a Text to the left, marquee-style, when it doesn't fit its box. After appearDelayTime it
 * moves left each frame until its right end plus endingBuffer reaches the box edge. It then waits
 * refreshDelayTime, snaps back, and starts again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class UIRollingText : MonoBehaviour 
{
	public Text rollingText;

	public float rollingSpeed;

	public float appearDelayTime;
	public float refreshDelayTime;

	public float endingBuffer;

	private float textWidth;
	private float actualWidth;

	// Use this for initialization
	void Start () 
	{
		// The box width is taken from sizeDelta once at Start; Reset compares against this value.
		textWidth = rollingText.rectTransform.sizeDelta.x;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void Reset( string newString )
	{
		rollingText.rectTransform.anchoredPosition = Vector2.zero;
		rollingText.text = newString;

		// Stops any scroll loop that is already running, so each Reset leaves at most one.
		StopAllCoroutines();

		// For example, box 200, text 260 and buffer 20 scroll until the x position reaches -80.
		if( rollingText.preferredWidth + endingBuffer > textWidth )
		{
			if( gameObject.activeInHierarchy )
				StartCoroutine( crRolling() );
		}
	}

	IEnumerator crRolling()
	{
		yield return new WaitForSeconds( appearDelayTime );				
		while( rollingText.preferredWidth + endingBuffer + rollingText.rectTransform.anchoredPosition.x > textWidth ) 
		{
			// The text moves rollingSpeed units per frame, not per second.
			rollingText.rectTransform.anchoredPosition += new Vector2( -rollingSpeed, 0 );
			yield return null;
		}
		
		yield return new WaitForSeconds( refreshDelayTime );				
		rollingText.rectTransform.anchoredPosition = Vector2.zero;
		// Each pass starts a new coroutine as the old one ends, so the loop repeats until
		// StopAllCoroutines or disable.
		StartCoroutine( crRolling() );
	}
}
