using System;
using Microsoft.Xna.Framework;

namespace Talvitia
{
	/// <summary>
	/// Static class containing all the math extras. Includes unit conversion, vector angles, and others.
	/// </summary>
	public static class AGMath
	{
		
		/// <summary>
		/// Returns the normalized vector with the given direction, with right being 0º, up being 90º, left 180º, down 270º and so on.
		/// </summary>
		/// <returns>The vector.</returns>
		/// <param name="direction">Direction.</param>
		public static Vector2 DirectionVector(double direction)
		{
			direction = DegreeToRadian(direction);
			// This uses standard math orientation. In screen coordinates where Y grows downward,
			// 90 gives (0, 1).
			return new Vector2((float)Math.Cos(direction), (float)Math.Sin(direction));
		}
		
		/// <summary>
		/// Returns the direction between two points
		/// </summary>
		/// <returns>The direction.</returns>
		/// <param name="pos1">The first position.</param>
		/// <param name="pos2">The second position.</param>
		public static double PointDirection(Point pos1, Point pos2)
		{
			// The result is in degrees within 0..360. Atan2 of (0, 0) gives 0.
			return RadianToDegree(Math.Atan2(pos2.Y - pos1.Y,pos2.X - pos1.X));
		}
		
		/// <summary>
		/// Gets the direction that the given vector is pointing towards
		/// </summary>
		/// <returns>The direction.</returns>
		/// <param name="vector">Vector.</param>
		public static double VectorDirection(Vector2 vector)
		{
			return RadianToDegree(Math.Atan2(vector.Y,vector.X));
		}
		
		/// <summary>
		/// Rotates the given vector by the given angle (in degrees, from right to left, 90º is up)
		/// </summary>
		/// <returns>The rotate.</returns>
		/// <param name="vector">Vector.</param>
		/// <param name="direction">Direction.</param>
		public static Vector2 Rotate(this Vector2 vector, double direction)
		{
			direction = DegreeToRadian(direction);
			double vecDir = Math.Atan2(vector.Y,vector.X);
			// Length is preserved while the angle is changed. A zero vector stays zero.
			Vector2 returnVector = new Vector2((float)Math.Cos(vecDir+direction),(float)Math.Sin(vecDir+direction));
			returnVector *= vector.Length();
			return returnVector;
		}
		
		/// <summary>
		/// Gets the distance from the given point to the given rectangle
		/// </summary>
		/// <returns>The distance to the point.</returns>
		/// <param name="rect">Rectangle.</param>
		/// <param name="point">Point.</param>
		public static double DistanceToPoint(this Rectangle rect, Point point)
	    {
	        // Each axis takes the gap outside the rectangle, or 0 when the point is within that
	        // axis span, so a point inside the rectangle is at distance 0.
	        int dx = Math.Max(rect.Left - point.X, Math.Max(0, point.X - rect.Right));
	        int dy = Math.Max(rect.Top - point.Y, Math.Max(0, point.Y - rect.Bottom));
	        return Math.Sqrt(dx * dx + dy * dy);
	    }
		
		/// <summary>
		/// Converts degree angles to radians
		/// </summary>
		/// <returns>The radian equivalent of the given degree.</returns>
		/// <param name="degree">The angle in degrees.</param>
		public static double DegreeToRadian(double degree)
		{
			return degree*(Math.PI/180);
		}
		
		/// <summary>
		/// Converts radian angles to degrees
		/// </summary>
		/// <returns>The degree equivalent of the given radian.</returns>
		/// <param name="radian">The angle in radians.</param>
		public static double RadianToDegree(double radian)
		{
			// The result is wrapped into the 0..360 range. For example, -pi/2 gives (-90 + 360) %
			// 360 = 270.
			return ((radian * (180/Math.PI))+360)%360;
		}
	}
}
