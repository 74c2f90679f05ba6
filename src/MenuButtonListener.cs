/*
 * Plays the shared button-click sound when a pointer presses the UI element this component sits
 * on; releasing does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuButtonListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	#region IPointerDownHandler implementation

	public void OnPointerDown(PointerEventData eventData)
	{
		AudioManager.Instance.PlayButtonClick();
	}

	#endregion

	#region IPointerUpHandler implementation

	public void OnPointerUp(PointerEventData eventData)
	{
	}

	#endregion
}
