using System;

namespace BrilaTro.Tools.Types
{
	/// <summary>
	/// 3D Point, where each coordinate should be from the same type
	/// </summary>
	/// <typeparam name="T">Type of X, Y and Z</typeparam>
	public class Point3D<T>
	{
		public T X { get; set; }
		public T Y { get; set; }
		public T Z { get; set; }

		public Point3D(T x, T y, T z)
		{
			X = x;
			Y = y;
			Z = z;
		}
		/// <summary>
		/// Every coordinate starts at default(T), so the origin for numeric types, and null for
		/// reference types.
		/// </summary>
		public Point3D() : this(default(T), default(T), default(T)) { }

		/// <summary>
		/// Translate a point to another point given a vector
		/// </summary>
		/// <param name="point">Original Point</param>
		/// <param name="vector">Translation Vector</param>
		/// <returns>New Point</returns>
		public static Point3D<T> operator +(Point3D<T> point, Vector3D<T> vector)
		{
			// Arithmetic on T goes through dynamic, so operator lookup happens at run time; a T
			// without a matching + against the vector's coordinate type throws at run time, not at
			// compile time.
			dynamic addX = (dynamic)point.X + vector.X;
			dynamic addY = (dynamic)point.Y + vector.Y;
			dynamic addZ = (dynamic)point.Z + vector.Z;

			return new Point3D<T>(addX, addY, addZ);
		}
		/// <summary>
		/// Translate a point to another point given the opposite of a vector
		/// </summary>
		/// <param name="point">Original Point</param>
		/// <param name="vector">Vector to subtract</param>
		/// <returns>New Point</returns>
		public static Point3D<T> operator -(Point3D<T> point, Vector3D<T> vector)
		{
			dynamic minusX = (dynamic)point.X - vector.X;
			dynamic minusY = (dynamic)point.Y - vector.Y;
			dynamic minusZ = (dynamic)point.Z - vector.Z;

			return new Point3D<T>(minusX, minusY, minusZ);
		}

		/// <summary>
		/// Return the vector that results from the subtraction of the right point from the left point
		/// </summary>
		/// <param name="point1">Left Point</param>
		/// <param name="point2">Right Point</param>
		/// <returns>Subbing Vector</returns>
		public static Vector3D<T> operator -(Point3D<T> point1, Point3D<T> point2)
		{
			// The result is the vector from point2 to point1: (5, 3, 1) - (2, 1, 1) gives (3, 2,
			// 0).
			dynamic subX = (dynamic)point1.X - point2.X;
			dynamic subY = (dynamic)point1.Y - point2.Y;
			dynamic subZ = (dynamic)point1.Z - point2.Z;

			return new Vector3D<T>(subX, subY, subZ);
		}

		/// <summary>
		/// Multiply the coordinates of a point with a given value
		/// </summary>
		/// <param name="point">Point</param>
		/// <param name="size">Value</param>
		/// <returns>Point with Coordinates multiplied</returns>
		public static Point3D<T> operator *(Point3D<T> point, T size)
		{
			// For small integer T such as byte or short, dynamic promotes the product to int;
			// passing it to the constructor converts it back to T at run time, which can overflow
			// or fail.
			dynamic mulX = (dynamic)point.X * size;
			dynamic mulY = (dynamic)point.Y * size;
			dynamic mulZ = (dynamic)point.Z * size;
			return new Point3D<T>(mulX, mulY, mulZ);
		}
		/// <summary>
		/// Divide the coordinates of a point with a given value
		/// </summary>
		/// <param name="point">Point</param>
		/// <param name="size">Value</param>
		/// <returns>Point with Coordinates Divided</returns>
		public static Point3D<T> operator /(Point3D<T> point, T size)
		{
			// For integer T this is integer division that truncates: (7, 8, -7) / 2 gives (3, 4,
			// -3), and a size of zero throws DivideByZeroException. For double T, zero gives
			// infinities or NaN instead.
			dynamic mulX = (dynamic)point.X / size;
			dynamic mulY = (dynamic)point.Y / size;
			dynamic mulZ = (dynamic)point.Z / size;
			return new Point3D<T>(mulX, mulY, mulZ);
		}

		/// <summary>
		/// Translate a point to another point given a vector (Same as +)
		/// </summary>
		/// <param name="vector">Translation Vector</param>
		/// <returns>New Point</returns>
		public Point3D<T> Add(Vector3D<T> vector)
		{
			return this + vector;
		}
		/// <summary>
		/// Translate a point to another point given the opposite of a vector (Same as -)
		/// </summary>
		/// <param name="vector">Vector to subtract</param>
		/// <returns>New Point</returns>
		public Point3D<T> Sub(Vector3D<T> vector)
		{
			return this - vector;
		}

		/// <summary>
		/// Multiply the coordinates of a point with a given value (Same as *)
		/// </summary>
		/// <param name="size">Value</param>
		/// <returns>Point with Coordinates multiplied</returns>
		public Point3D<T> Mul(T size)
		{
			return this * size;
		}
		/// <summary>
		/// Divide the coordinates of a point with a given value (Same as /)
		/// </summary>
		/// <param name="size">Value</param>
		/// <returns>Point with Coordinates Divided</returns>
		public Point3D<T> Div(T size)
		{
			return this / size;
		}

		public Vector3D<T> GetPositionVector()
		{
			// The vector takes the coordinate values as they stand; for reference-type T both
			// objects share the same coordinate instances.
			return new Vector3D<T>(X, Y, Z);
		}
	}
}
