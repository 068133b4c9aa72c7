// Replaces the Platform class of the microsensys.DevTools library, which can't be had: tells the company's own computers.
using System;

namespace microsensys.DevTools
{
    /// <summary>
    /// Facts about the computer the program runs on.
    /// </summary>
    public static class Platform
    {
        /// <summary>
        /// True on a computer of the company domain MSS, compared without case.
        /// </summary>
        public static bool IsMSSComputer
        {
            get { return String.Equals(Environment.UserDomainName, "MSS", StringComparison.OrdinalIgnoreCase); }
        }
    }
}
