/*
 * Forwards pointer input on one rating star to its RateDialog. A press plays the click and selects
 * this star's index, and a release finishes the rating through RateDone.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RateDialogStar : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler {

	[SerializeField]
	private RateDialog rateDialog;

	[SerializeField]
	private int index;

	#region IPointerDownHandler implementation

	public void OnPointerDown(PointerEventData eventData)
	{
		AudioManager.Instance.PlayButtonClick();
		rateDialog.SetStar(index);
	}

	#endregion

	#region IPointerEnterHandler implementation

	public void OnPointerEnter(PointerEventData eventData)
	{
	}

	#endregion

	#region IPointerUpHandler implementation

	/// <summary>
	/// Every release closes the dialog, so a rating takes a single tap.
	/// </summary>
	public void OnPointerUp(PointerEventData eventData)
	{
		rateDialog.RateDone();
	}

	#endregion
}
