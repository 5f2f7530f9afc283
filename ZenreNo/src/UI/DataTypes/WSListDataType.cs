/*
 * Wraps a list-valued property in a RadWSCombo that takes its items from a named web service
 * method, and keeps the selected value in innerValue, exposed as Val. A constructor either picks
 * that method from a CRM entity name or takes the method and path directly, and
 * InitializeComponents builds the combo lazily the first time EditControl is read. Setting Val,
 * directly or through ResetDataSource, rebinds an existing combo through DataBind. DataBind asks
 * OnNeedDisplayText for the label of the current value and adds it as the single selected item.
 * Without a NeedDisplayTextEvent subscriber, that label comes from DefaultResetDisplay, which
 * reads the entity from a cache by Guid. When HandleChanges is set, selection changes post back
 * and raise a Changed data type event that carries the old and new values.
 */
#region

using System;
using System.Collections.Generic;
using System.Web.UI;
using ZenreNo.Diagnostics;
using ZenreNo.Settings;
using ZenreNo.UI.WebControls;
using ZenreNo.CRMWrapper;

using ZenreNo.Utility;
using System.Diagnostics;
using System.Globalization;
using Telerik.Web.UI;

#endregion

namespace ZenreNo.UI.DataTypes
  {
    /// <summary>
    /// List data type whose edit control, whether created here or accepted by the EditControl
    /// setter, is a RadWSCombo that gets WebServiceMethod and WebServicePath when it is built.
    /// </summary>
    public class WSListDataType : BaseDataType
      {
        #region constructors
        const string strWebServiceMethod = "WebServiceMethod";

        /// <summary>
        /// Maps a CRM entity name to the web service method that lists that entity, and keeps the
        /// default WebServicePath. The name is stored as well, so DefaultResetDisplay can later
        /// pick the matching cached entity type. For example, EntityName.contact gives
        /// WebServiceMethod "GetContacts" and CrmEntity EntityName.contact.
        /// </summary>
        public WSListDataType(string entName, string dataTextField, string dataValueField)
          {
            this.InnerDataType = PropertiesDataType.List;

            this.DataValueField  = dataValueField;
            this.DataTextField = dataTextField;
            _entityName = entName;

            // A switch on a string needs constant case labels, so the EntityName and
            // CustomEntityName members used here are compile-time string constants.
            switch (entName)
             {
              case EntityName.systemuser:
                this.WebServiceMethod = "GetSyStemUsers";
                break;
              case EntityName.account:
                this.WebServiceMethod = "GetAccounts";
                break;
              case EntityName.contact:
                this.WebServiceMethod = "GetContacts";
                break;
              case EntityName.lead:
                this.WebServiceMethod = "GetLeads";
                break;
              case EntityName.product:
                this.WebServiceMethod = "GetProducts";
                break;
              case EntityName.salesorder:
                this.WebServiceMethod = "GetOrders";
                break;
              case EntityName.quote:
                this.WebServiceMethod = "GetQuotes";
                break;
              case EntityName.invoice:
                this.WebServiceMethod = "GetInvoices";
                break;
              case EntityName.opportunity:
                this.WebServiceMethod = "GetOpportunities";
                break;
              case EntityName.activity:
                this.WebServiceMethod = "GetActivities";
                break;
              case EntityName.incident:
                this.WebServiceMethod = "GetIncidents";
                break;
              case EntityName.task:
                this.WebServiceMethod = "GetTasks";
                break;
              case EntityName.phonecall:
                this.WebServiceMethod = "GetPhoneCalls";
                break;
              case EntityName.email:
                this.WebServiceMethod = "GetEMails";
                break;
              case EntityName.letter:
                this.WebServiceMethod = "GetLetters";
                break;
              case EntityName.appointment:
                this.WebServiceMethod = "GetAppointments";
                break;
              case EntityName.discounttype:
                this.WebServiceMethod = "GetDiscountTypes";
                break;
              case EntityName.list:
                this.WebServiceMethod = "GetLists";
                break;
              case EntityName.kbarticle:
                this.WebServiceMethod = "GetKbArticles";
                break;
              case EntityName.contract:
                this.WebServiceMethod = "GetContracts";
                break;
              case EntityName.pricelevel:
                this.WebServiceMethod = "GetPriceLevels";
                break;
              case EntityName.territory:
                this.WebServiceMethod = "GetTerritories";
                break;
              case EntityName.transactioncurrency:
                this.WebServiceMethod = "GetCurrencies";
                break;
              case EntityName.uom:
                this.WebServiceMethod = "GetUnits";
                break;
              case EntityName.uomschedule:
                this.WebServiceMethod = "GetUnitFamilies";
                break;
              case EntityName.annotation:
                this.WebServiceMethod = "GetAnnotations";
                break;
              case EntityName.campaignresponse:
                this.WebServiceMethod = "GetCampaignResponses";
                break;
              case EntityName.campaignactivity:
                this.WebServiceMethod = "GetCampaignActivities";
                break;
              case EntityName.businessunit:
                this.WebServiceMethod = "GetBusinessUnits";
                break;
              case EntityName.campaign:
                this.WebServiceMethod = "GetCampaigns";
                break;
              case EntityName.serviceappointment:
                this.WebServiceMethod = "GetServiceAppointments3";
                break;
              case EntityName.queue:
                this.WebServiceMethod = "GetQueues";
                break;
              case EntityName.savedquery:
                this.WebServiceMethod = "GetSavedQueries";
                break;
              case EntityName.userquery:
                this.WebServiceMethod = "GetUserQueries";
                break;
              // These four custom names get a service method, but DefaultResetDisplay looks up no
              // entity for them. Their display text therefore comes only from a
              // NeedDisplayTextEvent handler, or it keeps whatever it held before.
              case CustomEntityName.ContactMailTemplate:
                this.WebServiceMethod = "GetContactMailTemplates";
                break;
              case CustomEntityName.LeadMailTemplate:
                this.WebServiceMethod = "GetLeadMailTemplates";
                break;
              case CustomEntityName.OrderMailTemplate:
                this.WebServiceMethod = "GetOrderMailTemplates";
                break;
              case CustomEntityName.AccountMailTemplate:
                this.WebServiceMethod = "GetAccountMailTemplates";
                break;

              // Any name not listed above, null or empty included, is traced at error level and
              // rejected. This constructor therefore never yields an instance with an empty
              // WebServiceMethod.
              default:
                string strErr = String.Format(CultureInfo.InvariantCulture, "[E]WSListDataType Ctor bad entity name '{0}'", entName );
                if ( DataTypeTraceSwitch.Sw.TraceError )
                  Trace.WriteLine(strErr, DataTypeTraceSwitch.Sw.Info);
                throw (new ArgumentException(strErr));
             }
          }
        /// <summary>
        /// Takes the service method and path as given, with no check against the entity list. The
        /// entity name still drives HasCrmEntity and the cache lookup in DefaultResetDisplay. A
        /// null or empty entName makes HasCrmEntity false, and DefaultResetDisplay then reaches its
        /// default case and returns without setting any text.
        /// </summary>
        public WSListDataType(string wwebServiceMethod, string wwebServicePath, string dataTextField, string dataValueField, string entName)
          {
            this.InnerDataType = PropertiesDataType.List;

            this.WebServiceMethod  =  wwebServiceMethod;
            this.WebServicePath = wwebServicePath;
            this.DataValueField  = dataValueField;
            this.DataTextField = dataTextField;
            this._entityName = entName;

          }
        /// <summary>
        /// Same as the previous constructor, but leaves _entityName at its initializer,
        /// EntityName.account. HasCrmEntity is then true, and DefaultResetDisplay reads the value
        /// as an account id unless CrmEntity is set afterwards.
        /// </summary>
        public WSListDataType(string wwebServiceMethod, string wwebServicePath, string dataTextField, string dataValueField)
          {
            this.InnerDataType = PropertiesDataType.List;

            this.WebServiceMethod  =  wwebServiceMethod;
            this.WebServicePath = wwebServicePath;
            this.DataValueField  = dataValueField;
            this.DataTextField = dataTextField;

          }
        #endregion


        #region properties
        /// <summary>
        /// Passed to RadWSCombo only when InitializeComponents runs; the EditControl setter does
        /// not copy it, so changing it after the combo exists does not reach that combo.
        /// </summary>
        public string WebServiceMethod
          {
            get {return _WebServiceMethod;}
            set {_WebServiceMethod = value;}
          }
        public string WebServicePath
          {
            get {return _WebServicePath;}
            set {_WebServicePath = value;}
          }
        /// <summary>
        /// Copied to the combo's Sort only in InitializeComponents; if never set, it stays
        /// default(RadComboBoxSort).
        /// </summary>
        public RadComboBoxSort SortOrder
          {
            get {return this._sortOrder;}
            set {this._sortOrder = value;}
          }
        protected RadComboBoxSort _sortOrder;
        /// <summary>
        /// True whenever an entity name is stored. Because the four-argument constructor keeps the
        /// account default, only an explicit null or empty name makes this false.
        /// </summary>
        public override bool HasCrmEntity
          {
            get {return (!String.IsNullOrEmpty(this._entityName));}
          }
        public override string CrmEntity
          {
            get {return this._entityName;}
            set {this._entityName = value;}
          }
        /// <summary>
        /// Default entity name; it survives only through the four-argument constructor, the one
        /// constructor that does not assign it.
        /// </summary>
        protected string _entityName = EntityName.account;
        /// <summary>
        /// Label for the current Val, used by the single item that DataBind adds.
        /// DefaultResetDisplay sets it from the cached entity, and an event handler can set it
        /// through this public setter. Nothing clears it when no entity is found, so it can still
        /// hold the text of an earlier value.
        /// </summary>
        public string DisplayTextValue
          {
            get {return this._DisplayTextValue;}
            set {this._DisplayTextValue = value;}
          }
       public override string DataValueField
         {
           get {return this._dataValueField;}
           set {this._dataValueField = value;}
         }
       public override string DataTextField
         {
           get {return this._dataTextField;}
           set {this._dataTextField = value;}
         }
        /// <summary>
        /// Field names the combo binds to. They are copied into the combo at creation, in the
        /// EditControl setter and on each DataBind.
        /// </summary>
        protected string _dataValueField = String.Empty;
        protected string _dataTextField = String.Empty;
        protected string _DisplayTextValue = String.Empty;
        private string _WebServiceMethod = String.Empty;
        /// <summary>
        /// Default service path for the entity-name constructor; the other two constructors
        /// overwrite it with their argument.
        /// </summary>
        private string _WebServicePath = "/Services/CrmEntities.asmx";
        #endregion


        #region events
        /// <summary>
        /// Resolves display text for ev.Val. If the event has a subscriber, the handler takes over
        /// completely and DefaultResetDisplay is skipped. Without one, ev.Val is parsed with new
        /// Guid, so it must be a Guid string. A value such as "abc" throws FormatException, which
        /// escapes through DataBind's catch after being traced.
        /// </summary>
        public void OnNeedDisplayText(WSListEventArgs ev)
          {
            if (DataTypeTraceSwitch.Sw.TraceVerbose)
              Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]WSListDataType NeedDisplayText BEG NeedDisplayTextEvent null: {0}", NeedDisplayTextEvent == null), DataTypeTraceSwitch.Sw.Info);

            if ( NeedDisplayTextEvent != null)
              NeedDisplayTextEvent(this, ev);
            else
              DefaultResetDisplay(new Guid(ev.Val));


            if (DataTypeTraceSwitch.Sw.TraceVerbose)
              Trace.WriteLine("[V]WSListDataType NeedDisplayText END.", DataTypeTraceSwitch.Sw.Info);
          }
        /// <summary>
        /// Looks up the entity with id custId in the DynEntity cache, using the wrapper type that
        /// matches the stored entity name. Each lookup passes this.Wrapper and a ResetWrapper
        /// callback. The entity's primary field text is then copied into DisplayTextValue.
        /// Guid.Empty returns at once and leaves DisplayTextValue unchanged.
        /// </summary>
        public void DefaultResetDisplay(Guid custId)
          {
            if (DataTypeTraceSwitch.Sw.TraceVerbose)
              Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CrmInputIncidentSI DefaultResetDisplay BEG Guid: {0}", custId), DataTypeTraceSwitch.Sw.Info);            if ( custId == Guid.Empty )
              return;


            // Stays null for the four mail template names, which fall through to the end without
            // changing the text.
            DynEntity ent = null;
            // The cases here match the constructor's list name for name. A name in neither list,
            // possible through the five-argument constructor or the CrmEntity setter, reaches
            // default and returns with no text.
            switch (_entityName)
              {
                 case EntityName.systemuser:
                  ent = DynEntity.GetFromCache<ADNDynSystemUser>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.account:
                  ent = DynEntity.GetFromCache<TELVELORDynAccount>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.contact:
                  ent = DynEntity.GetFromCache<TELVELORDynContact>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.lead:
                  ent = DynEntity.GetFromCache<ADNDynLead>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.product:
                  ent = DynEntity.GetFromCache<TELVELORDynProduct>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.salesorder:
                  ent = DynEntity.GetFromCache<ADNDynSalesOrder>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.quote:
                  ent = DynEntity.GetFromCache<ADNDynQuote>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.invoice:
                  ent = DynEntity.GetFromCache<ADNDynInvoice>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.opportunity:
                  ent = DynEntity.GetFromCache<ADNDynOpportunity>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.activity:
                  ent = DynEntity.GetFromCache<ADNDynActivity>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.incident:
                  ent = DynEntity.GetFromCache<TELVELORDynIncident>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.task:
                  ent = DynEntity.GetFromCache<ADNDynActivityTask>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.phonecall:
                  ent = DynEntity.GetFromCache<ADNDynPhoneCall>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.email:
                  ent = DynEntity.GetFromCache<ADNDynEmail>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.letter:
                  ent = DynEntity.GetFromCache<TELVELORDynLetter>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.appointment:
                  ent = DynEntity.GetFromCache<ADNDynAppointment>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.discounttype:
                  ent = DynEntity.GetFromCache<ADNDynDiscountType>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.list:
                  ent = DynEntity.GetFromCache<ADNDynList>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.kbarticle:
                  ent = DynEntity.GetFromCache<ADNDynKbArticle>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.contract:
                  ent = DynEntity.GetFromCache<TELVELORDynContract>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.pricelevel:
                  ent = DynEntity.GetFromCache<ADNDynPricelevel>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.territory:
                  ent = DynEntity.GetFromCache<ADNDynTerritory>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.transactioncurrency:
                  ent = DynEntity.GetFromCache<ADNDynTransactionCurrency>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.uom:
                  ent = DynEntity.GetFromCache<ADNDynUom>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.uomschedule:
                  ent = DynEntity.GetFromCache<ADNDynUomSchedule>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.annotation:
                  ent = DynEntity.GetFromCache<ADNDynAnnotation>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.campaignresponse:
                  ent = DynEntity.GetFromCache<ADNDynCampaignResponse>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.campaignactivity:
                  ent = DynEntity.GetFromCache<ADNDynCampaignActivity>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.businessunit:
                  ent = DynEntity.GetFromCache<ADNDynBusinessUnit>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.campaign:
                  ent = DynEntity.GetFromCache<ADNDynCampaign>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.serviceappointment:
                  ent = DynEntity.GetFromCache<TELVELORDynServiceappointment>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.queue:
                  ent = DynEntity.GetFromCache<ADNDynQueue>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.savedquery:
                  ent = DynEntity.GetFromCache<TELVELORDynSavedquery>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;
                case EntityName.userquery:
                  ent = DynEntity.GetFromCache<TELVELORDynUserquery>(_entityName, this.Wrapper , new ResetWrapperHandler(this.ResetWrapper), custId);
                  break;

                case CustomEntityName.ContactMailTemplate:
                case CustomEntityName.LeadMailTemplate:
                case CustomEntityName.OrderMailTemplate:
                case CustomEntityName.AccountMailTemplate:
                  break;
                default:
                  return;
              }
            // If the lookup yields null, DisplayTextValue keeps its previous value instead of
            // being blanked.
            if (ent != null)
              this.DisplayTextValue = ent.PrimaryFieldStringValue;

            if (DataTypeTraceSwitch.Sw.TraceVerbose)
              Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CrmInputIncidentSI DefaultResetDisplay END DisplayTextValue: {0}", this.DisplayTextValue), DataTypeTraceSwitch.Sw.Info);

          }
        /// <summary>
        /// Raised by OnNeedDisplayText in place of the default cache lookup whenever it has at
        /// least one subscriber.
        /// </summary>
        public event NeedDisplayTextEventHandler NeedDisplayTextEvent;

        #endregion


        #region methods
        /// <summary>
        /// Sets Default Initialise the EditControl attribute .
        /// </summary>
        protected override void InitializeComponents ()
          {
            if (DataTypeTraceSwitch.Sw.TraceVerbose)
              Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]WSListDataType InitializeComponents BEG Creating DropDownList for datatype description: {0}, UseRadControl: {1}", Description, _UsesRadControl), DataTypeTraceSwitch.Sw.Info);

            // Builds a new combo on every call and replaces innerControl at the end, so a second
            // call discards the first combo along with its handler.
            RadWSCombo dd = new RadWSCombo(this.WebServiceMethod, this.WebServicePath);
            dd.Width = this.controlWidth;
            dd.Sort = this.SortOrder;

            // With HandleChanges, each selection posts back, and dd_RadSelectedIndexChanged turns
            // it into a Changed event; the handler is attached once to each combo created here.
            if (HandleChanges)
              {
                if (DataTypeTraceSwitch.Sw.TraceVerbose)
                  Trace.WriteLine("[V]WSListDataType InitializeComponents HandleChanges set", DataTypeTraceSwitch.Sw.Info);
                dd.AutoPostBack = true;
                dd.SelectedIndexChanged += new RadComboBoxSelectedIndexChangedEventHandler(dd_RadSelectedIndexChanged);
              }
            // Only assigns the source; as with any ASP.NET data control, items are filled when
            // DataBind runs, not here.
            dd.DataSource = this.DataSource;
            dd.DataValueField = this.DataValueField;
            dd.DataTextField = this.DataTextField;
            // ReadOnly only disables the combo; Val can still be set from code and rebinds it.
            if (ReadOnly)
            dd.Enabled = false;
            this.innerControl = dd;
            this._IsInitialized = true;
          }
        /// <summary>
        /// Handles a selection change after postback. Val is read before and after
        /// ReadDataFromEditControl so the event carries both; for example, a first choice gives old
        /// "" and new equal to the chosen item's value.
        /// </summary>
        void dd_RadSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
          {
            if (DataTypeTraceSwitch.Sw.TraceVerbose)
              Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]WSListDataType dd_RadSelectedIndexChanged sender: {0}", sender), DataTypeTraceSwitch.Sw.Info);
            string old = this.Val;
            // Copies the combo's selected value into innerValue. It must run between the two
            // reads, since reading old afterwards would already return the new value.
            this.ReadDataFromEditControl();
            string curr = this.Val;
            // The event gets the combo as sender plus the RadComboBox arguments, so listeners can
            // inspect the raw change as well as the two values.
            this.OnDataTypeEvent(new DataTypeEventArgs(DataTypeEventType.Changed, sender, e, old, curr));
          }
        #endregion


        #region IDataTypeControls explicit interfaces
        /// <summary>
        /// Pass-through to InnerDataSource; the value reaches the combo only in
        /// InitializeComponents and DataBind.
        /// </summary>
        public override object DataSource
          {
            get
              {
                if (DataTypeTraceSwitch.Sw.TraceVerbose)
                  Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]WSListDataType DataSource GET InnerDataSource null: {0}", InnerDataSource == null), DataTypeTraceSwitch.Sw.Info);
                return this.InnerDataSource;
              }
            set
              {
                if (DataTypeTraceSwitch.Sw.TraceVerbose)
                  Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]WSListDataType DataSource SET value null: {0}", value == null), DataTypeTraceSwitch.Sw.Info);
                this.InnerDataSource = value;
              }
          }
        /// <summary>
        /// Replaces the data source and the selection together. A null or empty SelVal sets Val to
        /// an empty string.
        /// </summary>
        public override void ResetDataSource(object newDataSrc, string SelVal)
          {
            if (DataTypeTraceSwitch.Sw.TraceVerbose)
              Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]WSListDataType ResetDataSource BEG newDataSrc: {0}, SelVal: {1}", newDataSrc, SelVal == null ? String.Empty : SelVal), DataTypeTraceSwitch.Sw.Info);
            // Must come before the Val assignment, because the Val setter's DataBind reads
            // DataSource.
            InnerDataSource = newDataSrc;
            if ( !String.IsNullOrEmpty(SelVal) )
             this.Val = SelVal;
            else
              {
               this.Val = String.Empty;
              }
            // ReBound follows the rebind and is raised only with HandleChanges, even when the new
            // Val equals the old one.
            if ( this.HandleChanges )
              OnDataTypeEvent(new DataTypeEventArgs(DataTypeEventType.ReBound, this) );

            if (DataTypeTraceSwitch.Sw.TraceVerbose)
              Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]WSListDataType ResetDataSource END innerControl null: {0}", innerControl == null), DataTypeTraceSwitch.Sw.Info);

          }
        /// binds the object to the first page control that can handle it


        public override void DataBind()
          {
            // Rebuilds the combo's items from DataSource, then adds one more item for the current
            // Val, labelled with the text from OnNeedDisplayText, and selects it. innerControl
            // must already exist; the Val setter checks this before calling.
            if (DataTypeTraceSwitch.Sw.TraceVerbose)
              Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]WSListDataType DataBind BEG for: {0}, UseRadControl: {1}", this, UseRadControl), DataTypeTraceSwitch.Sw.Info);
            try
              {
                // A null innerControl or a control of another type throws here or on the next
                // line, and the catch below traces the exception and rethrows it.
                RadWSCombo dropDown = (RadWSCombo)this.innerControl;

                // Clearing the selection and the items first stops items from an earlier bind
                // surviving a rebind.
                dropDown.ClearSelection();
                dropDown.Items.Clear();
                dropDown.DataValueField = this.DataValueField;
                dropDown.DataTextField = this.DataTextField;
                dropDown.DataSource = this.DataSource;
                dropDown.DataBind();
                // For an empty Val, no item is added, so nothing is selected after the bind.
                if (!String.IsNullOrEmpty(this.Val))
                  {
                    this.OnNeedDisplayText(new WSListEventArgs(this.CrmEntity, Val));
                    // Uses DisplayTextValue as it stands after the lookup, which is still the old
                    // text if the lookup found nothing.
                    RadComboBoxItem cbi = new RadComboBoxItem ( this.DisplayTextValue, this.Val);

                    dropDown.Items.Add(cbi);
                    cbi.Selected = true;
                  }
                if (DataTypeTraceSwitch.Sw.TraceVerbose)
                  Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]WSListDataType DataBind SelectedValue set to Val: [{0}]", Val), DataTypeTraceSwitch.Sw.Info);
              }
            catch (Exception exc)
              {
                if (DataTypeTraceSwitch.Sw.TraceError)
                  Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]WSListDataType DataBind ex: {0}", exc), DataTypeTraceSwitch.Sw.Info);
                // A bare throw keeps the original exception and its stack trace for the caller.
                throw;
              }

            if (DataTypeTraceSwitch.Sw.TraceVerbose)
              Trace.WriteLine("[V]WSListDataType DataBind END.", DataTypeTraceSwitch.Sw.Info);
          }
       /// <summary>
        /// Reads the currently displayed value from the edit control and return it.
        /// </summary>
        /// <returns>Currently control-displayed value.</returns>
        public override string ReadDataFromEditControl()
          {
            // Reading EditControl creates the combo through InitializeComponents when none exists
            // yet.
            Control ctrl = this.EditControl;


            if (DataTypeTraceSwitch.Sw.TraceVerbose)
              Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]WSListDataType ReadDataFromEditControl BEG Control is null: {0}, Val: {1}.", (ctrl == null), Val), DataTypeTraceSwitch.Sw.Info);

            // Without a control, the stored Val is returned unchanged.
            if ( ctrl == null )
              return Val;

            if (ctrl is RadWSCombo)
              {
                RadWSCombo dropDown = (RadWSCombo)ctrl;
                // No selected item gives an empty Val rather than null; a control that is not a
                // RadWSCombo leaves innerValue as it was.
                if (dropDown.SelectedItem != null)
                  {
                    this.innerValue = dropDown.SelectedItem.Value;
                  }
                else
                  {
                    this.innerValue = String.Empty;
                  }
              }
            if (DataTypeTraceSwitch.Sw.TraceVerbose)
              Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]WSListDataType ReadDataFromEditControl END InnerValue: {0}.", innerValue), DataTypeTraceSwitch.Sw.Info);
            // Returns Val, which reads the innerValue just written.
            return Val;
          }

       /// <summary>
        /// Default Gets/Sets the EditControl attribute.
        /// </summary>
        /// <value></value>
        public override Control EditControl
          {
            get
              {
                if (DataTypeTraceSwitch.Sw.TraceVerbose)
                  Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]WSListDataType EditControl GET innerControl is NULL: {0}.", innerControl == null), DataTypeTraceSwitch.Sw.Info);
                // Lazy creation: the first read builds the combo, so reading this property can
                // change innerControl and _IsInitialized.
                if (this.innerControl == null)
                  {
                    this.InitializeComponents();
                  }
                return (Control)this.innerControl;
              }
            set
              {
                // Computed before anything changes, so an equal control is not reassigned; the
                // field copying and value reading below still run for it.
                bool b = (innerControl != null) && innerControl.Equals(value);
                if (DataTypeTraceSwitch.Sw.TraceVerbose)
                  {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]WSListDataType EditControl SET innerControl is NULL: {0}", innerControl == null), DataTypeTraceSwitch.Sw.Info);
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]WSListDataType EditControl SET innerControl equal to value : {0}", b), DataTypeTraceSwitch.Sw.Info);
                  }
                if (value is RadWSCombo)
                  {

                    RadWSCombo dropDown = (RadWSCombo)value;
                    dropDown.DataValueField = this.DataValueField;
                    dropDown.DataTextField = this.DataTextField;

                    // A combo that already posts back is not hooked again, so a combo built by
                    // InitializeComponents with HandleChanges keeps a single handler. A combo
                    // passed in with AutoPostBack already true gets no handler from this setter.
                    if (HandleChanges && (!dropDown.AutoPostBack))
                      {
                        dropDown.AutoPostBack = true;
                        dropDown.SelectedIndexChanged += new RadComboBoxSelectedIndexChangedEventHandler(dd_RadSelectedIndexChanged);
                      }
                    // The incoming combo's selection becomes Val, and an unselected combo gives an
                    // empty Val. DataBind is not called, so the items are not rebuilt here.
                    if (!String.IsNullOrEmpty(dropDown.SelectedValue))
                      innerValue = dropDown.SelectedValue;
                    else
                      innerValue = String.Empty;
                    if ( !b )
                      innerControl = value;
                    if (DataTypeTraceSwitch.Sw.TraceVerbose)
                      Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]WSListDataType EditControl SET innerValue: '{0}'.", innerValue), DataTypeTraceSwitch.Sw.Info);
                  }
                else
                  {
                    // Anything other than a RadWSCombo is traced at error level and rejected with
                    // ArgumentException.
                    string strErr = String.Format("[E]WSListDataType EditControl a RadWSCombo values is required, a '{0} is given", value.GetType().Name);
                    if (DataTypeTraceSwitch.Sw.TraceError)
                      Trace.WriteLine(strErr, DataTypeTraceSwitch.Sw.Info);
                    throw (new ArgumentException(strErr));
                  }
              }
          }
        /// <summary>
        /// Defines the value of the item this datatype represents
        /// </summary>
        public override string Val
          {
            get
              {
                // Returns innerValue as last written by this setter, ReadDataFromEditControl or
                // the EditControl setter.
                return innerValue;
              }

            set
              {
                if (DataTypeTraceSwitch.Sw.TraceVerbose)
                  Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]WSListDataType Val SET BEG value: [{0}]", value), DataTypeTraceSwitch.Sw.Info);


                // Stored before the control check, so the value is kept even when no combo exists
                // yet; it reaches a combo on a later DataBind.
                innerValue = value;
                if (DataTypeTraceSwitch.Sw.TraceVerbose)
                  Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]WSListDataType Val SET innerControl is NULL: {0}", innerControl == null), DataTypeTraceSwitch.Sw.Info);

                if (innerControl == null)
                  return;
                // Every assignment while a combo exists triggers a full rebind, display text
                // lookup included, so assigning the same value twice rebuilds the items twice.
                DataBind();
                if (DataTypeTraceSwitch.Sw.TraceVerbose)
                  Trace.WriteLine("[V]WSListDataType Val END.", DataTypeTraceSwitch.Sw.Info);
              }
          }
        #endregion

      }
  }
