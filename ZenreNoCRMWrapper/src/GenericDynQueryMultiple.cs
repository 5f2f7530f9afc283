using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Web.Services.Protocols;
using System.Globalization;

namespace ZenreNo.CRMWrapper
{
    #region GenericDynQueryMultiple
    /// <summary>
    /// This class wrapps up a Query object to retrieve multiple objects of
    /// a particular type. This class can be used directly to easily
    /// express and run queries using objects of a known type, and it is
    /// used by the strongly-typed objects to provide enumerations of them.
    /// </summary>
    public class GenericDynQueryMultiple<T> where T : DynEntity, new() {

        #region base variables
        private CRMWrapperBase _wrapper;
        private ResetWrapperHandler ResetWrapper;
        private string _Name                        = String.Empty;
        private bool _isAdmin;
        private InternalQueryExpression   _Query;
        /// <summary>
        /// This holds the raw response of the most recent execute or rollup call and is overwritten
        /// on each one.
        /// </summary>
        private InternalResponse _Retrieved;
        private int _RetrievedCount;
        private bool _UsePaging;
        /// <summary>
        /// The default page size is 10. It is used only when UsePaging is set or a next-page method
        /// runs.
        /// </summary>
        private int _PageSize                       = 10;
        /// <summary>
        /// Page numbering starts at 1, and each next-page call adds 1 before requesting.
        /// </summary>
        private int _PageNumber                     = 1;
        /// <summary>
        /// The paging cookie is empty until a response supplies one through ExtractPagingInfo.
        /// </summary>
        private string _PagingCookie                = String.Empty;
        private bool _MoreRecords;
        #endregion

        #region properties
        /// <summary>
        /// This property holds the base wrapper object which is used to make
        /// the calls.
        /// </summary>
        public CRMWrapperBase wrapper {
            get { return _wrapper; }
        }

        /// <summary>
        /// This property gets the user-friendly name of the wrapper 
        /// </summary>
        public string Name {
            get { return _Name; }
        }

        /// <summary>
        /// This property gets or sets whether this is an Admin call
        /// If true, the user: 
        ///     1. should not be required to have an active CrmLoginToken
        ///     2. will bypass permission restrictions to retrieve all record
        /// </summary>
        public bool isAdmin {
            get { return _isAdmin; }
            // Only the admin entry points set this to true. Nothing here resets it, so it affects
            // every later call on the instance.
            set { _isAdmin = value; }
        }

        /// <summary>
        /// Retrieves the Query used in the retrieval
        /// </summary>
        public InternalQueryExpression Query {
            get { return _Query; }
        }

        /// <summary>
        /// Retrieves the Retrieved results of the query
        /// </summary>
        public InternalResponse Retrieved {
            get { return _Retrieved; }
        }

        /// <summary>
        /// Retrieves a count of all the records retrieved
        /// </summary>
        public int RetrievedCount {
            get { return _RetrievedCount; }
        }

        /// <summary>
        /// Gets/Sets whether this retrieval will use custom paging
        /// parameters (see: PageSize, & PageNumber)
        /// </summary>
        public bool UsePaging {
            get { return _UsePaging; }
            set { _UsePaging = value; }
        }

        /// <summary>
        /// Gets/Sets the page count when custom paging
        /// is used. (see: UsePaging or RetrieveNextPage)
        /// </summary>
        public int PageSize {
            get { return _PageSize;  }
            // The value is passed to the server as the page count without any range check here.
            set { _PageSize = value;  }
        }

        /// <summary>
        /// Gets/Sets the page number when custom paging
        /// is used. (see: UsePaging or RetrieveNextPage)
        /// </summary>
        public int PageNumber {
            get { return _PageNumber; }
            // Each next-page call increments this value. Set it back to 1 to restart from the
            // first page.
            set { _PageNumber = value; }
        }

        /// <summary>
        /// Gets/Sets the paging cookie when custom paging
        /// is used. (see: UsePaging or RetrieveNextPage)
        /// </summary>
        public string PagingCookie {
            get { return _PagingCookie; }
            // This is overwritten after each successful retrieval. Set it together with PageNumber
            // to resume paging from a known point.
            set { _PagingCookie = value; }
        }

