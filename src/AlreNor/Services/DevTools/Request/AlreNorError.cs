using System;

namespace AlreNor.Services.DevTools.Request
{
    /// <summary>
    /// The error the SDK rejects its promises with: a status and a readable message.
    /// </summary>
    public class AlreNorError : Exception
    {
        public ERROR_STATUS Status { get; private set; }

        public AlreNorError(ERROR_STATUS status, string message) : base(message)
        {
            Status = status;
        }

        public override string ToString()
        {
            return Status + ": " + Message;
        }
    }
}
