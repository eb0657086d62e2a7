/*
 * Exception for storage errors, carrying only a message.
 */
using System;

namespace BrilaTro.Tools.Storage
{
    public class ProgramStorageException : Exception
    {
        public ProgramStorageException(string message) :
            base(message)
        { 
        }
    }
}
