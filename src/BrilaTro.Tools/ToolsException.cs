/*
 * Exception raised by the tools, for example by Serializer, with an optional inner exception for
 * the cause.
 */
using System;

namespace BrilaTro.Tools
{
    public class ToolsException : Exception
    {
        public ToolsException(string message)
            : base(message)
        {
        }

        public ToolsException(string message,Exception innerException) 
            : base(message, innerException)
        {
        }
    }
}
