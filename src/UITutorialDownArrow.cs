/*
 * Moves a tutorial arrow image down and back up while the arrow is switched on. The
 * tutorial-text-end event shows the arrow and starts the motion, and the tutorial-show event hides
 * it again. Update moves the arrow by a vertical offset between 0 and fMax below the starting y
 * that Awake records.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using WelnetoFramework;

public class UITutorialDownArrow : MonoBehaviour {

	private bool bOn;
	private Image image;
	private bool bDecreasing;
	private float initialOffset;
	private float fRate = 1.5f;
	private float fMax = 25f;
	private RectTransform rect;
	private float offsetValue;

    void Awake () {
		image = GetComponent<Image> ();
		image.color = new Color (255f, 255f, 255f, 0);
		rect = GetComponent<RectTransform> ();
		// Recorded once; every frame's position is this value minus the current offset.
		initialOffset = rect.anchoredPosition.y;
    }

	void Update () {
		// Once the arrow is switched off, the motion continues until the offset is back at 0, so
		// the arrow always stops at its starting position.
		if (offsetValue <= 0 && !bOn) {
			return;
		}

		// Steps are per frame and not scaled by time. At 1.5 per frame the offset reaches 25 after
		// 17 frames and then turns around.
		if (bDecreasing) {
			offsetValue -= fRate;
		} else {
			offsetValue += fRate;
		}

		if (bDecreasing && offsetValue <= 0) {
			offsetValue = 0f;
			bDecreasing = false;
		}

		if (!bDecreasing && offsetValue >= fMax) {
			offsetValue = fMax;
			bDecreasing = true;
		}
		rect.anchoredPosition = new Vector2 (rect.anchoredPosition.x, initialOffset - offsetValue);
	}

	void OnEnable() {
		WelnetoEventManager.instance.AddListener<TutorialShowEvent>(OnTutorialShowEvent);
		WelnetoEventManager.instance.AddListener<TutorialTextEndEvent>(OnTutorialTextEndEvent);
	}

	void OnDisable() {
		WelnetoEventManager.instance.RemoveListener<TutorialShowEvent>(OnTutorialShowEvent);
		WelnetoEventManager.instance.RemoveListener<TutorialTextEndEvent>(OnTutorialTextEndEvent);
	}

	void OnTutorialShowEvent(TutorialShowEvent e) {
		bOn = false;
		// Alpha 0 hides the image, while Update finishes returning the offset to 0.
		image.color = new Color (255f, 255f, 255f, 0);
	}

	void OnTutorialTextEndEvent(TutorialTextEndEvent e) {
		bOn = true;
		image.color = new Color (255f, 255f, 255f, 255f);
	}
}
