/*
 * Collects the settings for one new CRM attribute, checks name lengths as they are set, and
 * creates the attribute through a CrmWrapper4. Callers construct a subclass, set properties, may
 * call Prepare to normalise names and get a summary, then call Build. Build needs the subclass to
 * have put typed metadata in _newAttribute first. It then fills in the shared fields, switches the
 * wrapper's schema prefix to "adn" for the duration, and skips creation when the attribute already
 * exists. Otherwise it sends the create request and can publish the entity. Prepare does its work
 * once per instance, guarded by _prepared, and Build calls it if it has not run.
 */
using System;
using System.Globalization;
using System.Text;
using ZenreNo.CRMWrapper.CRM4Meta;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Win32;
using System.Threading;

namespace ZenreNo.CRMWrapper {
    public class AttributeBuilder {
        /// <summary>
        /// These limits are checked by the name setters against the final names. A name that fits
        /// before Prepare adds the four-character "adn_" prefix can still fail once it is prefixed.
        /// </summary>
        public const int AttributeSchemaNameMaxLen = 41;
        public const int EntityDisplayNameMaxLen = 82;
        public const int EntitySchemaNameMaxLen = 39;
        /// <summary>
        /// When true, which is the default, Build first asks the server for the attribute and
        /// returns without creating it if it is found. Lookup errors other than
        /// CRMNotFoundException are traced, and creation goes ahead.
        /// </summary>
        public bool TestExists {
            get { return _TestExists; }
            set { _TestExists = value; }
        }

        /// <summary>
        /// When true, Prepare leaves EntityName without the "adn_" prefix so an entity already on
        /// the server under its own name is targeted. SchemaName is prefixed either way.
        /// </summary>
        public bool ExistingEntity {
            get { return _ExistingEntity; }
            set { _ExistingEntity = value; }
        }

        /// <summary>
        /// Set only at the end of a successful base Prepare. Once true, Prepare returns an empty
        /// string and Build no longer calls it.
        /// </summary>
        public bool Prepared {
            get { return _prepared; }
        }

        /// <summary>
        /// Filled by the subclass Prepare overrides and empty until one of them runs.
        /// </summary>
        public string Summary {
            get { return _Summary; }
        }

        protected bool _ExistingEntity = false;
        protected bool _prepared = false;
        protected bool _TestExists = true;
        protected string _Summary = string.Empty;

        /// <summary>
        /// Typed metadata for the attribute being built. Subclass Build overrides create it before
        /// calling base.Build, which writes the common fields into it and sends it. If base.Build
        /// runs while this is still null, setting SchemaName throws NullReferenceException.
        /// </summary>
        protected AttributeMetadata _newAttribute;

        string _EntityName = string.Empty;
        string _SchemaName = string.Empty;
        string _DisplayName = string.Empty;
        string _DisplayCollectionName = string.Empty;
        string _Description = string.Empty;
        /// <summary>
        /// Taken from the calling thread's culture when the builder is created. Build uses it as
        /// the language of the display-name and description labels.
        /// </summary>
        int _langCode = Thread.CurrentThread.CurrentCulture.LCID;

        /// <summary>
        /// Sent as the IME mode by the string and memo builders unless AttImeMode is changed.
        /// </summary>
        protected ImeMode _AttImeMode = ImeMode.Disabled;

        private int _Precision = 2;
        private int _PrecisionSource = 1;

        /// <summary>
        /// Default maximum length sent with string and memo metadata.
        /// </summary>
        private int _MaxLength = 200;

        //integer specific
        private int _MaxValue = 2147483647;
        /// <summary>
        /// With _MaxValue these default to the full Int32 range, int.MinValue through int.MaxValue.
        /// </summary>
        private int _MinValue = -2147483648;

        //double specific
        private double _MaxMoneyValue = 100000000000.00;
        /// <summary>
        /// Money bounds default to plus and minus 100,000,000,000.
        /// </summary>
        private double _MinMoneyValue = -100000000000.00;

        protected DateTimeFormat _DateFormat = DateTimeFormat.DateAndTime;

        protected StringFormat _TextFormat = StringFormat.Text;

        /// <summary>
        /// Has no initialiser, so it holds IntegerFormat's zero value until IntFormat is set.
        /// </summary>
        protected IntegerFormat _IntFormat;

