/*
 * Draws 2D lines in one of two ways: through the immediate-mode GUI, by stretching and rotating a
 * small texture with GUI.matrix, or through GL in normalized screen coordinates. Textures are
 * created lazily and kept in static fields shared by all calls.
 */
using UnityEngine;

public class GUILineDrawing 
{
	public static Texture2D aaLineTex = null;
	public static Texture2D lineTex = null;

	public static void DrawLine(Vector2 pointA, Vector2 pointB, Color colour, float width, bool antiAlias)
	{
		Color savedColor = GUI.color;
		Matrix4x4 savedMatrix = GUI.matrix;
		
		if(!lineTex)
		{
			lineTex = new Texture2D(1,1, TextureFormat.ARGB32,true);
			lineTex.SetPixel(0,0,Color.white);
			lineTex.Apply();
		}
		if(!aaLineTex)
		{
			aaLineTex = new Texture2D(1,3, TextureFormat.ARGB32,true);
			aaLineTex.SetPixel(0,0, new Color(1,1,1,0));
			aaLineTex.SetPixel(0,1, Color.white);
			aaLineTex.SetPixel(0,2, new Color(1,1,1,0));
			aaLineTex.Apply();
		}
		
		// The anti-aliased texture is opaque only in the middle row of its three, so tripling the
		// width keeps the visible line at the requested width.
		if(antiAlias) width*=3;

		// Vector3.Angle is unsigned, so the sign is flipped when pointB has a smaller y than
		// pointA in GUI coordinates.
		float angle = Vector3.Angle(pointB - pointA, Vector2.right) * (pointA.y <= pointB.y ? 1 : -1);
		float magnitude = (pointB - pointA).magnitude;
		
		if(magnitude > 0.01f)
		{
			Vector3 v = new Vector3(pointA.x, pointA.y, 0);
			GUI.color = colour;
			GUI.matrix = translationMatrix(v) * GUI.matrix;
			GUIUtility.ScaleAroundPivot(new Vector2(magnitude, width), new Vector3(-0.5f, 0, 0));
			GUI.matrix = translationMatrix(-v) * GUI.matrix;
			GUIUtility.RotateAroundPivot(angle, Vector2.zero);
			GUI.matrix = translationMatrix(v + new Vector3(width/2 *Mathf.Sin(angle * Mathf.Deg2Rad), -magnitude/2 * Mathf.Sin(angle * Mathf.Deg2Rad))) * GUI.matrix;
			if(!antiAlias) GUI.DrawTexture(new Rect(0,0,1,1), lineTex);
			else GUI.DrawTexture(new Rect(0,0,1,1), aaLineTex);
		}
		
		GUI.matrix = savedMatrix;
		GUI.color = savedColor;
	}

	public  static void GLDrawLine(Vector2 pointA, Vector2 pointB, Color colour, Material material)
	{
		if(!material)
			return;

		material.SetPass(0);
		GL.PushMatrix();
		// LoadOrtho maps 0 to 1 on both axes onto the screen, so points are expected in that
		// range.
		GL.LoadOrtho();

		GL.Begin(GL.LINES);
		GL.Color(colour);
		GL.Vertex(pointA);
		GL.Vertex(pointB);
		GL.End();
		GL.PopMatrix();
	}

	public  static void GLDrawLineArray(Vector2[] points, Color colour, Material material)
	{
	}

	private static Matrix4x4 translationMatrix(Vector3 v)
	{
		return Matrix4x4.TRS(v, Quaternion.identity, Vector3.one);
	}
}
