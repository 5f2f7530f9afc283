/*
 * Event data carrying the sending object and the wrapperEventType of a wrapper event.
 */
using System;

namespace ZenreNo.CRMWrapper
{
  public class CrmWrapperEventArgs : EventArgs
  {
      public wrapperEventType WrapperType;
      public object Sender;

    public CrmWrapperEventArgs(object sender,wrapperEventType tp)
    {
        this.Sender=sender;
        this.WrapperType = tp;
    }
  }

}
