/*
 * Exception type that carries a message, optionally with the exception that caused it.
 */
using System;

namespace ZenreNo.Helpers
{
    public class CrmInstallException : Exception
    {
        public CrmInstallException(string msg) : base(msg)
        {
        }
        /// <summary>
        /// Keeps the causing exception available as InnerException.
        /// </summary>
        public CrmInstallException(string msg, Exception inner) : base(msg, inner)
        {
        }
    }
    
}
