/*
 * Axis-aligned box stored as a center and a full size, with corner positions derived on demand.
 */
using UnityEngine;

public struct FFCube 
{
	public Vector3 center;
	public Vector3 size;

	public Vector3 minPos{ get { return center - size*0.5f; } }
	public Vector3 maxPos{ get { return center + size*0.5f; } }
	
	public FFCube(Vector3 centerPoint, Vector3 extents) 
	{
		center = centerPoint;
		size = extents;
	}
	
	public static FFCube CreateBetweenPoints(Vector3 pointA, Vector3 pointB) 
	{
		Vector3 min = Vector3.Min(pointA, pointB);
		Vector3 max = Vector3.Max(pointA, pointB);
		
		// Points with x,y of (0,4) and (2,0) give a center of (1,2) and a size of (2,4).
		return new FFCube( min + ( max - min ) * 0.5f, max-min );
	}
}
