using System;
namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// Exception pro operace prováděné ve wrapperu.
    /// </summary>
    public class CRMWrapperException : Exception
    {
        public CRMWrapperException(string msg)
            : base(msg)
        {
        }

        /// <summary>
        /// Keeps the underlying cause as InnerException.
        /// </summary>
        public CRMWrapperException(string msg, Exception inner)
            : base(msg, inner)
        {
        }
    }

    /// <summary>
    /// Vyhození při prázdném dotazu pro metodu, které potřebuje aby jeden záznam existoval.
    /// </summary>
    public class CRMNotFoundException : CRMWrapperException
    {
        /// <summary>
        /// Derives from CRMWrapperException, so base-type handlers also catch it; catch this first
        /// to handle not-found separately.
        /// </summary>
        public CRMNotFoundException(string msg)
            : base(msg)
        {
        }

        public CRMNotFoundException(string msg, Exception inner)
            : base(msg, inner)
        {
        }
    }
}
