/*
 * Holds a width and a height of any type T and multiplies them at run time through dynamic.
 */
namespace BrilaTro.Tools.Types
{
    public class Area<T>
    {
        public Area(T width, T height)
        {
            this.Height = height;
            this.Width = width;
        }

        public T Height { get; set; }

        public T Width { get; set; }

        public T ComputeArea()
        {
            dynamic height = this.Height;
            dynamic width = this.Width;
            // The operator is resolved at run time, so Area<int>(3, 4) gives 12, and a T without a
            // matching * throws only when this method runs.
            return width * height;
        }

        public override string ToString()
        {
            // Width comes first with one decimal, so Area<double>(3.5, 2) prints "3.5 x 2.0".
            return string.Format("{0:0.0} x {1:0.0}", Width, Height);
        }
    }
}
