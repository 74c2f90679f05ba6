// Effect asset stand-in (ArcReactor arc): the crusher arc between shape points, drawn by nothing here.
using UnityEngine;

public class ArcReactor_Arc : MonoBehaviour
{
	public Camera camera;
	public Vector3[] shapePoints;
}
