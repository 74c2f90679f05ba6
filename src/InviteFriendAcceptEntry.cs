/*
 * Shows one row of the accept dialog. The IsAccept setter restyles the row as a received gift or a
 * request for help. SetImage turns a texture into a sprite that fits the picture's width. The
 * checked state is stored in the Toggle itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class InviteFriendAcceptEntry : MonoBehaviour {

	[SerializeField]
	private Text positionText;

	[SerializeField]
	private Text usernameText;
	
	[SerializeField]
	private Text labelText;
	
	[SerializeField]
	private Image userpicImage;
	
	[SerializeField]
	private Toggle toggleButton;

	private bool isAccept;
	public bool IsAccept {
		get {
			return isAccept;
		}
		set {
			isAccept = value;
			
			if (isAccept)
			{
				labelText.color = new Color(0.71f, 1f, 0.64f);
				labelText.text = "You got a gift!";
				
				usernameText.color = new Color (0.75f, 1f, 0.47f);
			}
			else 
			{
				labelText.color = new Color(0.99f, 0.64f, 1f);
				labelText.text = "Help your friend!";
				
				usernameText.color = new Color(1f, 0.47f, 0.56f);
			}
		}
	}

	private string fromId;
	public string FromId {
		get {
			return fromId;
		}
		set {
			fromId = value;
		}
	}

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
		userpicImage.sprite = Sprite.Create(textureImage,new Rect(0,0,textureImage.width,textureImage.height),new Vector2(0.5f,0.5f));
		// Scales the image so the sprite width matches the Image rect width. For example, a rect
		// 100 wide showing a texture 200 wide gets a scale of 0.5.
		float scale = userpicImage.rectTransform.rect.width / userpicImage.sprite.rect.width;
		userpicImage.transform.localScale = new Vector3(scale, scale, 1f);
	}
	
	public void SetChecked(bool isChecked)
	{
		toggleButton.isOn = isChecked;
	}
	
	public bool IsChecked()
	{
		return toggleButton.isOn;
	}
	
	public void SetPositionText (string position)
	{
		positionText.text = position;
	}
}
