/*
 * Generic two-component vector whose arithmetic operators bind through dynamic, so +, - and *
 * resolve against T's own operators at run time.
 */
namespace BrilaTro.Tools.Types
{
    public class Vector2D<T>
    {
        public T X { get; set; }
        public T Y { get; set; }


        public Vector2D(T x, T y)
        {
            this.X = x;
            this.Y = y;
        }

        /// <summary>
        /// Both components start at default(T), for example 0 for int or null for a reference type.
        /// </summary>
        public Vector2D()
            : this(default(T), default(T))
        {

        }

        public static Vector2D<T> operator +(Vector2D<T> vectorA, Vector2D<T> vectorB)
        {
            // With dynamic, a T that lacks the operator still compiles but fails with a runtime
            // binder exception when the operator is used.
            dynamic a = vectorA;
            dynamic b = vectorB;

            return new Vector2D<T>(a.X + b.X, a.Y + b.Y);
        }

        public static Vector2D<T> operator -(Vector2D<T> vectorA, Vector2D<T> vectorB)
        {
            dynamic a = vectorA;
            dynamic b = vectorB;

            return new Vector2D<T>(a.X - b.X, a.Y - b.Y);
        }

        public static Vector2D<T> operator *(Vector2D<T> vector, T factor)
        {
            dynamic a = vector;

            return new Vector2D<T>(a.X * factor, a.Y * factor);
        }

        public Vector2D<T> Add(Vector2D<T> vector)
        {
            return this + vector;
        }

        public Vector2D<T> Subtract(Vector2D<T> vector)
        {
            return this - vector;
        }
    }
}
