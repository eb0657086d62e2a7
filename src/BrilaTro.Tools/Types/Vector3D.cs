/*
 * Holds three values of one type and adds or subtracts them component by component. The operators
 * go through dynamic so that T's own + and - are chosen at runtime, and Add and Subtract just call
 * them.
 */
namespace BrilaTro.Tools.Types
{
    public class Vector3D<T>
    {
        public T X { get; set; }
        public T Y { get; set; }
        public T Z { get; set; }
        
        public Vector3D(T x, T y, T z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Components get default(T), which is zero for numeric types and null for reference types.
        /// </summary>
        public Vector3D()
            : this(default(T), default(T), default(T))
        {
        }

        public static Vector3D<T> operator +(Vector3D<T> vectorA, Vector3D<T> vectorB)
        {
            // If T has no matching operator, the error shows up only at runtime as a binder
            // exception, not at compile time.
            dynamic first = vectorA;
            dynamic second = vectorB;
            return new Vector3D<T>(first.X + second.X, first.Y + second.Y, first.Z + second.Z);
        }

        public static Vector3D<T> operator -(Vector3D<T> vectorA, Vector3D<T> vectorB)
        {
            dynamic first = vectorA;
            dynamic second = vectorB;
            return new Vector3D<T>(first.X - second.X, first.Y - second.Y, first.Z - second.Z);
        }

        public Vector3D<T> Add(Vector3D<T> vector)
        {
            return this + vector;
        }

        public Vector3D<T> Subtract(Vector3D<T> vector)
        {
            return this - vector;
        }
    }
}
