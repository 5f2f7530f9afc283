/*
 * Abstract base for business-logic classes; its Dispose does nothing unless a subclass overrides
 * it.
 */
using System;

namespace ZenreNo.BLL.Base
{
    public abstract class BLLBase : IDisposable
    {
        protected BLLBase()
        {
        }

        #region IDisposable Members
        public virtual void Dispose()
        {
           
        }
        #endregion
    }
}
