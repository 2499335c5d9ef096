/*
 * Draws a rectangle outline with Gizmos as four lines at z = 0, shifted by the offset; Rect is a
 * struct, so the caller's rect stays unchanged.
 */
using UnityEngine;


public class GizmosUtil
{
	public static void DrawRect(Vector2 offsetV2, Rect rect)
	{
		rect.position = rect.position + offsetV2;

		Vector3 rtv = new Vector3(rect.xMax, rect.yMax, 0.0f);
		Vector3 ltv = new Vector3(rect.xMin, rect.yMax, 0.0f);
		Vector3 rbv = new Vector3(rect.xMax, rect.yMin, 0.0f);
		Vector3 lbv = new Vector3(rect.xMin, rect.yMin, 0.0f);
		Gizmos.DrawLine(rtv, ltv);
		Gizmos.DrawLine(ltv, lbv);
		Gizmos.DrawLine(lbv, rbv);
		Gizmos.DrawLine(rbv, rtv);
	}
}
