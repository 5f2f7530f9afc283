/*
 * Creates or extends a custom entity by driving one EntityBuilder, a list of AttributeBuilders and
 * a list of One2ManyRelationBuilders with the same wrapper. Prepare joins their summaries in a
 * fixed order: entity, then attributes, then relations. Build works in this order: backup, entity,
 * attributes, relations, then one final publish. Each part is built with its own publish turned
 * off, so only the single publish at the end runs. Summary and Result hold the text from the last
 * Prepare and the last completed Build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Globalization;
using ZenreNo.CRMWrapper.CRM4Meta;

namespace ZenreNo.CRMWrapper
{
    //Beta status
    /// <summary>
    /// Build custom Entity using meta data.
    /// There's two main requirements:
    /// 1) There has to be a Lookup on another entity
    /// 2) Lookup on other entity will get generic Entity name on its lookup button, to fix this use "PropertyChange" after you build.
    /// </summary>
    public class MetaDataBuilder
    {
        /// <summary>
        /// Set only by the constructors. The lists are held by reference, so items the caller adds
        /// after construction are still prepared and built.
        /// </summary>
        private EntityBuilder _eBuilder;
        private List<AttributeBuilder> _attList;
        /// <summary>
        /// Starts as an empty list, so with the two-argument constructor the relation loops in
        /// Prepare and Build do nothing.
        /// </summary>
        private List<One2ManyRelationBuilder> _relList = new List<One2ManyRelationBuilder>();
        /// <summary>
        /// When true, Build first calls BackupCustomizations and throws before changing anything if
        /// that returns false.
        /// </summary>
        private bool _Backup = true;
        private string _Summary = string.Empty;
        /// <summary>
        /// Always uses "&lt;br /&gt;" line breaks, whatever useBr was passed to Prepare.
        /// </summary>
        private string _Result = string.Empty;

        /// <summary>
        /// Backup customizations XML file (default true)
        /// </summary>
        public bool Backup
        {
            get { return _Backup; }
            set { _Backup = value; }
        }
        /// <summary>
        /// After Prepare() returns prepared summary
        /// </summary>
        public string Summary
        {
            get
            {
                return _Summary;
            }
        }
        /// <summary>
        /// After Build() returns Result
        /// </summary>
        public string Result
        {
            get
            {
                return _Result;
            }
        }
        /// <summary>
        /// Returns the same instance Build uses, so changes made through it affect the next Prepare
        /// or Build.
        /// </summary>
        public EntityBuilder eBuilder { get { return _eBuilder; } }
        public List<AttributeBuilder> attList { get { return _attList; } }

        public List<One2ManyRelationBuilder> relList { get { return _relList; } }


        /// <summary>
        /// Builds with no relationships. When verbose tracing is on, wBuilder and wattList are
        /// dereferenced for the trace message before they are stored.
        /// </summary>
        public MetaDataBuilder(EntityBuilder wBuilder, List<AttributeBuilder> wattList)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string msg = string.Format(CultureInfo.InvariantCulture,
                    "[V]MetaDataBuilder Ctor BEG Entity schemaName: {0}, Attributes Count: {1}",
                        wBuilder.SchemaName, wattList.Count);
                Trace.WriteLine(msg, CRMMetaTrace.Sw.TraceVerbose ?
                    CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            _eBuilder = wBuilder; _attList = wattList;
        }

        /// <summary>
        /// Replaces the default empty relation list with the caller's list.
        /// </summary>
        public MetaDataBuilder(EntityBuilder wBuilder, List<AttributeBuilder> wattList, List<One2ManyRelationBuilder> wrelList)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string msg = string.Format(CultureInfo.InvariantCulture,
                    "[V]MetaDataBuilder Ctor BEG Entity schemaName: {0}, Attributes Count: {1}, Relations Count: {2}",
                        wBuilder.SchemaName, wattList.Count, wrelList.Count);
                Trace.WriteLine(msg, CRMMetaTrace.Sw.TraceVerbose ?
                    CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            _eBuilder = wBuilder; _attList = wattList; _relList = wrelList;
        }

        /// <summary>
        /// Prepare before build, and returns summary.
        /// </summary>
        /// <param name="wrapper4"></param>
        /// <param name="useBr">If html use Break to new line, otherwise System Environment New Line</param>
        /// <returns></returns>
        public virtual string Prepare(CRMWrapperBase wrapper4, bool useBr)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string msg = string.Format(CultureInfo.InvariantCulture,
                    "[V]MetaDataBuilder Prepare BEG Schema: {0}, att count: {1}, rel Count: {2}",
                        _eBuilder.SchemaName, _attList.Count, _relList.Count);
                Trace.WriteLine(msg, CRMMetaTrace.Sw.TraceVerbose ?
                    CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            // For example, with useBr true, one attribute and no relations, the result is the
            // entity text, <br />, the attribute text, <br />, <br />, and then one more <br />
            // after the empty relation loop.
            StringBuilder strB = new StringBuilder();
            // EntityBuilder.Prepare returns an empty string once it has been prepared, so a second
            // call here leaves out the entity section. The earlier entity text is still in its
            // Summary property.
            strB.Append(_eBuilder.Prepare(wrapper4, useBr));
            string newLine = useBr ? "<br />" : Environment.NewLine;
            strB.Append(newLine);
            foreach (AttributeBuilder att in _attList)
            {
                strB.Append(att.Prepare(wrapper4, useBr));
                strB.Append(newLine);
            }
            strB.Append(newLine);

            // Relations are prepared after attributes, matching the order in which Build creates
            // them.
            foreach (One2ManyRelationBuilder rel in _relList)
            {
                strB.Append(rel.Prepare(wrapper4, useBr));
                strB.Append(newLine);
            }
            strB.Append(newLine);
            
            _Summary = strB.ToString();
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string msg = string.Format(CultureInfo.InvariantCulture,
                    "[V]MetaDataBuilder Prepare END : {0}", _Summary);
                Trace.WriteLine(msg, CRMMetaTrace.Sw.TraceVerbose ?
                    CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            return _Summary;
        }

        /// <summary>
        /// Build the Entity, call Prepare before this.
        /// </summary>
        /// <param name="wrapper4">like CrmWrapper 3 or 4. This object class must imelemnets CRMWrapperBase.</param>
        /// <param name="buildEntity">if true create new entity, otherwise modify existing</param>
        /// <param name="publish"></param>
        public void Build(CRMWrapperBase wrapper4, bool buildEntity, bool publish)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string msg = string.Format(CultureInfo.InvariantCulture,
                    "[V]MetaDataBuilder Build BEG buildEntity: {0}, publish: {1}", buildEntity, publish);
                Trace.WriteLine(msg, CRMMetaTrace.Sw.TraceVerbose ?
                    CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            // The backup runs before any create, so a failed backup leaves the organization
            // unchanged.
            if(Backup)
            {
                bool backedup = wrapper4.Util.BackupCustomizations();
                if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
                {
                    string msg = string.Format(CultureInfo.InvariantCulture,
                        "[V]MetaDataBuilder Build BackupCustomizations success: {0}.", backedup);
                    Trace.WriteLine(msg, CRMMetaTrace.Sw.TraceVerbose ?
                        CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }
                if (!backedup)
                {
                    //something is wrong stop here
                    string msg = "[E]MetaDataBuilder Build BackupCustomizations failed, stopping build.";
                    if (CRMMetaTrace.Sw.TraceError) { 
                        Trace.WriteLine(msg, CRMMetaTrace.Sw.TraceVerbose ?
                        CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info); 
                    }
                    throw new Exception(msg);
                }
            }
            if (buildEntity)
            {
                // Passing publish as false holds back the entity's own publish, which the single
                // publish below covers. If TestExists finds the entity already present,
                // EntityBuilder.Build returns without creating it. Then EntityID and AttributeId
                // read Guid.Empty, unless an earlier Build on the same EntityBuilder stored a
                // response.
                eBuilder.Build(wrapper4, false);
            }

            StringBuilder strB = new StringBuilder();
            // The verb reports which mode ran, not whether anything was actually created.
            strB.AppendFormat("{0} {1}", eBuilder.DisplayName, buildEntity ? "created" : "modified");
            strB.Append("<br />");

            if (buildEntity)
            {
                //get IDs
                strB.AppendFormat("Created entity ID: '{0}'", eBuilder.EntityID);
                strB.Append("<br />");
                strB.AppendFormat("Created Primary field attribut ID: '{0}'", eBuilder.AttributeId);
                strB.Append("<br />");
            }
            //create other attributes
            foreach (AttributeBuilder att in attList)
            {
                // Each attribute is marked as targeting an existing entity only in modify mode. In
                // create mode, the caller's setting is left unchanged.
                if (!buildEntity)
                {
                    att.ExistingEntity = true;
                }
                // An exception here stops the build and propagates. Items already created stay in
                // place, and nothing is published.
                att.Build(wrapper4, false);
                strB.AppendFormat("{0} attribute created", att.DisplayName);
                strB.Append("<br />");
            }
            //relationships Warning!! must Add corresponding attribute before
            foreach (One2ManyRelationBuilder rel in relList)
            {
                // A failure here also propagates before _Result is set, so Result keeps its value
                // from the previous Build.
                rel.Build(wrapper4, false);
                strB.AppendFormat("{0} lookup created", rel.LookupDisplayName);
                strB.Append("<br />");
            }

            if (publish)
            {
                List<string> entityNames = new List<string>();
                // Only the main entity's schema name is published. Other entities touched by the
                // relationships are not added to this list.
                entityNames.Add(eBuilder.SchemaName);
                wrapper4.Util.PublishEntities(entityNames);
                if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
                {
                    string msg = string.Format(CultureInfo.InvariantCulture,
                        "[V]MetaDataBuilder Build Published : {0}", eBuilder.SchemaName);
                    Trace.WriteLine(msg, CRMMetaTrace.Sw.TraceVerbose ?
                        CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }
                strB.AppendFormat("Published.");
                strB.Append("<br />");
                // The metadata cache is cleared only after a publish. A build without publish
                // leaves cached metadata as it was.
                MetadataCache.Reset();
            }

            // Assigned only when every step succeeds.
            _Result = strB.ToString();
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string msg = string.Format(CultureInfo.InvariantCulture,
                    "[V]MetaDataBuilder Build END.");
                Trace.WriteLine(msg, CRMMetaTrace.Sw.TraceVerbose ?
                    CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
        }
    }
}