        /// <summary>
        /// Option labels default to Boolean.ToString under the thread culture at construction. The
        /// false value defaults to 0 as a field default, and the true value to 1.
        /// </summary>
        protected string _FalseOptionText = false.ToString(Thread.CurrentThread.CurrentCulture);
        protected int _FalseOptionValue;
        protected string _TrueOptionText = true.ToString(Thread.CurrentThread.CurrentCulture);
        protected int _TrueOptionValue = 1;

        /// <summary>
        /// Starts as an empty array. Because the setter ignores null, the property returns a
        /// non-null array unless a subclass assigns the field.
        /// </summary>
        protected string[] _PickListOptions = new String[0];

        /// <summary>
        /// Evaluated on each read, so the description label Build sends carries the local time at
        /// which Build ran.
        /// </summary>
        protected string DefaultDescription {
            get { return string.Format("Created by ZenreNo on {0}.", DateTime.Now); }
        }

        public AttributeMetadata newAttribute {
            get { return _newAttribute; }
        }

        /// <summary>
        /// Datainstellingen
        /// </summary>
        public string EntityName {
            get {
                return _EntityName;
            }
            set {
                // The constructor and Prepare both write through this setter, so the 39-character
                // limit also covers the prefixed name. A null value throws NullReferenceException
                // on the Length check.
                if(value.Length > EntitySchemaNameMaxLen) {
                    string errorMsg = "[E]MetaDataBuilder EntityName max len is " + EntitySchemaNameMaxLen + ".";
                    throw new ArgumentException(errorMsg);
                }
                _EntityName = value;
            }
        }

        public string SchemaName {
            get {
                return _SchemaName;
            }
            set {
                // Limit of 41 characters. Example: a 38-character name passes here, but Prepare
                // makes it 42 characters with "adn_", and this setter then throws from inside
                // Prepare.
                if(value.Length > AttributeSchemaNameMaxLen) {
                    string errorMsg = "[E]MetaDataBuilder SchemaName max len is " + AttributeSchemaNameMaxLen + ".";
                    throw new ArgumentException(errorMsg);
                }
                _SchemaName = value;
            }
        }

        public string DisplayName {
            get {
                return _DisplayName;
            }
            set {
                // DisplayName and DisplayCollectionName share the 82-character limit.
                if(value.Length > EntityDisplayNameMaxLen) {
                    string errorMsg = "[E]MetaDataBuilder DisplayName max len is " + EntityDisplayNameMaxLen + ".";
                    throw new ArgumentException(errorMsg);
                }
                _DisplayName = value;
            }
        }

        public string DisplayCollectionName {
            get {
                return _DisplayCollectionName;
            }
            set {
                if(value.Length > EntityDisplayNameMaxLen) {
                    string errorMsg = "[E]MetaDataBuilder DisplayCollectionName max len is " + EntityDisplayNameMaxLen + ".";
                    throw new ArgumentException(errorMsg);
                }
                _DisplayCollectionName = value;
            }
        }

        public string Description {
            get {
                return _Description;
            }
            set {
                _Description = value;
            }
        }

        /// <summary>
        /// Public field holding the CRM type. AttType maps it to and from AttributeInternalType
        /// case by case.
        /// </summary>
        public AttributeType _AttType = AttributeType.String;
        public AttributeInternalType AttType {
            get {
                // Any AttributeType outside the eight listed cases reads back as String.
                switch(_AttType) {
                    case AttributeType.Boolean:
                        return AttributeInternalType.Boolean;
                    case AttributeType.DateTime:
                        return AttributeInternalType.DateTime;
                    case AttributeType.Decimal:
                        return AttributeInternalType.Decimal;
                    case AttributeType.Float:
                        return AttributeInternalType.Float;
                    case AttributeType.Integer:
                        return AttributeInternalType.Integer;
                    case AttributeType.Memo:
                        return AttributeInternalType.Memo;
                    case AttributeType.Money:
                        return AttributeInternalType.Money;
                    case AttributeType.Picklist:
                        return AttributeInternalType.Picklist;
                    default:
                        return AttributeInternalType.String;
                }

            }
            set {
                // A value with no case leaves _AttType unchanged.
                switch(value) {
                    case AttributeInternalType.Boolean:
                        _AttType = AttributeType.Boolean;
                        break;
                    case AttributeInternalType.DateTime:
                        _AttType = AttributeType.DateTime;
                        break;
                    case AttributeInternalType.Decimal:
                        _AttType = AttributeType.Decimal;
                        break;
                    case AttributeInternalType.Float:
                        _AttType = AttributeType.Float;
                        break;
                    case AttributeInternalType.Integer:
                        _AttType = AttributeType.Integer;
                        break;
                    case AttributeInternalType.Memo:
                        _AttType = AttributeType.Memo;
                        break;
                    case AttributeInternalType.Money:
                        _AttType = AttributeType.Money;
                        break;
                    case AttributeInternalType.Picklist:
                        _AttType = AttributeType.Picklist;
                        break;
                    case AttributeInternalType.String:
                        _AttType = AttributeType.String;
                        break;
                    default:
                        break;
                }
            }
        }

