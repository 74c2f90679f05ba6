/*
 * Shows one leaderboard row: the name, the score text, the rank text and a profile picture, each
 * set by its own setter.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardEntry : MonoBehaviour {
	[SerializeField]
	private Text usernameText;
	[SerializeField]
	private Text scoreText;
	[SerializeField]
	private Text positionText;
	
	[SerializeField]
	private Image userpicImage;

	public void SetUserName(string name)
	{
		usernameText.text = name;
	}
	public void SetPositionText(string position)
	{
		positionText.text = position;
	}
	public void SetScoreText(string score)
	{
		scoreText.text = score;
	}
	public void SetImage(Texture2D textureImage)
	{
		userpicImage.sprite = Sprite.Create (textureImage, new Rect(0,0,textureImage.width,textureImage.height), new Vector2(0.5f,0.5f));
		
		// Scales the picture uniformly so its width fills the Image rect. For example, a 50-pixel
		// texture in a 100-wide rect gets scale 2.
		float scale = userpicImage.rectTransform.rect.width/userpicImage.sprite.rect.width;
		
		userpicImage.transform.localScale = new Vector3(scale,scale,1);
	}
}
