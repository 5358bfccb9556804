// Stand-in for Game Framework's exception type, written for this project.
using System;

namespace GameFramework
{
    public class GameFrameworkException : Exception
    {
        public GameFrameworkException(string message)
            : base(message)
        {
        }

        internal GameFrameworkException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
