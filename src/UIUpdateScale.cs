/*
 * Each frame, scales the object by the inverse of its distance from y = 0, capped at 1 and
 * multiplied by 1.2. IsInTheCenter tests whether that scale is close to its maximum.
 */
using UnityEngine;

public class UIUpdateScale : MonoBehaviour 
{
	private static float PlanetScale = 1.2f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		float distance ;
		Vector3 pos = this.transform.position;

		 distance = Mathf.Abs(pos.y);


		// At y = 2 the factor is 0.5, giving a scale of 0.6. Within 1 unit of y = 0, including y =
		// 0 where 1/0 is infinity, the factor is capped at 1, giving 1.2.
		float myScale = 1/distance;

		if(myScale >= 1)
		{
			myScale = 1;
		}

		this.transform.localScale = Vector3.one * myScale * PlanetScale;
	}

	public bool IsInTheCenter()
	{
		Vector3 scale = this.transform.localScale;
		// True when the scale lies between 1.08 and 1.32, which means |y| is under about 1.11.
		return scale.x > 1.08f && 	this.transform.localScale.x < 1.32f;
	}
}
