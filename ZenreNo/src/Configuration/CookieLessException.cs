using System;

namespace  ZenreNo.Configuration
{
    /// <summary>
    /// Exception class for Cookielesstype methods
    /// </summary>
    [Serializable()]
    public class CookieLessException : Exception
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public CookieLessException()
            : base()
        {
        }

        /// <summary>
        /// Inherited constructor
        /// </summary>
        /// <param name="message"></param>
        public CookieLessException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Ineherited constructor.  Allows inner exception
        /// </summary>
        /// <param name="message"></param>
        /// <param name="inner"></param>
        public CookieLessException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
