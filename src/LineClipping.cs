using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Cohen–Sutherland clipping of one segment against a Rect.
/// </summary>
public class LineClipping
{	public class CohenSutherland
	{
		const byte INSIDE = 0; // 0000
		const byte LEFT = 1; // 0001
		const byte RIGHT = 2; // 0010
		const byte BOTTOM = 4; // 0100 
		const byte TOP = 8; // 1000

	
	
		/// <summary>
		/// Shared static state makes ClipLine2D unsafe to call from several threads at once.
		/// </summary>
		static float yMin;
		static float yMax;
		static float xMin;
		static float xMax;
	
		static byte  _ComputeOutCode(Rect clippingRegion, float x, float y)
		{
			byte code = INSIDE; // initialised as being inside of [[clip window]]
		
			if (x < xMin) // to the left of clip window
				code |= LEFT;
			else if (x > xMax) // to the right of clip window
				code |= RIGHT;
			// Tests use the names as swapped at the top of ClipLine2D: yMax holds the Rect's lower
			// edge and yMin its upper edge.
			if (y < yMax) // below the clip window
				code |= BOTTOM;
			else if (y > yMin) // above the clip window
				code |= TOP;
		
			return code;
		}
		
		
		// Cohen–Sutherland clipping algorithm clips a line from
		// P0 = (x0, y0) to P1 = (x1, y1) against a rectangle with
		// diagonal from (xmin, ymin) to (x2max, ymax).
		public static List<Vector2> ClipLine2D(Rect clippingRegion, Vector2 p0, Vector2 p1 )
		{
			xMin = clippingRegion.xMin;
			xMax = clippingRegion.xMax;
			// Swapped on purpose: yMin holds the Rect's top and yMax its bottom, matching the
			// comparisons in _ComputeOutCode.
			yMin = clippingRegion.yMax;
			yMax = clippingRegion.yMin;
		
			float x0 = p0.x;
			float y0 = p0.y; 
			float x1 = p1.x;
			float y1 = p1.y;
		
			// compute outcodes for P0, P1, and whatever point lies outside the clip rectangle
			byte outcode0 = _ComputeOutCode(clippingRegion, x0, y0);
			byte outcode1 = _ComputeOutCode(clippingRegion, x1, y1);
			bool accept = false;
		
			while(true)
			{
				// Both ends inside: the segment as it now stands is returned.
				if((outcode0 | outcode1) == 0)	// logical or is 0. Trivially accept and get out of loop
				{
					accept = true;
					break;
				}
				else if ((outcode0 & outcode1) != 0)	// logical and is not 0. Trivially reject and get out of loop
				{
					// Both ends beyond the same edge, so the segment cannot cross the rectangle.
					break;
				}
			
				// failed both tests, so calculate the line segment to clip
				// from an outside point to an intersection with clip edge
				float x = float.NaN;// Initialised as NaN
				float y = float.NaN;
			
				// At least one endpoint is outside the clip rectangle; pick it.
				byte currentOutcode = outcode0 != 0 ? outcode0 : outcode1;
			
				// Now find the intersection point;
				// use formulas:
				//   slope = (y1 - y0) / (x1 - x0)
				//   x = x0 + (1 / slope) * (ym - y0), where ym is ymin or ymax
				//   y = y0 + slope * (xm - x0), where xm is xmin or xmax

				if ((currentOutcode & TOP) != 0) // point is above the clip window
				{ 
					// Only reached when y0 is above the top and y1 is not, so y1 - y0 is never
					// zero here; the same holds for each edge below.
					x = x0 + (x1 - x0) * (yMin - y0) / (y1 - y0);
					y = yMin;
				}
				else if ((currentOutcode & BOTTOM) != 0) // point is below the clip window
				{ 
					x = x0 + (x1 - x0) * (yMax - y0) / (y1 - y0);
					y = yMax;
				}
				else if ((currentOutcode & RIGHT) != 0) // point is to the right of clip window
				{ 
					y = y0 + (y1 - y0) * (xMax - x0) / (x1 - x0);
					x = xMax;
				} 
				else if ((currentOutcode & LEFT) != 0) // point is to the left of clip window
				{ 
					y = y0 + (y1 - y0) * (xMin - x0) / (x1 - x0);
					x = xMin;
				}
				else
				{
					x = float.NaN;
					y = float.NaN;
				}
			
			
				// Now we move outside point to intersection point to clip
				// and get ready for next pass.
				if (currentOutcode == outcode0)
				{ 
					x0 = x;
					y0 = y;
					outcode0 = _ComputeOutCode(clippingRegion, x0, y0);
				}
				else 
				{ 
					x1 = x;
					y1 = y;
					outcode1 = _ComputeOutCode(clippingRegion, x1, y1);
				}
			}
		
			// Returns the two clipped endpoints in input order, or null when nothing of the
			// segment lies inside.
			if (accept)
			{
				List<Vector2> newPoints = new List<Vector2>();

				newPoints.Add(new Vector2(x0, y0));
				newPoints.Add(new Vector2(x1, y1));

				return newPoints;
			}

			return null;
		}
	}
}
