/*
 * Holds target Euler angles that may go past 360 degrees and rotates toward them without wrapping,
 * so a large angle can mean several full turns.
 */
using UnityEngine;

public class UnclampedRotation {

	public Vector3 angles;

	static public Quaternion Lerp(Quaternion start, UnclampedRotation end, float fraction)
	{
		// start.eulerAngles gives values in 0 to 360, while end.angles is used as given. Example:
		// start y 10, end y 370 and fraction 0.25 give delta_y 90.
		float delta_x = (end.angles.x - start.eulerAngles.x) * fraction;
		float delta_y = (end.angles.y - start.eulerAngles.y) * fraction;
		float delta_z = (end.angles.z - start.eulerAngles.z) * fraction;

		Quaternion delta_rot_x = Quaternion.AngleAxis(delta_x, Vector3.right);
		Quaternion delta_rot_y = Quaternion.AngleAxis(delta_y, Vector3.up);
		Quaternion delta_rot_z = Quaternion.AngleAxis(delta_z, Vector3.forward);
		// Right-multiplying applies the deltas about the start rotation's own axes: x first, then
		// y, then z.
		return start * delta_rot_x * delta_rot_y * delta_rot_z;
	}

}