        /// <summary>
        /// Gets/Sets whether more records are available when custom paging
        /// is used. (see: UsePaging or RetrieveNextPage)
        /// </summary>
        public bool MoreRecords {
            get { return _MoreRecords; }
            // This is refreshed after each successful retrieval and cleared by internalRetrieve
            // and internalRollup on failure.
            set { _MoreRecords = value; }
        }
        #endregion

        ///<summary>
        /// Initializes a new instance of the GenericDynQueryMultiple class.
        /// <param name="name">the name of the wrapper
        /// </summary>    
        public GenericDynQueryMultiple(CRMWrapperBase w, ResetWrapperHandler fn, string name) {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]GenericDynQueryMultiple Constructor with name : {0}", name), CRMQueryTraceSwitch.Sw.Info);
            // The name is the entity name used to build a default all-columns query when no query
            // has been supplied.
            _Name = name;
            _wrapper = w;
            ResetWrapper = fn;
        }

        ///<summary>
        /// Initializes a new instance of the GenericDynQueryMultiple class.
        /// Allows for direct query generation.
        /// </summary>    
        public GenericDynQueryMultiple(CRMWrapperBase w, ResetWrapperHandler fn) {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]GenericDynQueryMultiple Constructor", CRMQueryTraceSwitch.Sw.Info);
            // No name is stored, so a query must be supplied before any retrieval, rollup or
            // next-page call. Otherwise the default-query step throws CRMWrapperException.
            _wrapper = w;
            ResetWrapper = fn;
        }

        #region SortedList retrieve Results

        ///<summary>Retrieve the query result sorted by Id
        /// </summary>    
        public SortedList<Guid, T> retrieveSortedList() {
            // When no query has been supplied, an all-columns query on Name is built as in
            // internalRetrieve. Paging setup replaces any PageInfo on the stored
            // query.
            if (_Query == null && !String.IsNullOrEmpty(_Name)) {
                _Query = new InternalQueryExpression();
                _Query.EntityName = Name;
                _Query.ColumnSet = new InternalAllColumns();
            }
            if (UsePaging) {
                _Query.PageInfo = new InternalPagingInfo();
                _Query.PageInfo.PageNumber = PageNumber;
                _Query.PageInfo.Count = PageSize;
            }
            // QueryAsSortedList updates the paging cookie and MoreRecords by ref, so a following
            // next-page call continues from this result. _Retrieved and RetrievedCount are not
            // updated by this path.
            SortedList<Guid, T> slRetrieved =  wrapper.Util.QueryAsSortedList<T>(_Query, ResetWrapper, _isAdmin, ref _PagingCookie, ref _MoreRecords);
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]GenericDynQueryMultiple retrieveDatatable with query", CRMQueryTraceSwitch.Sw.Info);

            return slRetrieved;
        }

        ///<summary>Retrieve the query result sorted by ID 
        /// </summary>    
        public SortedList<Guid, T> retrieveSortedList(InternalQueryExpression qe) {
            // Paging setup below then replaces any PageInfo already on the supplied query.
            _Query = qe; // Set this, so we can access the query results later
            if (UsePaging) {
                _Query.PageInfo = new InternalPagingInfo();
                _Query.PageInfo.PageNumber = PageNumber;
                _Query.PageInfo.Count = PageSize;
            }
            SortedList<Guid, T> slRetrieved = wrapper.Util.QueryAsSortedList<T>(_Query, ResetWrapper, _isAdmin, ref _PagingCookie, ref _MoreRecords);
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]GenericDynQueryMultiple retrieveDatatable with query", CRMQueryTraceSwitch.Sw.Info);

            return slRetrieved;
        }

        /// <summary>Retrieve the next set of query results sorted by ID</summary>
        public SortedList<Guid, T> retrieveNextSortedList() {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]GenericDynQueryMultiple retrieveNextSortedList", CRMQueryTraceSwitch.Sw.Info);
           
            PrepareQueryForNextPage();
            // This fetches the page chosen by PrepareQueryForNextPage. The cookie and MoreRecords
            // are again refreshed by ref.
            SortedList<Guid, T> slRetrieved = wrapper.Util.QueryAsSortedList<T>(_Query, ResetWrapper, _isAdmin, ref _PagingCookie, ref _MoreRecords);
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]GenericDynQueryMultiple retrieveNextSortedList with query.", CRMQueryTraceSwitch.Sw.Info);

            return slRetrieved;
        }
        #endregion

        #region DataTable retrieve Results
        ///<summary>Retrieve the query result as a datatable
        /// </summary>
        ///<param name="qe">the InternalQueryExpression to use in the search
        ///</param>    
        public GenericCrmTable<T> retrieveDatatable(InternalQueryExpression qe) {
            _Query = qe;
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]GenericDynQueryMultiple retrieveDatatable with query", CRMQueryTraceSwitch.Sw.Info);

            // The table also receives the query. The no-argument overload passes null in its
            // place.
            return new GenericCrmTable<T>(wrapper, ResetWrapper, Retrieve(qe), qe); 
        }

        ///<summary>Retrieve the query result as a datatable
        /// </summary>
        public GenericCrmTable<T> retrieveDatatable() {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]GenericDynQueryMultiple retrieveDatatable ", CRMQueryTraceSwitch.Sw.Info);

            return new GenericCrmTable<T>(wrapper, ResetWrapper, Retrieve(), null); 
        }

        /// <summary>Retrieve the next set of query results as a datatable</summary>
        /// <param name="qe">the InternalQueryExpression to use in the search</param>    
        public GenericCrmTable<T> retrieveNextDatatable(InternalQueryExpression qe) {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]GenericDynQueryMultiple retrieveNextDatatable ", CRMQueryTraceSwitch.Sw.Info);
           // qe is handed only to the table. The page itself is fetched with the stored _Query,
           // advanced by RetrieveNextPage.
           return new GenericCrmTable<T>(wrapper, ResetWrapper, RetrieveNextPage(), qe);
        }

        /// <summary>Retrieve the next set of query results as a datatable</summary>
        public GenericCrmTable<T> retrieveNextDatatable() {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]GenericDynQueryMultiple retrieveNextDatatable ", CRMQueryTraceSwitch.Sw.Info);
            return new GenericCrmTable<T>(wrapper, ResetWrapper, RetrieveNextPage(), null);
        }
        #endregion

        #region bind results
        /// <summary>
        /// Executes the query and retrieve a sorted list.
        /// </summary>
        /// <param name="query">the query to retrieve</param>
        /// <returns>the BindableList result</returns>
        public GenericBindableList<T> BindRetrieve(InternalQueryExpression query) {
            _Query = query;
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]GenericDynQueryMultiple BindRetrieve with query Name: {0}", Name), CRMQueryTraceSwitch.Sw.Info);
            return internalBindRetrieve();
        }

        /// <summary>
        /// Executes the DynQueryMultiple query and retrieves the results as GenericBindableList
        /// </summary>
        /// <returns>A BindableList</returns>
        /// <example>To build a query and retrieve a count of the results:
        ///<code>
        ///  GenericBindableList&lt;T&gt; rows = m.BindRetrieve();
        ///  int count = rows.Count;
        ///</code>
        /// </example>
        public GenericBindableList<T> BindRetrieve() {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]GenericDynQueryMultiple BindRetrieve Name: {0}", Name), CRMQueryTraceSwitch.Sw.Info);
            return internalBindRetrieve();
        }

        /// <summary>
        /// Executes the DynQueryMultiple query and retrieves the results as GenericBindableList
        /// </summary>
        /// <param name="query">the query to retrieve</param>
        public GenericBindableList<T> adminBindRetrieve(InternalQueryExpression query) {
            _Query = query;
            // Setting _isAdmin here is never undone by this class. Later calls on the same
            // instance, including Retrieve() and the next-page methods, also run as admin until
            // isAdmin is set back to false.
            _isAdmin = true;
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]GenericDynQueryMultiple adminBindRetrieve with query", CRMQueryTraceSwitch.Sw.Info);
            return internalBindRetrieve();
        }

        /// <summary>
        /// Executes the DynQueryMultiple adminQuery and adminRetrieves the results as GenericBindableList
        /// </summary>
        /// <returns>A BindableList</returns>
        /// <example>To build a query and retrieve a count of the results:
        ///<code>
        ///  GenericBindableList&lt;T&gt; rows = m.adminBindRetrieve();
        ///  int count = rows.Count;
        ///</code>
        /// </example>
        public GenericBindableList<T> adminBindRetrieve() {
            // As with the other admin entry points, admin mode stays on for every later call on
            // this instance.
            _isAdmin = true;
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]GenericDynQueryMultiple adminBindRetrieve : building query for Name: {0}", Name), CRMQueryTraceSwitch.Sw.Info);
            return internalBindRetrieve();
        }

        /// <summary>
        /// Executes the DynQueryMultiple query and retrieves the results as GenericBindableList
        /// The caller is responsible for setting pagingCookies, etc for the query
        /// </summary>
        public GenericBindableList<T> BindRetrieveNext() {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]GenericDynQueryMultiple adminBindRetrieveNext : building query for :: Name: {0}", Name), CRMQueryTraceSwitch.Sw.Info);
            // The next page is taken from the stored query and the current PageNumber and
            // PagingCookie, so those must reflect the previous page before this call.
            return new GenericBindableList<T>(_wrapper, RetrieveNextPage());
        }

        /// <summary>
        /// Executes the query and retrieve a sorted list.
        /// </summary>
        /// <returns>A queryresult as an GenericBindableList (generic list supporting bindable collections)</returns>
        private GenericBindableList<T> internalBindRetrieve() {
            return new GenericBindableList<T>(_wrapper, internalRetrieve());
        }
        #endregion

        #region retrieve_results
        /// <summary>
        /// Executes the query and retrieve a sorted list.
        /// </summary>
        /// <param name="query">the query to retrieve</param>
        /// <returns>the query result as a BusinessEntityCollection</returns>
        public InternalBusinessEntityCollection Retrieve(InternalQueryExpression query) {
            _Query = query; // Set this, so we can access the query results later
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]GenericDynQueryMultiple Retrieve Name: {0}", Name), CRMQueryTraceSwitch.Sw.Info);

            return internalRetrieve();
        }
    
        /// <summary>
        /// Executes the query and retrieve a sorted list.
        /// </summary>
        /// <returns>the query result as a BusinessEntityCollection</returns>
        public InternalBusinessEntityCollection Retrieve() {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]GenericDynQueryMultiple Retrieve Name: {0}", Name), CRMQueryTraceSwitch.Sw.Info);
            return internalRetrieve();
        }

        /// <summary>
        /// Executes the query and retrieve a sorted list.
        /// No check is made for Crm authentication
        /// </summary>
        /// <param name="query">the query to retrieve</param>
        /// <returns>the query result as a BusinessEntityCollection</returns>
        public InternalBusinessEntityCollection adminRetrieve(InternalQueryExpression query) {
            _Query = query; // Set this, so we can access the query results later
            // Admin mode set here persists for all later retrievals and rollups on this instance.
            _isAdmin = true;
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]GenericDynQueryMultiple adminRetrieve with query", CRMQueryTraceSwitch.Sw.Info);
            return internalRetrieve();
        }
    
        /// <summary>
        /// Executes the query and retrieve a sorted list.
        /// </summary>
        /// <returns>the query result as a BusinessEntityCollection</returns>
        public InternalBusinessEntityCollection adminRetrieve() {
            // Admin mode set here persists for all later retrievals and rollups on this instance.
            _isAdmin = true;
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]GenericDynQueryMultiple adminRetrieve Name: {0}", Name), CRMQueryTraceSwitch.Sw.Info);
            return internalRetrieve();
        }

        /// <summary>
        /// Private helper method to perform the actual retrieval
        /// </summary>
        private InternalBusinessEntityCollection internalRetrieve() {
            String message;
            // Ensure there is a query
            if (_Query == null) {
                if (String.IsNullOrEmpty(_Name)) {
                    message = String.Format("[E]GenericDynQueryMultiple internalRetrieve Name is empty ");
                    if (CRMQueryTraceSwitch.Sw.TraceError)
                        Trace.WriteLine(message, CRMQueryTraceSwitch.Sw.Info);
                    throw new CRMWrapperException(message);
                }
                _Query = new InternalQueryExpression();
                _Query.EntityName = Name;
                _Query.ColumnSet = new InternalAllColumns();
            }
            // When paging is on, only the page number and count are sent here, with no cookie. The
            // cookie is sent only by PrepareQueryForNextPage.
            if (UsePaging) {
                _Query.PageInfo = new InternalPagingInfo();
                _Query.PageInfo.PageNumber = PageNumber;
                _Query.PageInfo.Count = PageSize;
            }

            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]GenericDynQueryMultiple internalRetrieve EntityName: {0}, ColumnSet: {1}.", _Query.EntityName, _Query.ColumnSet), CRMQueryTraceSwitch.Sw.Info);
            // The per-attribute trace runs only for an explicit column set. An all-columns query
            // has no attribute list to walk.
            if (CRMQueryTraceSwitch.Sw.TraceVerbose && _Query.ColumnSet is InternalColumnSet) {
                for (int i = 0; i < ((InternalColumnSet)_Query.ColumnSet).Attributes.Length ; i++) {
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]GenericDynQueryMultiple internalRetrieve i: {0}, _Query.InternalColumnSet.Attributes: [{1}]", i, ((InternalColumnSet)_Query.ColumnSet).Attributes[i]), CRMQueryTraceSwitch.Sw.Info);
                }
            }

            // Create the request object using this query and make the retrieve
            InternalRetrieveMultipleRequest retrieve = wrapper.MakeRetrieveMultipleRequest(Query, true);
            try {
                // Admin execution, per the isAdmin description, needs no active login token and
                // bypasses permission restrictions. User execution applies the caller's
                // permissions.
                if (this.isAdmin)
                    _Retrieved = wrapper.adminExecute(retrieve);
                else
                    _Retrieved = wrapper.userExecute(retrieve);
                // The count is reset before being passed by ref, so it reflects only this
                // response. If extraction throws, it stays 0.
                _RetrievedCount = 0;
                InternalBusinessEntityCollection beColl = wrapper.Util.ExtractBusinessCollection(Retrieved, ref _RetrievedCount);
                // This refreshes the cookie and MoreRecords that the next-page methods rely on. It
                // must run after each successful fetch, or the next page repeats with a stale
                // cookie.
                wrapper.Util.ExtractPagingInfo(beColl, ref _PagingCookie, ref _MoreRecords);
                return beColl;
            }
            catch (SoapException sEx) {
                if (CRMQueryTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]GenericDynQueryMultiple internalRetrieve soap ex: {0}", sEx.Detail.InnerText), CRMQueryTraceSwitch.Sw.Info);
                // MoreRecords is cleared before rethrowing, so a loop driven by MoreRecords stops.
                // _Retrieved may already hold the new response if the failure came after the
                // execute call.
                _MoreRecords = false;
                throw;
            }
            catch (Exception e) {
                if (CRMQueryTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]GenericDynQueryMultiple internalRetrieve ex: {0}", e), CRMQueryTraceSwitch.Sw.Info);
                _MoreRecords = false;
                throw;
            }
        }

        ///<summary>Retrieve the next page of the query result in BusinessEntityCollection form.
        ///</summary>
        public InternalBusinessEntityCollection RetrieveNextPage() {
            PrepareQueryForNextPage();

            // Create the request object using this query and make the retrieve
            InternalRetrieveMultipleRequest retrieve = wrapper.MakeRetrieveMultipleRequest(Query, true);
            try {
                if (this.isAdmin)
                    _Retrieved = wrapper.adminExecute(retrieve);
                else
                    _Retrieved = wrapper.userExecute(retrieve);
                _RetrievedCount = 0;
                InternalBusinessEntityCollection beColl = wrapper.Util.ExtractBusinessCollection(Retrieved, ref _RetrievedCount);
                wrapper.Util.ExtractPagingInfo(beColl, ref _PagingCookie, ref _MoreRecords);
                return beColl;
            }
            catch (SoapException sEx) {
                if (CRMQueryTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]GenericDynQueryMultiple RetrieveNextPage soap ex: {0}",
                        sEx.Detail.InnerText), CRMQueryTraceSwitch.Sw.Info);
                // Unlike internalRetrieve, a failure here leaves MoreRecords at its value from the
                // last successful page. PageNumber also stays advanced, so calling again skips the
                // page that failed.
                throw;
            }
            catch (Exception e) {
                if (CRMQueryTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]GenericDynQueryMultiple RetrieveNextPage ex: {0}", e), CRMQueryTraceSwitch.Sw.Info);
                throw;
            }
        }
        #endregion
        #region Rollup Results
        /// <summary>
        /// Rollup the query, with an execution context of an Account, Opportunity, Contact or Lead.
        /// </summary>
        /// <param name="qe">the InternalQueryExpression to use in the search</param>
        /// <returns>the DataTable result</returns>
        public System.Data.DataTable RollupDatatable(string rollupEntityName, Guid rollupEntityId, InternalQueryExpression qe) {
            _Query = qe;
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]GenericDynQueryMultiple RollupDatatable with query BEG.", CRMQueryTraceSwitch.Sw.Info);
             return new GenericCrmTable<T>(wrapper, ResetWrapper, Rollup(rollupEntityName, rollupEntityId, qe), qe); 
        }

        /// <summary>
        /// Rollup the query, with an execution context of an Account, Opportunity, Contact or Lead.
        /// </summary>
        public System.Data.DataTable RollupDatatable(string rollupEntityName, Guid rollupEntityId) {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]GenericDynQueryMultiple RollupDatatable BEG all.", CRMQueryTraceSwitch.Sw.Info);
            return new GenericCrmTable<T>(wrapper, ResetWrapper, Rollup(rollupEntityName, rollupEntityId), null);  
        }
        
        /// <summary>
        /// Rollup the next set of query results, with an execution context of an Account, Opportunity, Contact or Lead.
        /// </summary>
        /// <param name="qe">the InternalQueryExpression to use in the search</param>
        /// <returns>the DataTable result</returns>
        public System.Data.DataTable RollupNextDatatable(string rollupEntityName, Guid rollupEntityId, InternalQueryExpression qe) {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]GenericDynQueryMultiple RollupNextDatatable BEG with query.", CRMQueryTraceSwitch.Sw.Info);
            // qe is handed only to the table. The rows come from the stored _Query advanced to the
            // next page.
            return new GenericCrmTable<T>(wrapper, ResetWrapper, RollupNextPage(rollupEntityName, rollupEntityId), qe);
        }

        /// <summary>
        /// Rollup the next set of query results, with an execution context of an Account, Opportunity, Contact or Lead.
        /// </summary>
        /// <returns>the DataTable result</returns>
        public System.Data.DataTable RollupNextDatatable(string rollupEntityName, Guid rollupEntityId) {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]GenericDynQueryMultiple RollupNextDatatable BEG All.", CRMQueryTraceSwitch.Sw.Info); 
            return new GenericCrmTable<T>(wrapper, ResetWrapper, RollupNextPage(rollupEntityName, rollupEntityId), null);
        }

        /// <summary>
        /// Rollup the query, with an execution context of an Account, Opportunity, Contact or Lead.
        /// </summary>
        /// <param name="query">the query to retrieve</param>
        /// <returns>the query result as a BusinessEntityCollection</returns>
        public InternalBusinessEntityCollection Rollup(string rollupEntityName, Guid rollupEntityId, InternalQueryExpression query) {
            _Query = query;
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]GenericDynQueryMultiple Rollup Name: {0}, rollupEntityName: {1}, rollupEntityId: {2}", Name, rollupEntityName, rollupEntityId), CRMQueryTraceSwitch.Sw.Info);
            return internalRollup(rollupEntityName, rollupEntityId);
        }

        /// <summary>
        /// Rollup the query, with an execution context of an Account, Opportunity, Contact or Lead.
        /// </summary>
        /// <returns>the query result as a BusinessEntityCollection</returns>
        public InternalBusinessEntityCollection Rollup(string rollupEntityName, Guid rollupEntityId) {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]GenericDynQueryMultiple Rollup Name: {0}, rollupEntityName: {1}, rollupEntityId: {2}", Name, rollupEntityName, rollupEntityId), CRMQueryTraceSwitch.Sw.Info);
            return internalRollup(rollupEntityName, rollupEntityId);
        }

        /// <summary>
        /// Executes the rollup query.
        /// </summary>
        /// <returns>the query result as a BusinessEntityCollection</returns>
        private InternalBusinessEntityCollection internalRollup(string rollupEntityName, Guid rollupEntityId) {
            string message;
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]GenericDynQueryMultiple internalRollup Name: {0}, rollupEntityName: {1}, rollupEntityId: {2}", Name, rollupEntityName, rollupEntityId), CRMQueryTraceSwitch.Sw.Info);
            // The same default as internalRetrieve: an all-columns query on Name, or a
            // CRMWrapperException when Name is empty.
            if (_Query == null) {
                if (String.IsNullOrEmpty(_Name)) {
                    message = String.Format("[E]GenericDynQueryMultiple internalRollup Name is empty ");
                    if (CRMQueryTraceSwitch.Sw.TraceError)
                        Trace.WriteLine(message, CRMQueryTraceSwitch.Sw.Info);
                    throw new CRMWrapperException(message);
                }
                _Query = new InternalQueryExpression();
                _Query.EntityName = Name;
                _Query.ColumnSet = new InternalAllColumns();
            }
            if (UsePaging) {
                _Query.PageInfo = new InternalPagingInfo();
                _Query.PageInfo.PageNumber = PageNumber;
                _Query.PageInfo.Count = PageSize;
            }

            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]GenericDynQueryMultiple internalRollup EntityName: {0}, ColumnSet: {1}.", _Query.EntityName, _Query.ColumnSet), CRMQueryTraceSwitch.Sw.Info);
            if (CRMQueryTraceSwitch.Sw.TraceVerbose && _Query.ColumnSet is InternalColumnSet) {
                for (int i = 0; i < ((InternalColumnSet)_Query.ColumnSet).Attributes.Length; i++) {
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]GenericDynQueryMultiple internalRollup i: {0}, _Query.InternalColumnSet.Attributes: [{1}]", i, ((InternalColumnSet)_Query.ColumnSet).Attributes[i]), CRMQueryTraceSwitch.Sw.Info);
                }
            }

            // Create the request object using this query and make the retrieve
            try {
                // Rollups pass the query and the owning record directly rather than building a
                // retrieve request. Admin or user execution follows isAdmin as in
                // internalRetrieve.
                if (this.isAdmin)
                    _Retrieved = wrapper.adminRollup(rollupEntityName, rollupEntityId, _Query, true);
                else
                    _Retrieved = wrapper.userRollup(rollupEntityName, rollupEntityId, _Query, true);
                _RetrievedCount = 0;
                InternalBusinessEntityCollection beColl = wrapper.Util.ExtractBusinessCollection(Retrieved, ref _RetrievedCount);
                wrapper.Util.ExtractPagingInfo(beColl, ref _PagingCookie, ref _MoreRecords);
                return beColl;
            }
            catch (SoapException sEx) {
                if (CRMQueryTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]GenericDynQueryMultiple internalRollup soap ex: {0}",
                        sEx.Detail.InnerText), CRMQueryTraceSwitch.Sw.Info);
                _MoreRecords = false;
                throw;
            }
            catch (Exception e) {
                if (CRMQueryTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]GenericDynQueryMultiple internalRollup ex: {0}", e), CRMQueryTraceSwitch.Sw.Info);
                _MoreRecords = false;
                throw;
            }
        }

        /// <summary>
        /// Rollup the next page of query results, with an execution context of an Account, Opportunity, Contact or Lead.
        /// </summary>
        public InternalBusinessEntityCollection RollupNextPage(string rollupEntityName, Guid rollupEntityId) {
            PrepareQueryForNextPage();

            // Create the request object using this query and make the retrieve
            try {
                if (this.isAdmin)
                    _Retrieved = wrapper.adminRollup(rollupEntityName, rollupEntityId, _Query, true);
                else
                    _Retrieved = wrapper.userRollup(rollupEntityName, rollupEntityId, _Query, true);
                _RetrievedCount = 0;
                InternalBusinessEntityCollection beColl = wrapper.Util.ExtractBusinessCollection(Retrieved, ref _RetrievedCount);
                wrapper.Util.ExtractPagingInfo(beColl, ref _PagingCookie, ref _MoreRecords);
                return beColl;
            }
            catch (SoapException sEx) {
                if (CRMQueryTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]GenericDynQueryMultiple RollupNextPage soap ex: {0}",
                        sEx.Detail.InnerText), CRMQueryTraceSwitch.Sw.Info);

                // As in RetrieveNextPage, MoreRecords is left unchanged on failure, and PageNumber
                // stays advanced by PrepareQueryForNextPage.
                throw;
            }
            catch (Exception e) {
                if (CRMQueryTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]GenericDynQueryMultiple RollupNextPage ex: {0}", e), CRMQueryTraceSwitch.Sw.Info);
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Shared by every "next" method. It builds the same default query as internalRetrieve when
        /// none is stored, then points the query at the following page and carries the cookie.
        /// </summary>
        private void PrepareQueryForNextPage() {
            string message;
            // Ensure there is a query
            if (_Query == null) {
                if (String.IsNullOrEmpty(_Name)) {
                    message = "[E]GenericDynQueryMultiple RetrieveNextPage {0} Name is empty";
                    if (CRMQueryTraceSwitch.Sw.TraceError)
                        Trace.WriteLine(message, CRMQueryTraceSwitch.Sw.Info);
                    throw new CRMWrapperException(message);
                }
                _Query = new InternalQueryExpression();
                _Query.EntityName = Name;
                _Query.ColumnSet = new InternalAllColumns();
            }

            // A fresh paging block replaces any PageInfo already on the query, so a caller-set
            // page number, count or cookie on the query itself is lost. This runs on every
            // next-page call, whether or not UsePaging is set.
            _Query.PageInfo = new InternalPagingInfo();
            // The stored PageNumber is advanced before the request is sent, so it names the page
            // just requested even if that request then fails. For example, with PageNumber 1 this
            // asks for page 2 and leaves PageNumber at 2; a second call asks for page 3.
            _Query.PageInfo.PageNumber = PageNumber = PageNumber + 1; // Not thread safe!
            _Query.PageInfo.Count      = PageSize;
            // The cookie is whatever the last successful retrieval left in _PagingCookie, or what
            // a caller set through PagingCookie. Before any retrieval it is String.Empty.
            _Query.PageInfo.PagingCookie = PagingCookie;
        }
    }
    #endregion


    /// <summary>
    /// Custom Attribute allowing routing of typed properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
    public class CrmDynAttribute : Attribute {
        private String  _Entity;
        /// <summary>
        /// "all" is kept only when the one-argument constructor is used. The two-argument
        /// constructor replaces it, even with null.
        /// </summary>
        private String _Version = "all";

        /// <summary>
        /// AllowMultiple lets one property carry several of these tags, one per entity and version.
        /// Inherited = false means overriding properties do not pick them up.
        /// </summary>
        public CrmDynAttribute (String ent, String ver) {
            this._Entity = ent;
            this._Version = ver;
        }
        public CrmDynAttribute(String ent) {
            this._Entity = ent;
        }
        public String Entity {
            get { return _Entity; }
            set { _Entity = value; }
        }
        public String Version {
            get { return _Version; }
            set { _Version = value; }
        }
    }
}
