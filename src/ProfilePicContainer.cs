/*
 * Only exposes one public UI Image field; it has no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfilePicContainer : MonoBehaviour {

	public Image picImage;



}
