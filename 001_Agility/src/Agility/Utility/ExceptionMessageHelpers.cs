using System.IO;
using Agility.Properties;

namespace Agility.Utility
{
    public static class ExceptionMessageHelpers
    {
        /// <summary>
        /// The message shown when a file cannot be opened or written.
        /// </summary>
        public static string OpenFileFailure(this IOException exception)
        {
            return Resources.CannotOpenFile + "\n\n" + exception.Message;
        }
    }
}
