/*
 * Generic event arguments that carry one value, or two through the derived class, each set in the
 * constructor and read-only after that.
 */
using System;

namespace BrilaTro.Tools
{
    public class EventArgs<T> : System.EventArgs
    {
        public EventArgs(T value)
        {
            this.Value = value;
        }
        public T Value { get; private set; }
    }

    public class EventArgs<T,U> : EventArgs<T>
    {
        public EventArgs(T value,U value2)  : base(value)
        {
            this.Value2 = value2;
        }
        public U Value2 { get; private set; }
    }
}
