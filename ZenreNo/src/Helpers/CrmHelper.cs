/*
 * Fills list-type UI fields with data from the CRM wrapper: system users, active accounts, user
 * and saved query tables, active transaction currencies and active price lists. Event-handler
 * methods take a BaseDataType sender, call a matching worker (named with a trailing 0) or a
 * wrapper query, choose a selected value, and push items plus selection into the sender's data
 * source. Most workers keep results in Cache.CurrentCache under fixed string keys and store only
 * non-empty results, so an empty result is queried again on the next call. When the field has no
 * value yet, the selection falls back either to the first item reported by the worker or to
 * Guid.Empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Globalization;
using System.Diagnostics;

using ZenreNo.UI.DataTypes;
using ZenreNo.CRMWrapper;
using ZenreNo.CRMWrapper.Design;
using ZenreNo.Settings;
using ZenreNo.Security;

using ZenreNo.Helpers;
using System.Data;

namespace ZenreNo.Helpers
{
   /// <summary>
   /// Static helpers only, with no instance state; everything shared between calls lives in
   /// Cache.CurrentCache or behind PortalSecurity.Wrapper.
   /// </summary>
   public class CrmHelper
   {
      /// <summary>
      /// Reads PortalSecurity.Wrapper on every access instead of storing it, so each query uses
      /// whatever wrapper PortalSecurity holds at that moment.
      /// </summary>
      public static CRMWrapperBase Wrapper
      {
          get
          {
              return PortalSecurity.Wrapper;
          }
      }

      /// <summary>
      /// Passed to the wrapper's query helpers as a ResetWrapperHandler, so entities they build can
      /// be rebound to the current PortalSecurity wrapper.
      /// </summary>
      public static void ResetWrapper(DynEntity dyn)
      {
          dyn.SetWrapper(PortalSecurity.Wrapper);
      }

      /// <summary>
      /// Event handler for a system-user list. The sender must be a ListDataType, or the cast
      /// before ResetDataSource throws InvalidCastException; ev is not used.
      /// </summary>
      public static void BuildSysUserList(BaseDataType sender, EventArgs ev)
      {
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine("[V]CrmHelper BuildSysUserList BEG.", CRMTraceSwitch.Sw.Info);

          Guid firstOwner = Guid.Empty;
          // firstOwner is filled by the worker and is used below only when the field has no value
          // yet.
          ArrayList items = BuildSysUserList0(ref firstOwner);

          string selVal = sender.Val;
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper BuildSysUserList SelVal: '{0}'.", selVal), CRMTraceSwitch.Sw.Info);
          // An existing value is kept even if it no longer matches any listed user. Only a null or
          // empty value is replaced, by the first owner's Guid string.
          if (string.IsNullOrEmpty(selVal))
          {
              selVal = firstOwner.ToString();
              if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper BuildSysUserList init on First SelVal: '{0}'.", selVal), CRMTraceSwitch.Sw.Info);
          }

          ((ListDataType)sender).ResetDataSource(items, selVal);
      }

      /// <summary>
      /// Returns the potential owner list, from the cache key "PotentialSysUserList" when present,
      /// otherwise from Wrapper.Util.PotentialOwners. The incoming firstOwner is always reset to
      /// Guid.Empty first.
      /// </summary>
      public static ArrayList BuildSysUserList0(ref Guid firstOwner)
      {
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine("[V]CrmHelper BuildSysUserList0 BEG.", CRMTraceSwitch.Sw.Info);
          firstOwner = Guid.Empty;
          ArrayList retArrayList = null;

          // On a hit, the cached ArrayList itself is returned. A caller that changes it changes
          // the cached copy for every later caller, which is why BuildAccountList1 copies before
          // inserting.
          if (Cache.CurrentCache.Exists("PotentialSysUserList"))
          {
              retArrayList = (ArrayList)Cache.CurrentCache.Get("PotentialSysUserList");
              // Indexing [0] relies on this method storing only non-empty lists under this key. On
              // a hit, the first owner is simply the ID of the first cached item.
              firstOwner = ((CrmListItem)retArrayList[0]).ID;
          }
          else
          {
              // On a miss, firstOwner is whatever PotentialOwners writes through ref, not
              // necessarily the ID of item 0.
              retArrayList = Wrapper.Util.PotentialOwners(ref firstOwner, false);
              // An empty result is not cached. If there are no owners, every call goes back to the
              // CRM and returns a count of 0 with firstOwner left as set by PotentialOwners.
              if (retArrayList.Count > 0)
              {
                  Cache.CurrentCache.Insert("PotentialSysUserList", retArrayList);
              }
          }
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper BuildSysUserList0 END count: {0}, firstOwner: {1}.", retArrayList.Count, firstOwner), CRMTraceSwitch.Sw.Info);
          return retArrayList;
      }
      
      /// <summary>
      /// Same flow as BuildSysUserList, but over active accounts. With no current value, it
      /// defaults to the first account's Guid.
      /// </summary>
      public static void BuildAccountList(BaseDataType sender, EventArgs ev)
      {
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine("[V]CrmHelper BuildAccountList BEG.", CRMTraceSwitch.Sw.Info);

          Guid firstOwner = Guid.Empty;
          ArrayList items = BuildAccountList0(ref firstOwner);

          string selVal = sender.Val;
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper BuildAccountList SelVal: '{0}'.", selVal), CRMTraceSwitch.Sw.Info);
          if (string.IsNullOrEmpty(selVal))
          {
              selVal = firstOwner.ToString();
              if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper BuildAccountList init on First SelVal: '{0}'.", selVal), CRMTraceSwitch.Sw.Info);
          }

          ((ListDataType)sender).ResetDataSource(items, selVal);
      }

      /// <summary>
      /// Account list variant with a leading "None" entry. Its default selection is Guid.Empty,
      /// which matches that entry instead of the first real account.
      /// </summary>
      public static void BuildAccountList1(BaseDataType sender, EventArgs ev)
      {
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine("[V]CrmHelper BuildAccountList BEG.", CRMTraceSwitch.Sw.Info);

          Guid firstOwner = Guid.Empty;
          // The list is copied with new ArrayList(...) so that the Insert below never adds "None"
          // to the ArrayList held under "PotentialAccountList".
          ArrayList items = new ArrayList(BuildAccountList0(ref firstOwner));

          CrmListItem crmItem = new CrmListItem("None", Guid.Empty);
          // Position 0 makes "None" the first row ahead of the accounts. Example: three cached
          // accounts become four items, with "None" at index 0.
          items.Insert(0, crmItem);

          string selVal = sender.Val;
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper BuildAccountList SelVal: '{0}'.", selVal), CRMTraceSwitch.Sw.Info);
          // The firstOwner filled above is ignored here. An empty value maps to the Guid.Empty
          // string, the same ID that the "None" item carries.
          if (string.IsNullOrEmpty(selVal))
          {
              Guid emptyGuid = Guid.Empty;
              selVal = emptyGuid.ToString();
              if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper BuildAccountList init on First SelVal: '{0}'.", selVal), CRMTraceSwitch.Sw.Info);
          }

          ((ListDataType)sender).ResetDataSource(items, selVal);
      }
      
      /// <summary>
      /// Active accounts, cached under "PotentialAccountList" with the same hit, miss and
      /// empty-result rules as BuildSysUserList0.
      /// </summary>
      public static ArrayList BuildAccountList0(ref Guid firstOwner)
      {
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine("[V]CrmHelper BuildAccountList0 BEG.", CRMTraceSwitch.Sw.Info);
          firstOwner = Guid.Empty;
          ArrayList retArrayList = null;

          if (Cache.CurrentCache.Exists("PotentialAccountList"))
          {
              retArrayList = (ArrayList)Cache.CurrentCache.Get("PotentialAccountList");
              firstOwner = ((CrmListItem)retArrayList[0]).ID;
          }
          else
          {
            // The filter keeps only accounts whose statecode equals the integer value of
            // AccountState.Active.
            InternalConditionExpression ice = new InternalConditionExpression();
            ice.AttributeName = "statecode";
            ice.Operator = InternalConditionOperator.Equal;
            ice.Values = new object[] { (int)ZenreNo.CRMWrapper.CRM4Server.AccountState.Active };
            // The last argument is false here and true in FirstAccount. That flag is the only
            // difference between the two wrapper calls.
            retArrayList = Wrapper.Util.PotentialEntities("account", ice, ref firstOwner, false);
            if (retArrayList.Count > 0)
            {
                Cache.CurrentCache.Insert("PotentialAccountList", retArrayList);
            }
          }
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper BuildAccountList0 END count: {0}, firstOwner: {1}.", retArrayList.Count, firstOwner), CRMTraceSwitch.Sw.Info);
          return retArrayList;
      }

      /// <summary>
      /// Runs the same active-account query as BuildAccountList0, but always goes to the CRM: it
      /// neither reads nor writes the cache.
      /// </summary>
      public static ArrayList FirstAccount(ref Guid firstOwner)
      {
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine("[V]CrmHelper FirstAccount BEG.", CRMTraceSwitch.Sw.Info);
          firstOwner = Guid.Empty;
          ArrayList retArrayList = null;

          InternalConditionExpression ice = new InternalConditionExpression();
          ice.AttributeName = "statecode";
          ice.Operator = InternalConditionOperator.Equal;
          ice.Values = new object[] { (int)ZenreNo.CRMWrapper.CRM4Server.AccountState.Active };
          // Passes true where BuildAccountList0 passes false. The returned list is handed back
          // without a non-empty check, and firstOwner is whatever the wrapper writes.
          retArrayList = Wrapper.Util.PotentialEntities("account", ice, ref firstOwner, true);

          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper BuildAccountList0 END count: {0}, firstOwner: {1}.", retArrayList.Count, firstOwner), CRMTraceSwitch.Sw.Info);
          return retArrayList;
      }
      
      /// <summary>
      /// Fills the sender with the user query table for the "account" entity. The table may be
      /// null; the trace guards for that, and the null is passed on to ResetDataSource as is.
      /// </summary>
      public static void BuildAccountQueryTable(BaseDataType sender, EventArgs ev)
      {
          // Nothing is cached here, so every call rebuilds the table through the wrapper.
          DataTable tbl = Wrapper.Util.BuildUserQueryTable("account", new ResetWrapperHandler(ResetWrapper));

          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper BuildAccountQueryTable count: {0}.", tbl == null ? 0 : tbl.Rows.Count), CRMTraceSwitch.Sw.Info);

          string selVal = sender.Val;
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper BuildAccountQueryTable SelVal: '{0}'.", selVal), CRMTraceSwitch.Sw.Info);
          // There is no first-row fallback for query tables. An empty value always becomes the
          // Guid.Empty string.
          if (string.IsNullOrEmpty(selVal))
          {
              Guid firstOwner = Guid.Empty;
              selVal = firstOwner.ToString();
              if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper BuildAccountQueryTable init on First SelVal: '{0}'.", selVal), CRMTraceSwitch.Sw.Info);
          }

          ((ListDataType)sender).ResetDataSource(tbl, selVal);
      }
      
      /// <summary>
      /// Generic form of BuildAccountQueryTable that reads the entity from the sender. It falls
      /// back to "account" only when HasCrmEntity is false.
      /// </summary>
      public static void BuildQueryTable(BaseDataType sender, EventArgs ev)
      {
          string logicalname = "account";
          // Example: a sender whose CrmEntity is "contact" gets the contact user queries. A sender
          // without a CRM entity gets the account ones.
          if (sender.HasCrmEntity)
            logicalname = sender.CrmEntity;

          DataTable tbl = Wrapper.Util.BuildUserQueryTable(logicalname, new ResetWrapperHandler(ResetWrapper));

          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper BuildQueryTable count: {0}.", tbl == null ? 0 : tbl.Rows.Count), CRMTraceSwitch.Sw.Info);

          string selVal = sender.Val;
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper BuildQueryTable SelVal: '{0}'.", selVal), CRMTraceSwitch.Sw.Info);
          if (string.IsNullOrEmpty(selVal))
          {
              Guid firstOwner = Guid.Empty;
              selVal = firstOwner.ToString();
              if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper BuildQueryTable init on First SelVal: '{0}'.", selVal), CRMTraceSwitch.Sw.Info);
          }

          ((ListDataType)sender).ResetDataSource(tbl, selVal);
      }
      
      /// <summary>
      /// Same as BuildAccountQueryTable, but uses the wrapper's saved-query table for "account"
      /// instead of user queries.
      /// </summary>
      public static void BuildAccountSavedQueryTable(BaseDataType sender, EventArgs ev)
      {
          DataTable tbl = Wrapper.Util.BuildSavedQueryTable("account", new ResetWrapperHandler(ResetWrapper));

          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper BuildAccountSavedQueryTable count: {0}.", tbl == null ? 0 : tbl.Rows.Count), CRMTraceSwitch.Sw.Info);

          string selVal = sender.Val;
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper BuildAccountSavedQueryTable SelVal: '{0}'.", selVal), CRMTraceSwitch.Sw.Info);
          if (string.IsNullOrEmpty(selVal))
          {
              Guid firstOwner = Guid.Empty;
              selVal = firstOwner.ToString();
              if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper BuildAccountSavedQueryTable init on First SelVal: '{0}'.", selVal), CRMTraceSwitch.Sw.Info);
          }

          ((ListDataType)sender).ResetDataSource(tbl, selVal);
      }
      
      /// <summary>
      /// Saved-query counterpart of BuildQueryTable, with the same entity fallback to "account" and
      /// the same Guid.Empty default selection.
      /// </summary>
      public static void BuildSavedQueryTable(BaseDataType sender, EventArgs ev)
      {
          string logicalname = "account";
          if (sender.HasCrmEntity)
            logicalname = sender.CrmEntity;

          DataTable tbl = Wrapper.Util.BuildSavedQueryTable(logicalname, new ResetWrapperHandler(ResetWrapper));

          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper BuildSavedQueryTable count: {0}.", tbl == null ? 0 : tbl.Rows.Count), CRMTraceSwitch.Sw.Info);

          string selVal = sender.Val;
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper BuildSavedQueryTable SelVal: '{0}'.", selVal), CRMTraceSwitch.Sw.Info);
          if (string.IsNullOrEmpty(selVal))
          {
              Guid firstOwner = Guid.Empty;
              selVal = firstOwner.ToString();
              if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper BuildSavedQueryTable init on First SelVal: '{0}'.", selVal), CRMTraceSwitch.Sw.Info);
          }

          ((ListDataType)sender).ResetDataSource(tbl, selVal);
      }

      /// <summary>
      /// Looks up an active currency by its ISO code through the cached currency list, scanning the
      /// values in sorted-key order and returning the first match.
      /// </summary>
      public static ADNDynTransactionCurrency GetTransactionCurrencyBy3letters(string CSymbol)
      {
          Guid SelectedGuid = Guid.Empty;
          SortedList<string, ADNDynTransactionCurrency> retSortedList = GetTransactionCurrencies0(ref SelectedGuid);
          foreach (ADNDynTransactionCurrency item in retSortedList.Values)
          {
              // The == comparison is ordinal and case-sensitive, so "usd" will not match a
              // currency stored as "USD". A null CSymbol matches only an item whose
              // isocurrencycode is null.
              if (item.isocurrencycode == CSymbol)
              {
                  if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper GetTransactionCurrencyBy3letters found {0}.", item.name), CRMTraceSwitch.Sw.Info);
                  return item;
              }
          }
          if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CrmHelper GetTransactionCurrencyBy3letters NOT found {0}.", CSymbol), CRMTraceSwitch.Sw.Info);
          // Callers must handle null, which is returned when nothing matches or the list is empty;
          // the error trace is written in that case.
          return null;
          
      }

      /// <summary>
      /// Handles two kinds of callers. A CurrencyEventArg receives the whole sorted list through
      /// its chooser; otherwise a ListDataType sender is reset with the values and a selection.
      /// </summary>
      public static void GetTransactionCurrencies(BaseDataType sender, EventArgs ev)
      {
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine("[V]CrmHelper GetTransactionCurrencies BEG.", CRMTraceSwitch.Sw.Info);
          Guid SelectedGuid = Guid.Empty;
          SortedList<string, ADNDynTransactionCurrency> retSortedList = GetTransactionCurrencies0(ref SelectedGuid);
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper GetTransactionCurrencies found Count: {0}", retSortedList.Count), CRMTraceSwitch.Sw.Info);

          string selVal = sender.Val;
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper GetTransactionCurrencies SelVal: '{0}'.", selVal), CRMTraceSwitch.Sw.Info);
          // The first-currency default applies only when at least one currency exists. With an
          // empty list, selVal stays null or empty.
          if (string.IsNullOrEmpty(selVal) && retSortedList.Count > 0)
          {
              selVal = SelectedGuid.ToString();
              if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper GetTransactionCurrencies init on First SelVal: '{0}'.", selVal), CRMTraceSwitch.Sw.Info);
          }

          // On this branch, selVal is computed but not used, and the sender is not touched.
          if (ev is CurrencyEventArg)
          {
              ((CurrencyEventArg)ev).CPChooser.CurrencyList = retSortedList;
          }
          else
          {
            // Unlike the other handlers, this one checks the sender type first, so a non-list
            // sender is silently left alone instead of throwing.
            if (sender is ListDataType)
            {
              ((ListDataType)sender).ResetDataSource(retSortedList.Values, selVal);
            }
          }
      }

      /// <summary>
      /// Returns active transaction currencies keyed as FindEntitiesByQuery builds them. The result
      /// is cached under "TransactionCurrencyKey" when non-empty, and SelectedGuid is set to the
      /// first value's ID.
      /// </summary>
      public static SortedList<string, ADNDynTransactionCurrency> GetTransactionCurrencies0(ref Guid SelectedGuid)
      {
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine("[V]CrmHelper TELVELORDynTransactionCurrency0 BEG.", CRMTraceSwitch.Sw.Info);
          SortedList<string, ADNDynTransactionCurrency> retSortedList = null;

          // A cached SortedList is returned by reference, so callers must not add or remove
          // entries in it.
          if (Cache.CurrentCache.Exists("TransactionCurrencyKey"))
          {
              retSortedList = (SortedList<string, ADNDynTransactionCurrency>)Cache.CurrentCache.Get("TransactionCurrencyKey");
              if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper GetTransactionCurrencies0 found in cache Count: {0}", retSortedList.Count), CRMTraceSwitch.Sw.Info);
          }
          else
          {
              // Only the five listed columns are requested, so other properties on the returned
              // currency objects are not filled from this query.
              InternalQueryExpression iqe = new InternalQueryExpression();
              iqe.EntityName = "transactioncurrency";
              InternalColumnSet ics = new InternalColumnSet();
              ics.Attributes = new string[] { "currencyname", "transactioncurrencyid", "currencysymbol", "isocurrencycode", "exchangerate" };
              iqe.ColumnSet = ics;
              //set Filter
              InternalFilterExpression filter = new InternalFilterExpression();
              InternalConditionExpression condition = new InternalConditionExpression();
              condition.AttributeName = "statecode";
              condition.Operator = InternalConditionOperator.Equal;
              condition.Values = new object[] { (int)ZenreNo.CRMWrapper.CRM4Server.TransactionCurrencyState.Active };
              filter.FilterOperator = InternalLogicalOperator.And;
              filter.Conditions = new InternalConditionExpression[] { condition };
              iqe.Criteria = filter;
              // Any query failure is traced and rethrown unchanged. Nothing is cached, and the
              // caller's SelectedGuid may already have been changed through ref.
              try
              {
                  retSortedList = Wrapper.Util.FindEntitiesByQuery<ADNDynTransactionCurrency>(iqe, new ResetWrapperHandler(ResetWrapper), ref SelectedGuid);
                  // An empty result is not stored, so the next call queries the CRM again.
                  if (retSortedList.Count > 0)
                  {
                      Cache.CurrentCache.Insert("TransactionCurrencyKey", retSortedList);
                  }
              }
              catch (Exception ex)
              {
                  if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CrmHelper GetTransactionCurrencies0 ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                  // A bare throw keeps the original stack trace.
                  throw;
              }
          }
          // Both the cache and query paths end here, and the first value in key order wins.
          // Example: with keys "Dollar" and "Euro", the Dollar entry's ID is returned. With no
          // entries, SelectedGuid keeps its incoming or query-set value.
          if (retSortedList.Count > 0)
          {
              SelectedGuid = retSortedList.Values[0].transactioncurrencyid;
          }

          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper GetTransactionCurrencies0 found Count: {0}, SelectedGuid: {1}", retSortedList.Count, SelectedGuid), CRMTraceSwitch.Sw.Info);
          return retSortedList;
      }

      /// <summary>
      /// Price-list handler. Like GetTransactionCurrencies, it defaults to the first price list
      /// only when the list is non-empty, and it always casts the sender to ListDataType.
      /// </summary>
      public static void GetPriceLists(BaseDataType sender, EventArgs ev)
      {
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine("[V]CrmHelper GetPriceLists BEG.", CRMTraceSwitch.Sw.Info);
          Guid SelectedGuid = Guid.Empty;
          SortedList<string, ADNDynPricelevel> retSortedList = GetPriceLists0(ref SelectedGuid);
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper GetPriceLists found Count: {0}", retSortedList.Count), CRMTraceSwitch.Sw.Info);

          string selVal = sender.Val;
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper GetPriceLists SelVal: '{0}'.", selVal), CRMTraceSwitch.Sw.Info);
          // When the list is empty and no value exists, selVal stays empty and is passed on as
          // such.
          if (string.IsNullOrEmpty(selVal) && retSortedList.Count > 0)
          {
              selVal = SelectedGuid.ToString();
              if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper GetPriceLists init on First SelVal: '{0}'.", selVal), CRMTraceSwitch.Sw.Info);
          }

          ((ListDataType)sender).ResetDataSource(retSortedList.Values, selVal);
      }

      /// <summary>
      /// Price-list handler that adds a "No selection" entry. An empty value defaults to that entry
      /// rather than to the first real list.
      /// </summary>
      public static void GetPriceLists1(BaseDataType sender, EventArgs ev)
      {
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine("[V]CrmHelper GetPriceLists1 BEG.", CRMTraceSwitch.Sw.Info);
          Guid SelectedGuid = Guid.Empty;
          SortedList<string, ADNDynPricelevel> retSortedList = GetPriceLists0(ref SelectedGuid);
          
          // Copying into a new SortedList keeps the cached "PriceListKey" list free of the extra
          // entry added below.
          SortedList<string, ADNDynPricelevel> retSortedList1 = new SortedList<string, ADNDynPricelevel>(retSortedList);
          ADNDynPricelevel nulldyn = new ADNDynPricelevel(new ResetWrapperHandler(ResetWrapper), Guid.Empty);
          nulldyn.name = "No selection";
          nulldyn.description = "No selection";
          nulldyn.pricelevelid = Guid.Empty;
          // The placeholder's date range spans CRMUtil.minDateTime to CRMUtil.maxDateTime,
          // converted to UTC and written in invariant format, so date-based checks on it see the
          // widest possible range.
          nulldyn.begindate = CRMUtil.minDateTime.ToUniversalTime().ToString(CultureInfo.InvariantCulture);
          nulldyn.enddate = CRMUtil.maxDateTime.ToUniversalTime().ToString(CultureInfo.InvariantCulture);
          // The placeholder borrows the property descriptors of the first real price list, or gets
          // null when there are none, so it can be shown with the same columns.
          nulldyn.PropertyDescriptorCollection = retSortedList.Count > 0 ? retSortedList.Values[0].PropertyDescriptorCollection : null;
          // Add throws ArgumentException if a price list is already keyed by a single space. The
          // key also decides where the placeholder sorts among the real entries.
          retSortedList1.Add(" ", nulldyn);
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper GetPriceLists1 found Count: {0}", retSortedList1.Count), CRMTraceSwitch.Sw.Info);

          string selVal = sender.Val;
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper GetPriceLists1 SelVal: '{0}'.", selVal), CRMTraceSwitch.Sw.Info);
          // The count check is always true here because the placeholder was just added. The
          // default is Guid.Empty, matching the placeholder's pricelevelid.
          if (string.IsNullOrEmpty(selVal) && retSortedList1.Count > 0)
          {
              Guid emptyGuid = Guid.Empty;
              selVal = emptyGuid.ToString();
              if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper GetPriceLists1 init on First SelVal: '{0}'.", selVal), CRMTraceSwitch.Sw.Info);
          }

          ((ListDataType)sender).ResetDataSource(retSortedList1.Values, selVal);
      }

      /// <summary>
      /// Active price lists valid right now, cached under "PriceListKey" when non-empty. Like the
      /// currency worker, SelectedGuid is set to the first value's pricelevelid.
      /// </summary>
      public static SortedList<string, ADNDynPricelevel> GetPriceLists0(ref Guid SelectedGuid)
      {
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine("[V]CrmHelper GetPriceLists0 BEG.", CRMTraceSwitch.Sw.Info);
          SortedList<string, ADNDynPricelevel> retSortedList = null;

          // The date filter is applied only when the query runs. A cached list keeps the lists
          // that were valid then, until the cache entry is gone.
          if (Cache.CurrentCache.Exists("PriceListKey"))
          {
              retSortedList = (SortedList<string, ADNDynPricelevel>)Cache.CurrentCache.Get("PriceListKey"); 
              if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper GetPriceLists0 found in cache Count: {0}", retSortedList.Count), CRMTraceSwitch.Sw.Info);
          }
          else
          {
              InternalQueryExpression iqe = new InternalQueryExpression();
              iqe.EntityName = "pricelevel";
              InternalColumnSet ics = new InternalColumnSet();
              ics.Attributes = new string[] { "name", "pricelevelid", "begindate", "enddate", "description", "transactioncurrencyid", "freighttermscode", "shippingmethodcode" };
              iqe.ColumnSet = ics;
              //set Filter
              InternalFilterExpression filter = new InternalFilterExpression();
              // The "s" format gives the sortable pattern yyyy-MM-ddTHH:mm:ss in local time
              // without an offset. The same string bounds both the begin and end dates.
              string currnDate = string.Format(CultureInfo.InvariantCulture, "{0:s}", DateTime.Now);
              InternalConditionExpression condition1 = new InternalConditionExpression();
              condition1.AttributeName = "begindate";
              condition1.Operator = InternalConditionOperator.OnOrBefore;
              condition1.Values = new object[] { currnDate };

              InternalConditionExpression condition2 = new InternalConditionExpression();
              condition2.AttributeName = "enddate";
              condition2.Operator = InternalConditionOperator.OnOrAfter;
              condition2.Values = new object[] { currnDate };

              InternalConditionExpression condition3 = new InternalConditionExpression();
              condition3.AttributeName = "statecode";
              condition3.Operator = InternalConditionOperator.Equal;
              condition3.Values = new object[] { (int)ZenreNo.CRMWrapper.CRM4Server.PriceLevelState.Active };

              // All three conditions must hold: begindate on or before now, enddate on or after
              // now, and statecode active.
              filter.FilterOperator = InternalLogicalOperator.And;
              filter.Conditions = new InternalConditionExpression[] { condition1, condition2, condition3 };
              iqe.Criteria = filter;
              try
              {
                  retSortedList = Wrapper.Util.FindEntitiesByQuery<ADNDynPricelevel>(iqe, new ResetWrapperHandler(ResetWrapper), ref SelectedGuid);
                  if (retSortedList.Count > 0)
                  {
                      Cache.CurrentCache.Insert("PriceListKey", retSortedList);
                  }
              }
              catch (Exception ex)
              {
                  if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CrmHelper GetPriceLists0 ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                  throw;
              }
          }
          // The first value in key order provides the default selection. If there are no lists,
          // SelectedGuid is left as it was.
          if (retSortedList.Count > 0)
          {
              SelectedGuid = retSortedList.Values[0].pricelevelid;
          }

          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper GetPriceLists0 found Count: {0}, SelectedGuid: {1}", retSortedList.Count, SelectedGuid), CRMTraceSwitch.Sw.Info);
          return retSortedList;
      }

      /// <summary>
      /// Same as GetPriceLists0, but restricted to one currency, with a separate cache entry per
      /// currency ID.
      /// </summary>
      public static SortedList<string, ADNDynPricelevel> GetPriceListsByCurrency(Guid CurrencyId, ref Guid SelectedGuid)
      {
          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper GetPriceListsByCurrency BEG CurrencyId: {0}.", CurrencyId), CRMTraceSwitch.Sw.Info);
          // Example: each currency Guid yields its own key of the form PriceListByCurrencyKey_
          // followed by the Guid in its default hyphenated form. Lists for different currencies
          // never share an entry.
          string CacheKey = string.Format("PriceListByCurrencyKey_{0}", CurrencyId);
          SortedList<string, ADNDynPricelevel> retSortedList = null;

          if (Cache.CurrentCache.Exists(CacheKey))
          {
              retSortedList = (SortedList<string, ADNDynPricelevel>)Cache.CurrentCache.Get(CacheKey);
              if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper GetPriceListsByCurrency found in cache Count: {0}", retSortedList.Count), CRMTraceSwitch.Sw.Info);
          }
          else
          {
              InternalQueryExpression iqe = new InternalQueryExpression();
              iqe.EntityName = "pricelevel";
              InternalColumnSet ics = new InternalColumnSet();
              ics.Attributes = new string[] { "name", "pricelevelid", "begindate", "enddate", "description", "transactioncurrencyid", "freighttermscode", "shippingmethodcode" };
              iqe.ColumnSet = ics;
              //set Filter
              InternalFilterExpression filter = new InternalFilterExpression();
              string currnDate = string.Format(CultureInfo.InvariantCulture, "{0:s}", DateTime.Now);
              InternalConditionExpression condition1 = new InternalConditionExpression();
              condition1.AttributeName = "begindate";
              condition1.Operator = InternalConditionOperator.OnOrBefore;
              condition1.Values = new object[] { currnDate };

              InternalConditionExpression condition2 = new InternalConditionExpression();
              condition2.AttributeName = "enddate";
              condition2.Operator = InternalConditionOperator.OnOrAfter;
              condition2.Values = new object[] { currnDate };

              InternalConditionExpression condition3 = new InternalConditionExpression();
              condition3.AttributeName = "transactioncurrencyid";
              condition3.Operator = InternalConditionOperator.Equal;
              condition3.Values = new object[] { CurrencyId };

              InternalConditionExpression condition4 = new InternalConditionExpression();
              condition4.AttributeName = "statecode";
              condition4.Operator = InternalConditionOperator.Equal;
              condition4.Values = new object[] { (int)ZenreNo.CRMWrapper.CRM4Server.PriceLevelState.Active };

              filter.FilterOperator = InternalLogicalOperator.And;
              // The currency condition is listed first. With the And operator, all four conditions
              // must still match.
              filter.Conditions = new InternalConditionExpression[] { condition3, condition1, condition2, condition4 };
              iqe.Criteria = filter;
              try
              {
                  retSortedList = Wrapper.Util.FindEntitiesByQuery<ADNDynPricelevel>(iqe, new ResetWrapperHandler(ResetWrapper), ref SelectedGuid);
                  if (retSortedList.Count > 0)
                  {
                      Cache.CurrentCache.Insert(CacheKey, retSortedList);
                  }
              }
              catch (Exception ex)
              {
                  if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CrmHelper GetPriceListsByCurrency ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                  throw;
              }
          }
          // As with the unfiltered list, an empty result leaves SelectedGuid unchanged and is not
          // cached, so the next call for that currency queries again.
          if (retSortedList.Count > 0)
          {
              SelectedGuid = retSortedList.Values[0].pricelevelid;
          }

          if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmHelper GetPriceListsByCurrency found Count: {0}, SelectedGuid: {1}", retSortedList.Count, SelectedGuid), CRMTraceSwitch.Sw.Info);
          return retSortedList;
      }
   }
}
