/*
 * Holds one row of the friend-invite list: a name label, a profile picture and a toggle. The
 * toggle state records whether that friend is selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class InviteFriendEntry : MonoBehaviour {
	[SerializeField]
	private Text usernameText;
	[SerializeField]
	private Image userpicImage;
	[SerializeField]
	private Toggle toggleButton;

	public void SetUserName(string name)
	{
		usernameText.text = name;
	}

	public string GetUserName()
	{
		return usernameText.text;
	}

	public void SetImage(Texture2D textureImage)
	{
		userpicImage.sprite = Sprite.Create (textureImage, new Rect(0,0,textureImage.width,textureImage.height), new Vector2(0.5f,0.5f));
		
		// The scale is the ratio of the Image's rect width to the texture width, applied to both
		// axes. For example, a 100-wide rect showing a 200-pixel texture gets scale 0.5.
		float scale = userpicImage.rectTransform.rect.width/userpicImage.sprite.rect.width;
		
		userpicImage.transform.localScale = new Vector3(scale,scale,1);
	}

	public void SetChecked(bool isChecked)
	{
		toggleButton.isOn = isChecked;
	}
	public bool IsChecked()
	{
		return toggleButton.isOn;
	}
}
