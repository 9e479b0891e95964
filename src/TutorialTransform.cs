/*
 * Places, rotates and shows or hides a tutorial UI element for each of four shop tutorial steps
 * set in the Inspector.
 */
using UnityEngine;
using System;

public class TutorialTransform : MonoBehaviour
{
	
	[Serializable]
	public class TutorialTransformStep
	{
		public bool active;
		public Vector2 anchor = new Vector2(0.5f, 0.5f);
		public Vector2 position;
		public float degrees;
		
	}
	
	public TutorialTransformStep shopStep1;
	public TutorialTransformStep shopStep2;
	public TutorialTransformStep shopStep3;
	public TutorialTransformStep shopStep4;

	public void SetStepShop(int step)
	{
		TutorialTransformStep targetStep = null;
		// Step numbers other than 1 to 4 leave the element unchanged.
		switch (step) {
			case 1:
					targetStep = shopStep1;
					break;
			case 2:
					targetStep = shopStep2;
					break;
			case 3:
					targetStep = shopStep3;
					break;
			case 4:
					targetStep = shopStep4;
					break;
		}
	
		if (targetStep != null) {
			this.gameObject.SetActive(targetStep.active);
			// Equal min and max anchors make position an offset from one point. Layout is applied
			// even when the step hides the element, and rotation is absolute about Z.
			GetComponent<RectTransform>().anchorMin = targetStep.anchor;
			GetComponent<RectTransform>().anchorMax = targetStep.anchor;
			GetComponent<RectTransform>().anchoredPosition = targetStep.position;
			GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, targetStep.degrees);
		}
	}
}