        public int LangCode {
            get {
                return _langCode;
            }
            set {
                _langCode = value;
            }
        }

        public ImeInternalMode AttImeMode {
            get {
                // These casts, like those in TextFormat, IntFormat and DateFormat, convert by
                // underlying number. Each pair of enums must therefore keep matching values.
                return (ImeInternalMode)_AttImeMode;
            }
            set {
                _AttImeMode = (ImeMode)value;
            }
        }

        public int MaxLength {
            get {
                return _MaxLength;
            }
            set {
                _MaxLength = value;
            }
        }

        public StringInternalFormat TextFormat {
            get {
                return (StringInternalFormat)_TextFormat;
            }
            set {
                _TextFormat = (StringFormat)value;
            }
        }

        public IntegerInternalFormat IntFormat {
            get {
                return (IntegerInternalFormat)_IntFormat;
            }
            set {
                _IntFormat = (IntegerFormat)value;
            }
        }

        public int MaxValue {
            get {
                return _MaxValue;
            }
            set {
                _MaxValue = value;
            }
        }

        public int MinValue {
            get {
                return _MinValue;
            }
            set {
                _MinValue = value;
            }
        }

        public string FalseOptionText {
            get {
                return _FalseOptionText;
            }
            set {
                _FalseOptionText = value;
            }
        }

        public int FalseOptionValue {
            get {
                return _FalseOptionValue;
            }
            set {
                _FalseOptionValue = value;
            }
        }

        public string TrueOptionText {
            get {
                return _TrueOptionText;
            }
            set {
                _TrueOptionText = value;
            }
        }

        public int TrueOptionValue {
            get {
                return _TrueOptionValue;
            }
            set {
                _TrueOptionValue = value;
            }
        }

        public double MaxMoneyValue {
            get {
                return _MaxMoneyValue;
            }
            set {
                _MaxMoneyValue = value;
            }
        }

        public double MinMoneyValue {
            get {
                return _MinMoneyValue;
            }
            set {
                _MinMoneyValue = value;
            }
        }

        public int Precision {
            get {
                return _Precision;
            }
            set {
                // Negative values throw ArgumentException, and zero is accepted.
                if(value < 0) {
                    string errorMsg = "[E]MetaDataBuilder Precision must be > 0.";
                    throw new ArgumentException(errorMsg);
                }
                _Precision = value;
            }
        }

        public int PrecisionSource {
            get {
                return _PrecisionSource;
            }
            set {
                _PrecisionSource = value;
            }
        }

        public DateTimeInternalFormat DateFormat {
            get {
                return (DateTimeInternalFormat)_DateFormat;
            }
            set {
                _DateFormat = (DateTimeFormat)value;
            }
        }

        public string[] PickListOptions {
            get {
                return _PickListOptions;
            }
            set {
                // A null assignment is ignored and the previous options are kept.
                if(value != null) {
                    _PickListOptions = value;
                }
            }
        }

        /// <summary>
        /// Names go through the property setters, so an over-long name throws ArgumentException
        /// from the constructor.
        /// </summary>
        public AttributeBuilder(string entityName, string schemaName) {
            if(CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose) {
                string msg = string.Format(CultureInfo.InvariantCulture,
                   "[V]AttributeBuilder Ctor BEG schemaName: {0}", schemaName);
                Trace.WriteLine(msg, (CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info));
            }
            EntityName = entityName;
            SchemaName = schemaName;
        }

