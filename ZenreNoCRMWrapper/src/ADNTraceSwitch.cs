/*
 * Defines a TraceSwitch subclass that adds an Info text, plus holder classes that each expose one
 * static switch with a fixed name and description. A .NET TraceSwitch takes its level from the
 * configuration entry whose name matches the display name, so these names are the keys used to
 * turn tracing on.
 */
using System;
using System.Diagnostics;

namespace ZenreNo.CRMWrapper
{
  public class ADNTraceSwitchW : TraceSwitch
  {
    public ADNTraceSwitchW() :base("DefaultTraceWrapper","Base Trace Switch for wrapper methods")
    {

    }
    public ADNTraceSwitchW(string nm, string des) : base(nm, des)
    {

    }
    /// <summary>
    /// Combines display name and level, for example "CRMTrace-Verbose". Callers pass it as the
    /// category of Trace.WriteLine.
    /// </summary>
    public string Info
    {
      get
      {
        return String.Format("{0}-{1}",DisplayName, Level);
      }
    }
  }
  public class CRMTraceSwitch
  {
    public static  ADNTraceSwitchW Sw = new ADNTraceSwitchW("CRMTrace","Trace Switch for CRM");
  }
  public class CRMQueryTraceSwitch
  {
    public static ADNTraceSwitchW Sw = new ADNTraceSwitchW("CRMQueryTrace","Trace Switch for CRM Queries");
  }
  public class CRMDynTraceSwitch
  {
    public static ADNTraceSwitchW Sw = new ADNTraceSwitchW("CRMDynTrace","Trace Switch for Dynamic entitieses");
  }
  public class CRMDynWrapperTrace
  {
    public static ADNTraceSwitchW Sw = new ADNTraceSwitchW("CRMDynWrapperTrace","Trace Switch for Wrapper");
  }
  public class CRMDynCacheTrace
  {
      public static ADNTraceSwitchW Sw = new ADNTraceSwitchW("CRMDynCacheTrace", "Trace Switch for Cache");
  }
  public class CRMMetaTrace
  {
    public static ADNTraceSwitchW Sw = new ADNTraceSwitchW("CRMMetaTrace","Trace Switch for CRM Queries");
  }
  public class DynCampaignTrace
  {
    public static ADNTraceSwitchW Sw = new ADNTraceSwitchW("DynCampaignTrace", "Trace Switch for Campaigns");
  }
  public class InstallTraceSwitchW
  {
    public static ADNTraceSwitchW Sw = new ADNTraceSwitchW("InstallTrace", "Trace Switch for Install");
  }
}
