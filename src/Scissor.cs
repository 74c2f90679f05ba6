using UnityEngine;

public class Scissor : MonoBehaviour
{
	public Rect scissorRect = new Rect( 0, 0, 1, 1 );

	/// <summary>
	/// r is in viewport units 0–1; negative origins shrink the size, then it is clipped to the
	/// screen.
	/// </summary>
	public static void SetScissorRect ( Camera cam, Rect r )
	{
		if ( r.x < 0 )
		{
			r.width += r.x;
			r.x = 0;
		}
		
		if ( r.y < 0 )
		{
			r.height += r.y;
			r.y = 0;
		}
		
		r.width = Mathf.Min( 1-r.x, r.width );
		r.height = Mathf.Min( 1-r.y, r.height );

		// Set the rect value of the current camera to our restricted value
		// Then reset the projection matrix and get the old one
		// Then set back the viewport value and set the projection matrix
		cam.rect = new Rect( 0, 0, 1, 1 );
		cam.ResetProjectionMatrix();
		
		Matrix4x4 m = cam.projectionMatrix;
		cam.rect = r;

		// Scales the projection so the content is cropped, not squeezed. Example: width 0.5
		// doubles x scale and offsets by 1.
		Matrix4x4 s = Matrix4x4.TRS( new Vector3( 1 / r.width - 1, 1 / r.height - 1, 0 ),
		                             Quaternion.identity,
		                             new Vector3( 1 / r.width, 1 / r.height, 1 ) );
		
		Matrix4x4 t = Matrix4x4.TRS( new Vector3( -r.x * 2 / r.width, -r.y * 2 / r.height, 0 ),
		                             Quaternion.identity,
		                             Vector3.one );
		
		cam.projectionMatrix = t * s * m;
	}
	
	void OnPreRender ()
	{
		// Reapplied each frame so changes to scissorRect take effect.
		SetScissorRect( GetComponent<Camera>(), scissorRect );
	}
}