        /// <summary>
        /// Strips spaces, adds the fixed prefix where missing and returns a one-line summary. useBr
        /// picks an HTML break over Environment.NewLine as the line end. Example: SchemaName
        /// "Credit Limit" becomes "adn_CreditLimit".
        /// </summary>
        public virtual string Prepare(CRMWrapperBase wrapper4, bool useBr) {
            if(CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose) {
                string msg = string.Format(CultureInfo.InvariantCulture,
                      "[V]AttributeBuilder Prepare BEG _Prepared: {0}", _prepared);
                Trace.WriteLine(msg, (CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info));
            }
            // Later calls return an empty string and change nothing. A subclass summary built
            // after the first call therefore lacks the name line.
            if(_prepared) {
                return string.Empty;
            }
            StringBuilder sbReturn = new StringBuilder();
            try {
                string newPrefix = "adn";

                string oldPrefix = wrapper4.SchemaNamePrefix;
                if(CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose) {
                    string msg = string.Format(CultureInfo.InvariantCulture,
               "[V]AttributeBuilder Prepare oldPrefix: {0}", oldPrefix);
                    Trace.WriteLine(msg, (CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info));
                }

                // Spaces are removed before the prefix check. Example: entity "My Entity" becomes
                // "adn_MyEntity", or "MyEntity" when ExistingEntity is true, and "adn Test" counts
                // as already prefixed.
                string tempName = EntityName.Replace(" ", string.Empty);

                if(!ExistingEntity && !tempName.StartsWith(newPrefix + "_")) {
                    tempName = string.Format("{0}_{1}", newPrefix, tempName);
                }
                // Writing back through the setter re-checks the length. If the later SchemaName
                // write throws, EntityName is already rewritten, but a retry will not prefix it
                // twice because of the StartsWith check.
                EntityName = tempName;

                tempName = SchemaName.Replace(" ", string.Empty);
                if(!tempName.StartsWith(newPrefix + "_")) {
                    tempName = string.Format("{0}_{1}", newPrefix, tempName);
                }
                SchemaName = tempName;

                string eol = Environment.NewLine;
                if(useBr) {
                    eol = "<br />";
                }

                sbReturn.AppendFormat("SchemaName: {0}, DisplayName: {1}, DisplayCollectionName: {2}{3}",
                    SchemaName, DisplayName, DisplayCollectionName, eol);
                // Set only after both names are written, so a Prepare that threw can be retried.
                _prepared = true;
                if(CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose) {
                    Trace.WriteLine("[V]AttributeBuilder Prepare END.", (CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info));
                }
            } catch(Exception e) {
                if(CRMMetaTrace.Sw.TraceError) {
                    string msg = string.Format(CultureInfo.InvariantCulture,
                   "[E]AttributeBuilder Prepare ex: {0}", e);
                    Trace.WriteLine(msg, (CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info));
                }
                throw;
            }
            return sbReturn.ToString();
        }

