using UnityEngine;

/// <summary>
/// Empty behaviour; adding it to a scene object changes nothing.
/// </summary>
public class GameFacebook : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{

	}
}
