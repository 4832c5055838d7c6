using System;

namespace Velneto.RISr2.r2Common.RISException
{
    /// <summary>Thrown to abort the loading of a study.</summary>
    public class AbortLoadStudyException : Exception
    {
        /// <summary>
        /// Carries only a message; there is no constructor taking an inner exception.
        /// </summary>
        public AbortLoadStudyException(string message) : base(message)
        {
        }
    }
}