        public virtual void Build(CRMWrapperBase wrapper4, bool publish) {
            // Declared outside the try so the catch can restore the wrapper's original prefix.
            string oldPrefix = null;
            bool prefixReset = false;
            try {
                string newPrefix = "adn";
                oldPrefix = wrapper4.SchemaNamePrefix;
                if(CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose) {
                    string msg = string.Format(CultureInfo.InvariantCulture,
                     "[V]AttributeBuilder Build BEG oldPrefix: {0}", oldPrefix);
                    Trace.WriteLine(msg, (CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info));
                }
                // The prefix is switched only when it differs, and only then is it switched back
                // afterward, also when an exception escapes to the catch below.
                if(!oldPrefix.Equals(newPrefix)) {
                    wrapper4.Util.UpdateSchemaPrefix(newPrefix);
                    prefixReset = true;
                }

                // Prepare is virtual, so this runs the subclass override, which also fills Summary
                // using Environment.NewLine line ends.
                if(!_prepared) {
                    Prepare(wrapper4, false);
                }

                // Shared fields go onto the subclass metadata: no required level, and logical
                // names lowercased from the prefixed names, e.g. "adn_CreditLimit" becomes
                // "adn_creditlimit".
                _newAttribute.SchemaName = SchemaName;
                _newAttribute.RequiredLevel = new CrmAttributeRequiredLevel();
                _newAttribute.RequiredLevel.Value = AttributeRequiredLevel.None;
                _newAttribute.EntityLogicalName = EntityName.ToLower();
                _newAttribute.LogicalName = SchemaName.ToLower();
                _newAttribute.DisplayName = CRMUtil4.CreateSingleLabel(DisplayName, LangCode);
                _newAttribute.Description = CRMUtil4.CreateSingleLabel(DefaultDescription, LangCode);

                CreateAttributeRequest createAttRequest = new CreateAttributeRequest();
                createAttRequest.EntityName = EntityName;
                createAttRequest.Attribute = _newAttribute;

                if(CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose) {
                    string msg = string.Format(CultureInfo.InvariantCulture,
                     "[V]AttributeBuilder Build SchemaName: {0}, DisplayName: {1}, LangCode: {2}, EntityName: {3}",
                     _newAttribute.SchemaName, DisplayName, LangCode, EntityName);
                    Trace.WriteLine(msg, (CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info));
                }

                // Only CrmWrapper4 can run the request. Any other wrapper reaches the else branch
                // and throws; the outer catch traces it, restores the prefix and rethrows.
                if(wrapper4 is CrmWrapper4) {
                    if(TestExists) {
                        try {
                            // A successful retrieve means the attribute exists. The prefix is put
                            // back and Build returns without creating or publishing.
                            wrapper4.adminRetrieveAttributeMetadata(_newAttribute.EntityLogicalName, _newAttribute.SchemaName);
                            if(CRMMetaTrace.Sw.TraceVerbose) {
                                string msg = string.Format(CultureInfo.InvariantCulture,
                                   "[V]AttributeBuilder Build END SchemaName: {0} existing attribute skipping create.",
                                   _newAttribute.SchemaName);
                                Trace.WriteLine(msg, (CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info));
                            }
                            if(prefixReset) {
                                wrapper4.Util.UpdateSchemaPrefix(oldPrefix);
                            }
                            return;
                        } catch(CRMNotFoundException) {
                            // not found
                            if(CRMMetaTrace.Sw.TraceVerbose) {
                                // Not found is the expected case and falls through to creation.
                                Trace.WriteLine("[V]AttributeBuilder Build TestExists doesn't exist.",
                                     (CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info));
                            }
                        } catch(Exception e) {
                            // Any other lookup failure is only traced at verbose level, and
                            // creation is still attempted.
                            if(CRMMetaTrace.Sw.TraceVerbose) {
                                string msg = string.Format(CultureInfo.InvariantCulture,
                                   "[V]AttributeBuilder Build TestExists ex : {0}", e);
                                Trace.WriteLine(msg, (CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info));
                            }
                        }

                    }
                    ((CrmWrapper4)wrapper4).adminMetaExecuteRaw(createAttRequest);
                    // The prefix is restored right after the create request and prefixReset is
                    // cleared, so a failure while publishing does not make the catch restore it a
                    // second time.
                    if(prefixReset) {
                        wrapper4.Util.UpdateSchemaPrefix(oldPrefix);
                        prefixReset = false;
                    }
                    if(publish) {
                        // Publish the entities added
                        List<String> patch = new List<string>();
                        // Only this attribute's entity is published, named by its lowercase
                        // logical name.
                        patch.Add(_newAttribute.EntityLogicalName);
                        wrapper4.Util.PublishEntities(patch);
                        if(CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose) {
                            string msg = string.Format(CultureInfo.InvariantCulture,
                             "[V]AttributeBuilderBuild  Published : {0}", _newAttribute.EntityLogicalName);
                            Trace.WriteLine(msg, (CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info));
                        }
                    }

                    if(CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose) {
                        string msg = string.Format(CultureInfo.InvariantCulture,
                         "[V]AttributeBuilder Build END Built: {0}", _newAttribute.EntityLogicalName);
                        Trace.WriteLine(msg, (CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info));
                    }
                } else {
                    if(CRMMetaTrace.Sw.TraceError) {
                        Trace.WriteLine("[E]AttributeBuilder NOT available for CRM 3",
                            (CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info));
                    }
                    throw new Exception("[E]AttributeBuilder NOT available for CRM 3");
                }

            } catch(Exception e) {
                if(CRMMetaTrace.Sw.TraceError) {
                    string msg = string.Format(CultureInfo.InvariantCulture,
                   "[E]AttributeBuilder Build ex: {0}", e);
                    Trace.WriteLine(msg, (CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info));
                }
                // Restores the wrapper's prefix only if this call changed it, then rethrows the
                // original exception.
                if(prefixReset) {
                    wrapper4.Util.UpdateSchemaPrefix(oldPrefix);
                }
                throw;
            }
        }


    }
}
