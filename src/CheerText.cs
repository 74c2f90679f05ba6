using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cheers a clear whose multiplier reached 2 or more; the word rises with the multiplier.
/// </summary>
public class CheerText : MonoBehaviour {

	private static readonly string[] cheers = { "Sweet!", "Tasty!", "Delicious!", "Mmmm!", "Sugar Sweet!" };

	[SerializeField]
	private Text cheerText;

	/// <summary>
	/// 2 to 3 gives "Sweet!" (index 0), each further whole step the next word, 6 and above
	/// "Sugar Sweet!" (index 4). The index is also AudioManager's cheer sound.
	/// </summary>
	public void ShowText(float topMultiplier)
	{
		if (topMultiplier < 2)
		{
			return;
		}
		int index = Mathf.Min((int)(topMultiplier - 2), cheers.Length - 1);
		cheerText.text = cheers[index];
		gameObject.SetActive(true);
		GetComponent<Animator>().SetTrigger("enter");
		AudioManager.Instance.PlayCheerText(index);
	}
}
