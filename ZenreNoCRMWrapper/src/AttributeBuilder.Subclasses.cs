namespace ZenreNo.CRMWrapper
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    using ZenreNo.CRMWrapper.CRM4Meta;

    /// <summary>
    /// DateTime atributo
    /// </summary>
    public class DateTimeAttributeBuilder : AttributeBuilder
    {
        #region Constructors and Destructors

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="entityName">
        /// Nome entidade
        /// </param>
        /// <param name="schemaName">
        /// Nome Schema
        /// </param>
        public DateTimeAttributeBuilder(string entityName, string schemaName) : base(entityName, schemaName)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                // InvariantCulture keeps the trace text the same whatever the thread culture is.
                var trcMessage = string.Format(CultureInfo.InvariantCulture, "[V]DateTimeAttributeBuilder Ctor BEG schemaName: {0}", schemaName);
                // The trace category is the Info category of CRMMetaTrace when that switch is
                // verbose, otherwise that of InstallTraceSwitchW. The message is written when
                // either switch is verbose.
                Trace.WriteLine(trcMessage, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

          
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Prepara um resumo para exibição, copia ou impressão
        /// </summary>
        /// <param name="useBr">
        /// Substitui NewLine por &lt;br /&gt;
        /// </param>
        /// <returns>
        /// Resumo do atributos
        /// </returns>
        public override string Prepare(CRMWrapperBase wrapper4, bool useBr)
        {
            // Layout is a header line, then the common attributes from the base, then the
            // type-specific line, then a blank line.
            var sb = new StringBuilder();

            sb.Append("Attribute DataTime");
            // With useBr the summary is HTML, and each line break is "<br />". Otherwise it is
            // Environment.NewLine. The base summary receives the same flag so both parts use one
            // style.
            string newLine = useBr ? "<br />" : Environment.NewLine;
            sb.Append(newLine);

            // Atributos comuns
            sb.Append(base.Prepare(wrapper4, useBr));

           
            sb.AppendFormat("Format: {0}{1}",_DateFormat, newLine);
            sb.Append(newLine);
            // The text is cached in _Summary as well as returned, so the last prepared summary
            // stays available after the call.
            _Summary = sb.ToString();
            return _Summary;
        }

        /// <summary>
        /// Constroi o objeto <see cref="DateTimeAttributeMetadata"/>
        /// </summary>
        /// <param name="wrapper4">
        /// The wrapper.
        /// </param>
        /// <param name="publish">
        /// Indica se deve ou não publicar a entidade pai
        /// </param>
        public override void Build(CRMWrapperBase wrapper4, bool publish)
        {
            // The attribute is stored in _newAttribute before its fields are filled, and it is the
            // same object reference, so every value set below is visible through that field when
            // base.Build runs.
            try
            {
                // Atributo
                var attribute = new DateTimeAttributeMetadata();
                // This is kept in _newAttribute so it refers to the same instance that base.Build
                // is called after. The fields below must be set before that call.
                this._newAttribute = attribute;

                // Formato Data
                attribute.Format = new CrmDateTimeFormat();
                attribute.Format.Value = this._DateFormat;

                // modo da IME (caixa de texto somente leitura, sem tradução, não editável, etc)
                attribute.ImeMode = new CrmImeMode();
                attribute.ImeMode.Value = this._AttImeMode;

                // Tipo de campo: Data/Hora
                attribute.AttributeType = new CrmAttributeType();
                // The attribute type must match the metadata class created above. Here that is
                // date/time.
                attribute.AttributeType.Value = AttributeType.DateTime;
                // The log is formatted only when a verbose switch is on, so string building is
                // skipped otherwise.
                if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
                {
                    var trcMessage = string.Format(CultureInfo.InvariantCulture, "[V]DateTimeAttributeBuilder Build _DateFormat: {0}, _AttImeMode: {1}", _DateFormat, _AttImeMode);
                    Trace.WriteLine(trcMessage, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }

                // Constroi atributos comuns
                base.Build(wrapper4, publish);
            }
            catch (Exception ex)
            {
                if (CRMMetaTrace.Sw.TraceError)
                {
                    var trcMessage = string.Format(CultureInfo.InvariantCulture, "[E]MetaDataBuilder IntegerAttributeBuilder ex: {0}", ex);
                    Trace.WriteLine(trcMessage, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }

                // A bare throw rethrows the original exception with its stack trace intact. The
                // error trace above runs only when CRMMetaTrace is at error level. Build never
                // swallows a failure, so callers must handle it themselves.
                throw;
            }
        }

        #endregion
    }
    
    /// <summary>
    /// Money atributo
    /// </summary>
    public class MoneyAttributeBuilder : AttributeBuilder
    {
        #region Constructors and Destructors

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="entityName">
        /// Nome entidade
        /// </param>
        /// <param name="schemaName">
        /// Nome Schema
        /// </param>
        public MoneyAttributeBuilder(string entityName, string schemaName) : base(entityName, schemaName)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                var trcMessage = string.Format(CultureInfo.InvariantCulture, "[V]MoneyAttributeBuilder Ctor BEG schemaName: {0}", schemaName);
                Trace.WriteLine(trcMessage, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Prepara um resumo para exibição, copia ou impressão
        /// </summary>
        /// <param name="useBr">
        /// Substitui NewLine por &lt;br /&gt;
        /// </param>
        /// <returns>
        /// Resumo do atributos
        /// </returns>
        public override string Prepare(CRMWrapperBase wrapper4, bool useBr)
        {
            // Layout is a header, the common part, one line with limits and precision, then an
            // extra break.
            var sb = new StringBuilder();

            sb.Append("Attribute Money");
            string newLine = useBr ? "<br />" : Environment.NewLine;
            sb.Append(newLine);

            // Atributos comuns
            sb.Append(base.Prepare(wrapper4, useBr));

            // Values are formatted with the current culture, because AppendFormat is given no
            // provider, so decimal separators follow the thread settings.
            sb.AppendFormat("Max value: {0}, Min value: {1}, Precision: {2}{3}", MaxMoneyValue, MinMoneyValue, Precision, newLine);
            sb.Append(newLine);
            _Summary = sb.ToString();
            return _Summary;
        }


        /// <summary>
        /// Constroi o objeto <see cref="MoneyAttributeMetadata"/>
        /// </summary>
        /// <param name="wrapper4">
        /// The wrapper.
        /// </param>
        /// <param name="publish">
        /// Indica se deve ou não publicar a entidade pai
        /// </param>
        public override void Build(CRMWrapperBase wrapper4, bool publish)
        {
            // The limits, precision, precision source and input mode are copied from the builder's
            // properties as they stand. No range check is made here, such as whether the minimum
            // is below the maximum.
            try
            {
                // atributo
                var attribute = new MoneyAttributeMetadata();
                this._newAttribute = attribute;

                // valor máximos
                attribute.MaxValue = new CrmDouble();
                attribute.MaxValue.Value = this.MaxMoneyValue;

                // valor mínimo
                attribute.MinValue = new CrmDouble();
                attribute.MinValue.Value = this.MinMoneyValue;

                // precisão (números casas decimais)
                attribute.Precision = new CrmNumber();
                attribute.Precision.Value = this.Precision;

                // origem da precisão
                attribute.PrecisionSource = new CrmNumber();
                attribute.PrecisionSource.Value = this.PrecisionSource;

                // modo da IME (caixa de texto somente leitura, sem tradução, não editável, etc)
                attribute.ImeMode = new CrmImeMode();
                attribute.ImeMode.Value = this._AttImeMode;

                attribute.AttributeType = new CrmAttributeType();
                // The attribute type must match the metadata class created above. Here that is
                // money.
                attribute.AttributeType.Value = AttributeType.Money;

                if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
                {
                    var trcMessage = string.Format(CultureInfo.InvariantCulture, "[V]MoneyAttributeBuilder Build MaxMoneyValue: {0}, MinMoneyValue: {1}, Precision: {2}", MaxMoneyValue, MinMoneyValue, Precision);
                    Trace.WriteLine(trcMessage, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }


                

                // constroi atributos comuns
                base.Build(wrapper4, publish);
            }
            catch (Exception ex)
            {
                if (CRMMetaTrace.Sw.TraceError)
                {
                    var trcMessage = string.Format(CultureInfo.InvariantCulture, "[E]MoneyAttributeBuilder Build ex: {0}", ex);
                    Trace.WriteLine(trcMessage, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }

                // This rethrows and keeps the original stack trace.
                throw;
            }
        }

        #endregion
    
    }

    /// <summary>
    /// Float atributo
    /// </summary>
    public class FloatAttributeBuilder : AttributeBuilder
    {
        #region Constructors and Destructors

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="entityName">
        /// Nome entidade
        /// </param>
        /// <param name="schemaName">
        /// Nome Schema
        /// </param>
        public FloatAttributeBuilder(string entityName, string schemaName)
            : base(entityName, schemaName)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                var trcMessage = string.Format(CultureInfo.InvariantCulture, "[V]FloatAttributeBuilder Ctor BEG schemaName: {0}", schemaName);
                Trace.WriteLine(trcMessage, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Prepara um resumo para exibição, copia ou impressão
        /// </summary>
        /// <param name="useBr">
        /// Substitui NewLine por &lt;br /&gt;
        /// </param>
        /// <returns>
        /// Resumo do atributos
        /// </returns>
        public override string Prepare(CRMWrapperBase wrapper4, bool useBr)
        {
            // Layout is a header, the common part, then limits and precision, followed by two
            // breaks.
            var sb = new StringBuilder();

            sb.Append("Attribute Float");
            string newLine = useBr ? "<br />" : Environment.NewLine;
            sb.Append(newLine);

            // Atributos comuns
            sb.Append(base.Prepare(wrapper4, useBr));

            sb.AppendFormat("Max value: {0}, Min value: {1}, Precision: {2}", MaxMoneyValue, MinMoneyValue, Precision);
            sb.Append(newLine + newLine);
            _Summary = sb.ToString();
            return _Summary;
        }


        /// <summary>
        /// Constroi o objeto <see cref="FloatAttributeMetadata"/>
        /// </summary>
        /// <param name="wrapper4">
        /// The wrapper.
        /// </param>
        /// <param name="publish">
        /// Indica se deve ou não publicar a entidade pai
        /// </param>
        public override void Build(CRMWrapperBase wrapper4, bool publish)
        {
            // The limits and precision are copied unchecked from the builder's properties.
            try
            {
                // atributo
                var attribute = new FloatAttributeMetadata();
                this._newAttribute = attribute;

                // valor máximos
                attribute.MaxValue = new CrmFloat();
                attribute.MaxValue.Value = this.MaxMoneyValue;

                // valor mínimo
                attribute.MinValue = new CrmFloat();
                attribute.MinValue.Value = this.MinMoneyValue;

                // precisão (números casas decimais)
                attribute.Precision = new CrmNumber();
                attribute.Precision.Value = this.Precision;

                // modo da IME (caixa de texto somente leitura, sem tradução, não editável, etc)
                attribute.ImeMode = new CrmImeMode();
                attribute.ImeMode.Value = this._AttImeMode;

                attribute.AttributeType = new CrmAttributeType();
                // The attribute type must match the metadata class created above. Here that is
                // float.
                attribute.AttributeType.Value = AttributeType.Float;

                if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
                {
                    var trcMessage = string.Format(CultureInfo.InvariantCulture, "[V]FloatAttributeBuilder Build MaxMoneyValue: {0}, MinMoneyValue: {1}, Precision: {2}", MaxMoneyValue, MinMoneyValue, Precision);
                    Trace.WriteLine(trcMessage, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }

                // constroi atributos comuns
                base.Build(wrapper4, publish);
            }
            catch (Exception ex)
            {
                if (CRMMetaTrace.Sw.TraceError)
                {
                    var trcMessage = string.Format(CultureInfo.InvariantCulture, "[E]FloatAttributeBuilder Build ex: {0}", ex);
                    Trace.WriteLine(trcMessage, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }

                // This rethrows and keeps the original stack trace.
                throw;
            }
        }

        #endregion

    }

    /// <summary>
    /// Decimal atributo
    /// </summary>
    public class DecimalAttributeBuilder : AttributeBuilder
    {
        #region Constructors and Destructors

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="entityName">
        /// Nome entidade
        /// </param>
        /// <param name="schemaName">
        /// Nome Schema
        /// </param>
        public DecimalAttributeBuilder(string entityName, string schemaName)
            : base(entityName, schemaName)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                var trcMessage = string.Format(CultureInfo.InvariantCulture, "[V]DecimalAttributeBuilder Ctor BEG schemaName: {0}", schemaName);
                Trace.WriteLine(trcMessage, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Prepara um resumo para exibição, copia ou impressão
        /// </summary>
        /// <param name="useBr">
        /// Substitui NewLine por &lt;br /&gt;
        /// </param>
        /// <returns>
        /// Resumo do atributos
        /// </returns>
        public override string Prepare(CRMWrapperBase wrapper4, bool useBr)
        {
            // Layout is a header, the common part, then limits and precision, followed by two
            // breaks.
            var sb = new StringBuilder();

            sb.Append("Attribute Decimal");
            string newLine = useBr ? "<br />" : Environment.NewLine;
            sb.Append(newLine);

            // Atributos comuns
            sb.Append(base.Prepare(wrapper4, useBr));

            sb.AppendFormat("Max value: {0}, Min value: {1}, Precision: {2}", MaxMoneyValue, MinMoneyValue, Precision);
            sb.Append(newLine + newLine);
            _Summary = sb.ToString();
            return _Summary;
        }


        /// <summary>
        /// Constroi o objeto <see cref="DecimalAttributeMetadata"/>
        /// </summary>
        /// <param name="wrapper4">
        /// The wrapper.
        /// </param>
        /// <param name="publish">
        /// Indica se deve ou não publicar a entidade pai
        /// </param>
        public override void Build(CRMWrapperBase wrapper4, bool publish)
        {
            // The limits and precision are copied unchecked from the builder's properties.
            try
            {
                // atributo
                var attribute = new DecimalAttributeMetadata();
                this._newAttribute = attribute;

                // valor máximos
                attribute.MaxValue = new CrmDouble();
                attribute.MaxValue.Value = this.MaxMoneyValue;

                // valor mínimo
                attribute.MinValue = new CrmDouble();
                attribute.MinValue.Value = this.MinMoneyValue;

                // precisão (números casas decimais)
                attribute.Precision = new CrmNumber();
                attribute.Precision.Value = this.Precision;               

                attribute.AttributeType = new CrmAttributeType();
                // The attribute type must match the metadata class created above. Here that is
                // decimal.
                attribute.AttributeType.Value = AttributeType.Decimal;
                if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
                {
                    var trcMessage = string.Format(CultureInfo.InvariantCulture, "[V]DecimalAttributeBuilder Build MaxMoneyValue: {0}, MinMoneyValue: {1}, Precision: {2}", MaxMoneyValue, MinMoneyValue, Precision);
                    Trace.WriteLine(trcMessage, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }

                // constroi atributos comuns
                base.Build(wrapper4, publish);
            }
            catch (Exception ex)
            {
                if (CRMMetaTrace.Sw.TraceError)
                {
                    var trcMessage = string.Format(CultureInfo.InvariantCulture, "[E]DecimalAttributeBuilder Build ex: {0}", ex);
                    Trace.WriteLine(trcMessage, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }

                // This rethrows and keeps the original stack trace.
                throw;
            }
        }

        #endregion

    }

    /// <summary>
    /// Bool atributo
    /// </summary>
    public class BoolAttributeBuilder : AttributeBuilder
    {

        #region Constructors and Destructors

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="entityName">
        /// Nome entidade
        /// </param>
        /// <param name="schemaName">
        /// Nome Schema
        /// </param>
        public BoolAttributeBuilder(string entityName, string schemaName):base(entityName,schemaName)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
                {
                    var trcMessage = string.Format(CultureInfo.InvariantCulture, "[V]BoolAttributeBuilder Ctor BEG schemaName: {0}", schemaName);
                    Trace.WriteLine(trcMessage, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }
            
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Prepara um resumo para exibição, copia ou impressão
        /// </summary>
        /// <param name="useBr">
        /// Substitui NewLine por &lt;br /&gt;
        /// </param>
        /// <returns>
        /// Resumo do atributos
        /// </returns>
        public override string Prepare(CRMWrapperBase wrapper4, bool useBr)
        {
            // Layout is a header, the common part, then the texts and values of both options.
            var sb = new StringBuilder();

            sb.Append("Attribute Bool");
            string newLine = useBr ? "<br />" : Environment.NewLine;
            sb.Append(newLine);

            // Atributos comuns
            sb.Append(base.Prepare(wrapper4, useBr));

            // descrição das caixas de opções de true e false
            sb.AppendFormat("True option Text: {0}, value: {1}, False option value: {2}, value: {3}", TrueOptionText, TrueOptionValue, FalseOptionText, FalseOptionValue);
            sb.Append(newLine + newLine);
            _Summary = sb.ToString();
            return _Summary;
        }


        /// <summary>
        /// Constroi o objeto <see cref="BooleanAttributeMetadata"/>
        /// </summary>
        /// <param name="wrapper4">
        /// The wrapper.
        /// </param>
        /// <param name="publish">
        /// Indica se deve ou não publicar a entidade pai
        /// </param>
        public override void Build(CRMWrapperBase wrapper4, bool publish)
        {
            // The false option is set before the true option. Both must exist before the common
            // build step.
            try
            {
                 // Atributo
                 var attribute = new BooleanAttributeMetadata();
                 // Both options get a label in LangCode and an explicit numeric value. The values
                 // come from the builder's properties and are not checked here for being distinct
                 // from each other.
                 this._newAttribute = attribute;
                
                 // caixas de opções de falso
                 attribute.FalseOption = new Option();
                 attribute.FalseOption.Label = CRMUtil4.CreateSingleLabel(FalseOptionText, LangCode);
                 attribute.FalseOption.Value = new CrmNumber();
                 attribute.FalseOption.Value.Value = FalseOptionValue;

                // caixas de opções de true
                attribute.TrueOption = new Option();
                attribute.TrueOption.Label = CRMUtil4.CreateSingleLabel(TrueOptionText, LangCode);
                attribute.TrueOption.Value = new CrmNumber();
                attribute.TrueOption.Value.Value = TrueOptionValue;

                // Tipo de campo: Booleano
                attribute.AttributeType = new CrmAttributeType();
                // The attribute type must match the metadata class created above. Here that is
                // boolean.
                attribute.AttributeType.Value = AttributeType.Boolean;

                  if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
                    {
                        var trcMessage = string.Format(CultureInfo.InvariantCulture, "[V]DecimalAttributeBuilder Build FalseOptionText: {0}, FalseOptionValue: {1}, TrueOptionText: {2}, TrueOptionValue: {3}", FalseOptionText, FalseOptionValue, TrueOptionText, TrueOptionValue);
                        Trace.WriteLine(trcMessage, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                    }

                 // Constroi atributos comuns
                 base.Build(wrapper4, publish);
            }
            catch (Exception ex)
            {
                if (CRMMetaTrace.Sw.TraceError)
                {
                    var trcMessage = string.Format(CultureInfo.InvariantCulture, "[E]BooleanAttributeMetadata Build ex: {0}", ex);
                    Trace.WriteLine(trcMessage, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }

                // This rethrows and keeps the original stack trace.
                throw;
            }
        }

        #endregion
    }

    /// <summary>
    /// Picklist atributo
    /// </summary>
    public class PickListAttributeBuilder : AttributeBuilder
    {

        #region Constructors and Destructors

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="entityName">
        /// Nome entidade
        /// </param>
        /// <param name="schemaName">
        /// Nome Schema
        /// </param>
        public PickListAttributeBuilder(string entityName, string schemaName)
            : base(entityName, schemaName)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                var trcMessage = string.Format(CultureInfo.InvariantCulture, "[V]PickListAttributeBuilder Ctor BEG schemaName: {0}", schemaName);
                Trace.WriteLine(trcMessage, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Prepara um resumo para exibição, copia ou impressão
        /// </summary>
        /// <param name="useBr">
        /// Substitui NewLine por &lt;br /&gt;
        /// </param>
        /// <returns>
        /// Resumo do atributos
        /// </returns>
        public override string Prepare(CRMWrapperBase wrapper4, bool useBr)
        {
            // Layout is a header, the common part, an "Options:" line, one line per option, then a
            // blank line.
            var sb = new StringBuilder();

            sb.Append("Attribute PickList");
            string newLine = useBr ? "<br />" : Environment.NewLine;
            sb.Append(newLine);

            // Atributos comuns
            sb.Append(base.Prepare(wrapper4, useBr));

            // opções
            sb.Append("Options:");
            sb.Append(newLine);
            // The values printed here are computed, not read from built options, so they match
            // Build only while both use index plus one. For example, the third entry prints Value:
            // 3.
            for (int i = 0; i < this.PickListOptions.Length; i++)
            {
                sb.AppendFormat("Text: {0}, Value: {1}.", this.PickListOptions[i], i+1);
                sb.Append(newLine);
            }
            sb.Append(newLine);
            _Summary = sb.ToString();
            return _Summary;
        }


        /// <summary>
        /// Constroi o objeto <see cref="PicklistAttributeMetadata"/>
        /// </summary>
        /// <param name="wrapper4">
        /// The wrapper.
        /// </param>
        /// <param name="publish">
        /// Indica se deve ou não publicar a entidade pai
        /// </param>
        public override void Build(CRMWrapperBase wrapper4, bool publish)
        {
            // Options are built in array order, and each value is its index plus one. For example,
            // PickListOptions {"Low", "Mid", "High"} gives Low=1, Mid=2, High=3. Reordering or
            // inserting entries therefore changes the stored value of every later option. A null
            // PickListOptions throws NullReferenceException, which is traced and rethrown. An
            // empty array yields a picklist with zero options.
            try
            {
                    // atributo
                    var attribute = new PicklistAttributeMetadata();
                    this._newAttribute = attribute;

                    // array de opções
                    attribute.Options = new Option[this.PickListOptions.Length];
                    if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
                        {
                            var trcMessage = string.Format(CultureInfo.InvariantCulture, "[V]PickListAttributeBuilder Build PickListOptions.Length: {0}", PickListOptions.Length);
                            Trace.WriteLine(trcMessage, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                        }

                    for (int i = 0; i < this.PickListOptions.Length; i++)
                    {
                            var option = new Option();

                            // valor da opção
                            option.Value = new CrmNumber();
                            // This numbering starts at one and must stay in step with the "Value:
                            // i+1" text in Prepare, or the summary will show different numbers
                            // from what is created.
                            option.Value.Value = i + 1;

                            // descrição da opção
                            option.Label = CRMUtil4.CreateSingleLabel(PickListOptions[i], LangCode);

                            // adiciona na lista
                            attribute.Options[i] = option;
                            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
                            {
                                var trcMessage = string.Format(CultureInfo.InvariantCulture, "[V]PickListAttributeBuilder Build ,PickListOptions[{0}]: {1}, LangCode: {2}", i, PickListOptions[i], LangCode);
                                Trace.WriteLine(trcMessage, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                            }
                    }

                    // Tipo de campo
                    attribute.AttributeType = new CrmAttributeType();
                    // The type is set after the options are filled and before the common build
                    // step runs.
                    attribute.AttributeType.Value = AttributeType.Picklist;

                // constroi atributos comuns
                base.Build(wrapper4, publish);
               
            }
            catch (Exception ex)
            {
                if (CRMMetaTrace.Sw.TraceError)
                {
                    var trcMessage = string.Format(CultureInfo.InvariantCulture, "[E]PickListAttributeBuilder Build ex: {0}", ex);
                    Trace.WriteLine(trcMessage, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }

                // This rethrows and keeps the original stack trace.
                throw;
            }
        }

        #endregion
    }
}
