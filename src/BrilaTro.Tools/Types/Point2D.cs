using System;
using System.Resources;

namespace BrilaTro.Tools.Types
{
    public class Point2D<T>
    {
        public T X { get; set; }
        public T Y { get; set; }

        public Point2D(T x, T y)
        {
            X = x;
            Y = y;
        }

        public Point2D()
            : this(default(T), default(T))
        {
        }

        /// <summary>
        /// Operands go through dynamic because C# generics cannot apply + to an unconstrained T;
        /// the operator is resolved at run time, so a T without it throws there, not at compile
        /// time.
        /// </summary>
        public static Point2D<T> operator +(Point2D<T> point, Vector2D<T> vector)
        {
            dynamic a = point;
            dynamic b = vector;
            return new Point2D<T>(a.X + b.X, a.Y + b.Y);
        }

        public static Point2D<T> operator -(Point2D<T> point, Vector2D<T> vector)
        {
            dynamic a = point;
            dynamic b = vector;
            return new Point2D<T>(a.X - b.X, a.Y - b.Y);
        }

        /// <summary>
        /// Point minus point yields a vector, not a point.
        /// </summary>
        public static Vector2D<T> operator -(Point2D<T> point1, Point2D<T> point2)
        {
            dynamic a = point1;
            dynamic b = point2;
            return new Vector2D<T>(a.X - b.X, a.Y - b.Y);
        }

        /// <summary>
        /// X * size yields a double, which is cast back to T, so with T as int the product is
        /// truncated toward zero.
        /// </summary>
        public static Point2D<T> operator *(Point2D<T> point, Double size)
        {
            dynamic a = point;
            return new Point2D<T>((T)(a.X * size), (T)(a.Y * size));
        }

        /// <summary>
        /// The double quotient is cast back to T like the product. A size of zero gives infinity
        /// or NaN for floating T.
        /// </summary>
        public static Point2D<T> operator /(Point2D<T> point, Double size)
        {
            dynamic a = point;
            return new Point2D<T>((T)(a.X / size), (T)(a.Y / size));
        }

        public Point2D<T> Add(Vector2D<T> vector) { return this + vector; }
        public Point2D<T> Sub(Vector2D<T> vector) { return this - vector; }
        public Vector2D<T> Sub(Point2D<T> point) { return this - point; }
        public Point2D<T> Mul(Double size) { return this * size; }
        public Point2D<T> Div(Double size) { return this / size; }

        public Vector2D<T> GetPositionVector()
        {
            return new Vector2D<T>(X, Y);
        }

        public override string ToString()
        {
            return String.Format("({0}|{1})", X, Y);
        }
    }
}
