/*
 * Popup with no behaviour beyond its inherited move-animation view.
 */
using UnityEngine;

public class UIElementDetailView : UIMoveAnimationView
{
	void Start()
	{
	
	}

	void Update()
	{
		
	}
}
