/*
 * Wraps the CRM entity "adn_image" as a dynamic entity. Typed properties read and write a keyed
 * property bag through base-class helpers, and most attribute getters throw when their key is
 * absent. The file also describes the entity and its four custom attributes for creation, and
 * provides install steps. One step creates portal pages and modules and adds an IFrame tab to the
 * entity form, one adds the custom fields to the form, and one adds a site map sub area. A nested
 * factory builds instances from a wrapper or reset handler with a name, a GUID or a loaded entity,
 * and the static constructor creates it when the type is first used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics ;
using System.Xml ;

using ZenreNo.CRMWrapper.CRMImage;
using ZenreNo.CRMWrapper;
using ZenreNo.Helpers;
using ZenreNo.Configuration;
using ZenreNo.Diagnostics;
using ZenreNo.Settings ;
using ZenreNo.Core ;

namespace ZenreNo.CRMWrapper.CRMImage
{
	// why public? because use in other template code generation
		public class ADNDynImage : DynEntity
	{
		/// <summary>
		/// Simply create the factory, in a static constructor, in a static variable, called Ftor see UI
		/// This approch is designed to prevent us from manually format the typename and
		/// to use the Ftor class when we have a code file wich use one of the base class of DynaType,
		/// thus preventing casting all the time and preventing using generic format.
		/// </summary>
		static ADNDynImage()
		{
			// The static constructor runs once, before the first use of ADNDynImage, so an Ftor is
			// created before any instance. The instance is not stored here, so whatever makes it
			// reachable happens in the DFactor constructor.
			new Ftor(); //assign the Ftor static class
		}

		/// <summary>
		/// Returns true to match the owningbusinessunit lookup defined under Traits.
		/// </summary>
		public override bool HasOwningBusinessUnitProperty
			{
			get	{ return true ; }
			}

		//constructor to dynamically create
		public ADNDynImage() : base()
			{
			}

		//constructor to dynamically create with name
		public ADNDynImage(CRMWrapperBase w, string name) :base(w, "adn_image")
			{
			// Setting adn_name here fills the primary field, the same one that name and
			// PrimaryFieldStringValue read.
			AddStringProperty("adn_name", name) ;
			}

		//constructor to dynamically create with crmId
		public ADNDynImage(CRMWrapperBase w, Guid CrmId) :base(w, "adn_image", CrmId)
			{
			}

		//constructor to dynamically create from data base
		public ADNDynImage(CRMWrapperBase w, InternalDynamicEntity dEntity,
					 PropertyDescriptorCollection wcolumnDescriptors,
					 InternalColumnSet  s) : base(w, dEntity, wcolumnDescriptors, s)
			{
			}



		//constructor to dynamically create with name
		public ADNDynImage(ResetWrapperHandler fn, string name) :base(fn, "adn_image")
			{
			AddStringProperty("adn_name", name) ;
			}

		//constructor to dynamically create with crmId
		public ADNDynImage(ResetWrapperHandler fn, Guid CrmId) :base(fn, "adn_image", CrmId)
			{
			}

		//constructor to dynamically create from data base
		public ADNDynImage(ResetWrapperHandler fn, InternalDynamicEntity dEntity,
					 PropertyDescriptorCollection wcolumnDescriptors,
					 InternalColumnSet  s) :base(fn, dEntity, wcolumnDescriptors, s)
			{
			}

		/// <summary>
		/// The GUID key is kept as a key property in the bag. SetCrmIdProperty and
		/// PrimaryKeyGuidValue both go through it, so all three share one value.
		/// </summary>
		[CrmDyn("adn_image")]
		public Guid adn_imageid
			{
			get {return KeyPropertyValue("adn_imageid") ;}
			set {AddKeyProperty("adn_imageid", value) ;}
			}

		/// <summary>
		/// When the base class assigns a CRM id, it lands in adn_imageid.
		/// </summary>
		protected override void SetCrmIdProperty(Guid crmId)
			{
			adn_imageid = crmId;
			}
		public override Guid PrimaryKeyGuidValue
			{
			get { return adn_imageid ; }
			set { adn_imageid = value ; }
			}

		/// <summary>
		/// The getter always returns "adn_name" whatever was passed to the setter, because the
		/// setter hands the value to the base class.
		/// </summary>
		public override string PrimaryFieldName
			{
			get { return "adn_name"; }
			set { base.PrimaryFieldName = value ; }
			}
		public override string PrimaryFieldStringValue
			{
			// Forwards to name, so it reads and writes the adn_name string property.
			get { return name ; }
			set { name = value ; }
			}

		public override string name
			{
			get { return StringPropertyValue("adn_name") ; }
			set { AddStringProperty("adn_name", value) ; }
			}

		/// <summary>
		/// Both sides are fixed: the getter returns "adn_image", and the setter stores that same
		/// literal whatever value is given.
		/// </summary>
		public override string SchemaName
			{
			get { return "adn_image" ; }
			set { _SchemaName = "adn_image" ; }
			}

		#region Attributes
		// anyway to specify this? may be to force only the getter to be defined
		[CrmDyn("adn_image")]
		public int adn_externalid
			{
			// Works only when the adn_externalid column was loaded into the bag. If it is missing,
			// an error line is traced (when error tracing is on) and an exception is thrown, so
			// callers must request this column.
			get {
				if (ContainsKey("adn_externalid")) //I prefer accessing the propertybag value than the entity proper=ty
					return NumberPropertyValue("adn_externalid") ;
				else
					{
					if (ZenreNo.CRMWrapper.CRMTraceSwitch.Sw.TraceError)
						Trace.WriteLine("[E]DynImage adn_externalid not found", ZenreNo.CRMWrapper.CRMTraceSwitch.Sw.Info) ;
					throw new Exception("[E]DynImage adn_externalid not found") ;
					}
				}
			set	{
					AddNumberProperty("adn_externalid", value) ;
					}

			}

		// anyway to specify this? may be to force only the getter to be defined
		[CrmDyn("adn_image")]
		public int adn_category
			{
			// Returns the picklist's integer value; adn_categoryName reads the same key but
			// returns the option's label instead.
			get {
				if (ContainsKey("adn_category")) //I prefer accessing the propertybag value than the entity proper=ty
					return PicklistPropertyIntValue("adn_category") ; //here no value in form not a string but an enum.toString(i)
				else
					{
					if (ZenreNo.CRMWrapper.CRMTraceSwitch.Sw.TraceError)
						Trace.WriteLine("[E]DynImage adn_category not found", ZenreNo.CRMWrapper.CRMTraceSwitch.Sw.Info) ;
					throw new Exception("[E]DynImage adn_category not found") ;
					}
				}
			set	{
					AddPicklistProperty("adn_category", value) ;
					}
			}

		public string adn_categoryName
			{
			get {
				// Uses the same ContainsKey check as adn_category, so both throw together when the
				// category was not loaded.
				if (ContainsKey("adn_category")) //I prefer accessing the propertybag value than the entity property
					return PicklistPropertyNameValue("adn_category") ;
				else
					{
					if (ZenreNo.CRMWrapper.CRMTraceSwitch.Sw.TraceError)
						Trace.WriteLine("[E]DynImage adn_category not found", ZenreNo.CRMWrapper.CRMTraceSwitch.Sw.Info) ;
					throw new Exception("[E]DynImage adn_category not found") ;
					}
				}
			}

		// anyway to specify this? may be to force only the getter to be defined
		[CrmDyn("adn_image")]
		public string adn_thumbnail
			{
			get {
				// Unlike the other attributes, this one tests the indexer for null instead of
				// ContainsKey, so a key that is present but holds null also throws.
				if (this["adn_thumbnail"] != null)
					{
					return StringPropertyValue("adn_thumbnail") ; //I prefer accessing the propertybag value than the entity proper=ty
					}
				else
					{
					if (ZenreNo.CRMWrapper.CRMTraceSwitch.Sw.TraceError)
						Trace.WriteLine("[E]DynImage adn_thumbnail not found", ZenreNo.CRMWrapper.CRMTraceSwitch.Sw.Info) ;
					throw new Exception("[E]DynImage adn_thumbnail not found") ;
					}
				}
			set	{
					AddStringProperty("adn_thumbnail", value) ;
					}
			}

		// anyway to specify this? may be to force only the getter to be defined
		[CrmDyn("adn_image")]
		public int adn_imagelib
			{
			get {
				// The property is named adn_imagelib, but it reads and writes the bag key and CRM
				// attribute adn_imagelibid.
				if (ContainsKey("adn_imagelibid")) //I prefer accessing the propertybag value than the entity proper=ty
					return NumberPropertyValue("adn_imagelibid") ;
				else
					{
					if (ZenreNo.CRMWrapper.CRMTraceSwitch.Sw.TraceError)
						Trace.WriteLine("[E]DynImage adn_imagelibid not found", ZenreNo.CRMWrapper.CRMTraceSwitch.Sw.Info) ;
					throw new Exception("[E]DynImage adn_imagelibid not found") ;
					}
				}
			set	{
					AddNumberProperty("adn_imagelibid", value) ;
					}

			}

		#endregion //Attributes

		#region Traits

		/// <summary>
		/// The setter stores a lookup that targets the businessunit entity; owningbusinessunitName
		/// reads the display name of that same lookup.
		/// </summary>
		[CrmDyn("account")]
		public Guid owningbusinessunit
			{
			get	{
				return LookupPropertyValue("owningbusinessunit") ;
				}
			set	{
				AddLookupProperty("owningbusinessunit", "businessunit", value) ;
				}
			}

		public string owningbusinessunitName
			{
			get { return LookupPropertyName("owningbusinessunit") ; }
			}

		#endregion

		#region Auxiliary properties

		public ArrayList CategoryList
			{
			get	{
				if (ZenreNo.CRMWrapper.CRMTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine("[V]ADNDynImage CategoryList BEG.", ZenreNo.CRMWrapper.CRMTraceSwitch.Sw.Info) ;
				// Asks the wrapper for the adn_category options on every read; nothing is cached
				// here.
				return wrapper.Util.ListFromPickList("adn_category", "adn_image") ;
				}
			}

		#endregion //Auxiliary properties

		#region DefaultCrmMetaData

		public override bool HasBuilder
			{
			get	{ return true ; }
			}

		public override System.Collections.Generic.List<MetaDataBuilder> Builder
			{
			// Each read builds a new list holding one MetaDataBuilder: the adn_image entity plus
			// four attributes. These are the category picklist, two integer fields (adn_externalid
			// and adn_imagelibid) and the adn_thumbnail string.
			get {
				//first entity
				EntityBuilder entityBuilder = new EntityBuilder("adn_image") ;
				entityBuilder.Description = "ZenreNo Imagine Crm Associated entity." ;
				entityBuilder.DisplayName = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "IMAGE_DISPLAYNAME", "Image");
				entityBuilder.DisplayCollectionName = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "IMAGE_DISPLAYCOLNAME", "Images");
				entityBuilder.PrimaryFieldName = "adn_name" ;
				entityBuilder.PrimaryFieldDisplayName = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "IMAGE_PRIMARYDISPLAYNAME", "Name");
				// The primary name length limit and, further down, the thumbnail length limit both
				// come from ImStr constants.
				entityBuilder.MaxLength = ZenreNo.CRMImage.ImStr.ImagePrimaryMaxLen ;

				//then attributes
				List<AttributeBuilder> attributes = new List<AttributeBuilder>() ;

				// The options are listed in this order and match the category picklist read back
				// by adn_category and CategoryList.
				PickListAttributeBuilder pickListAttributeBuilder =
					new PickListAttributeBuilder("adn_image", "adn_category")	{
						DisplayName = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "IMAGE_CATEGORY", "Category"),
						DisplayCollectionName = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "IMAGE_CATEGORIES", "Categories"),
						PickListOptions =
							new string[]	{
									"None",
									"Nature",
									"Technology",
									"Business",
									"Familly"
									}
						};
				attributes.Add(pickListAttributeBuilder) ;

				IntegerAttributeBuilder intAttributeBuilder =
					new IntegerAttributeBuilder("adn_image", "adn_externalid")	{
						DisplayName = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "IMAGE_EXTERNALID", "External Id"),
						DisplayCollectionName = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "IMAGE_EXTERNALIDS", "External Ids")
							};
				attributes.Add(intAttributeBuilder) ;

				// The integer builder variable is reused for the second integer attribute after
				// the first one is added.
				intAttributeBuilder =
					new IntegerAttributeBuilder("adn_image", "adn_imagelibid")	{
						DisplayName = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "IMAGE_LIBID", "Library Id"),
						DisplayCollectionName = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "IMAGE_LIBIDS", "Library Ids")
						} ;
				attributes.Add(intAttributeBuilder) ;

				StringAttributeBuilder stringAttributeBuilder =
					new StringAttributeBuilder("adn_image", "adn_thumbnail")	{
						DisplayName = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "IMAGE_THUMBNAIL", "Thumbnail"),
						DisplayCollectionName = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "IMAGE_THUMBNAILDS", "Thumbnails"),
						MaxLength = ZenreNo.CRMImage.ImStr.ImageThumbnailMaxLen
						} ;
				attributes.Add(stringAttributeBuilder) ;

				MetaDataBuilder dynMetaData = new MetaDataBuilder(entityBuilder, attributes) ;

				List<MetaDataBuilder> metaDataList= new List<MetaDataBuilder>() ;
				metaDataList.Add(dynMetaData) ;

				return metaDataList ;
				}
			}

		#endregion //DefaultCrmMetaData

		#region CreateFirstPage

		public override bool HasIFrameBuilder
			{
			get	{ return true ; }
			}

		public override Guid IFrameGuid
			{
			// A fixed GUID, also used in InsertIFrame to register and look up the module
			// definition placed on the single IFrame page.
			get	{ return new Guid ("{02287BDB-1B05-41b4-85C9-3834A8CCCE57}") ; }
			}

		/// <summary>
		/// Creates three pages under the image menu page, each holding a module, plus an "IFrame
		/// Pages" parent with one child page. It then adds an IFrame to the adn_image form that
		/// points at that child page and saves the form. It returns true without creating anything
		/// when the IFrame tab already exists.
		/// </summary>
		public override bool InsertIFrame (int PortalID, IDictionary stateSaver,
											 bool publishCustom, bool publishSiteMap, bool publishIsv)
			{
			if (ZenreNo.Diagnostics.InstallTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"[V]ADNDynImage InsertIFrame BEG PortalID: {0}.", PortalID), ZenreNo.Diagnostics.InstallTraceSwitch.Sw.Info) ;
			PagesDB p =  new PagesDB() ;
			ModulesDB m = new ModulesDB() ;

			CrmUtil4Form crmForm = new CrmUtil4Form((CrmWrapper4)wrapper, "adn_image") ;

			crmForm.entityDisplayName = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "IMAGE_DISPLAYNAME", "Image");

			ImportExportXml crmDestImportXml = crmForm.Init() ;

			// This trace line is written without checking TraceVerbose, unlike the other verbose
			// lines here.
			Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
				"[V]ADNDynImage InsertIFrame testing Tab presence iFrameTabName: {0}.",
				crmForm.iFrameTabName), ZenreNo.Diagnostics.InstallTraceSwitch.Sw.Info) ;

			// A non-null tab means an earlier run already installed it, so the method stops before
			// adding any pages or modules.
			if (crmForm.ExistTab(crmForm.iFrameTabName) != null)
				{
				if (ZenreNo.Diagnostics.InstallTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
						"[V]ADNDynImage InsertIFrame Tab already created for PortalID: {0}.", PortalID), ZenreNo.Diagnostics.InstallTraceSwitch.Sw.Info) ;
				return true ;
				}

			Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
				"[V]ADNDynImage InsertIFrame Tab not found, creating iFrameTabName: {0}.",
				crmForm.iFrameTabName), ZenreNo.Diagnostics.InstallTraceSwitch.Sw.Info) ;
			bool isAvailable = false ;

			IDataReader dataReader = null;
			// isAvailable becomes true only when the menu page row has a PortalID equal to
			// CommonPortalID. A DBNull PortalID or any exception leaves it false; the exception is
			// traced and not rethrown.
			try
				{
				dataReader = p.GetPortalPage(StStr.PageImageManMenuID);

				dataReader.Read() ;

				if (dataReader["PortalID"] != DBNull.Value)
					isAvailable = (StStr.CommonPortalID == (int)dataReader["PortalID"]) ;
				}
			catch (Exception e1)
				{
				if (ZenreNo.Diagnostics.InstallTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
						"[E]ADNDynImage InsertIFrame GetPortalPage ex: {0}", e1), ZenreNo.Diagnostics.InstallTraceSwitch.Sw.Info) ;
				}
			finally
				{
				// The reader is closed whether or not the read succeeded.
				if (dataReader != null) dataReader.Close() ;
				}
			if (!isAvailable)
				{
				// The menu page is recovered into the common portal and given its English and
				// French descriptions before child pages are added under it.
				p.RecoverPage(StStr.PageImageManMenuID, StStr.CommonPortalID, 0, 0) ;
				p.UpdatePageSettings(StStr.PageImageManMenuID, "PAGEMETADESCRIPTION_EN", "Main menu for Imagine CRM package.") ;
				p.UpdatePageSettings(StStr.PageImageManMenuID, "PAGEMETADESCRIPTION_FR", "Menu principal du package Imagine CRM.") ;
				}


			//first page creation
			int newPageId = p.AddPage(PortalID, StStr.PageImageManMenuID, // 950 = DefaultAdmin.aspx ==> will not be visible for non Imagine CRM pages.
				"Imagine CRM", "DefaultSkin", 10, 3, 0, 0, 0, 0, 0, DBAllUser);

			p.UpdatePageSettings(newPageId, "PAGEMETADESCRIPTION_EN", "Add, Update, Delete Images in a same library.") ;
			p.UpdatePageSettings(newPageId, "PAGEMETADESCRIPTION_FR", "Ajouter, Modifier, Supprimer les images dans une librairie.") ;

			//go for the module definitions
			Guid CrmImageGuid = new Guid("{D76D2022-5C9F-4923-B187-A65D9DC04A06}"); //The Guid describing the Crm Image module in the Guids constant file
			// Each module follows the same order: update the definition for the portal, look up
			// its id by GUID, then add the module to the new page's content pane.
			m.UpdateModuleDefinitions(CrmImageGuid, PortalID, true); //subject to error? don't thing
			int moduleDefId = m.GetModuleDefinitionByGuid(PortalID, CrmImageGuid);
			int newModuleId = m.AddModule(newPageId, 1, 0, "contentpane", "Imagine CRM",
				moduleDefId, 0, DBAdmin2, DBAllUser2, DBAdmin2, DBAdmin2, DBAdmin2, DBAdmin2, DBAdmin2, false, false); //subject to error? don't thing
			// Keeps the first module's id, because the IFrame module is later tied to it.
			int moduleIDCrmImage = newModuleId ;

			if (ZenreNo.Diagnostics.InstallTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"[V]ADNDynImage InsertIFrame CrmImageGuid moduleDefId: {0}, ModuleID: {1}.", moduleDefId, newModuleId), ZenreNo.Diagnostics.InstallTraceSwitch.Sw.Info) ;

			//second page creation
			newPageId = p.AddPage(PortalID, StStr.PageImageManMenuID, // 950 = DefaultAdmin.aspx ==> will not be visible for non Imagine CRM pages.
				"Crm Add Image", "DefaultSkin", 20, 3, 0, 0, 0, 0, 0, DBAllUser);

			p.UpdatePageSettings(newPageId, "PAGEMETADESCRIPTION_EN", "Attach an image library to an entity.") ;
			p.UpdatePageSettings(newPageId, "PAGEMETADESCRIPTION_FR", "Lier une librairie images à une entité.") ;

			//go for the module definitions
			Guid CrmAddImageGuid = new Guid("{59490794-4C15-476a-B2AD-1B973258295E}"); //The Guid describing the Crm Image module in the Guids constant file
			m.UpdateModuleDefinitions(CrmAddImageGuid, PortalID, true); //subject to error? don't thing
			moduleDefId = m.GetModuleDefinitionByGuid(PortalID, CrmAddImageGuid);
			newModuleId = m.AddModule(newPageId, 1, 0, "contentpane", "Add Image",
				moduleDefId, 0, DBAdmin2, DBAllUser2, DBAdmin2, DBAdmin2, DBAdmin2, DBAdmin2, DBAdmin2, false, false); //subject to error? don't thing

			if (ZenreNo.Diagnostics.InstallTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"[V]ADNDynImage InsertIFrame CrmAddImageGuid moduleDefId: {0}, ModuleID: {1}.", moduleDefId, newModuleId), ZenreNo.Diagnostics.InstallTraceSwitch.Sw.Info) ;


			//third page creation for the IFrame

			int IframeParentPageID = p.AddPage(PortalID, StStr.PageImageManMenuID, // 950 = DefaultAdmin.aspx ==> will not be visible for non Imagine CRM pages.
				"IFrame Pages", "DefaultSkin", 30, 3, 0, 0, 0, 0, 0, DBAllUser);

			// Stores the IFrame parent page id as a string portal setting.
			new PortalsDB().UpdatePortalSetting(PortalID, "IMG_IFRAMEPAGEMENU", IframeParentPageID.ToString()) ;

			// The single IFrame page is a child of the "IFrame Pages" parent, not of the menu
			// page.
			newPageId = p.AddPage(PortalID, IframeParentPageID,
				"Image Single IFrame Page", "DefaultSkin", 10, 3, 0, 0, 0, 0, 0, DBAllUser);

			//go for the module definitions
			m.UpdateModuleDefinitions(IFrameGuid, PortalID, true); //subject to error? don't thing
			moduleDefId = m.GetModuleDefinitionByGuid(PortalID, IFrameGuid);
			newModuleId = m.AddModule(newPageId, 1, 0, "contentpane", "Image Single",
				moduleDefId, 0, DBAdmin2, DBAllUser2, DBAdmin2, DBAdmin2, DBAdmin2, DBAdmin2, DBAdmin2, false, false); //subject to error? don't thing
			// Ties the IFrame module to the first module's id through UpdateModuleSettingsID.
			m.UpdateModuleSettingsID(newModuleId, moduleIDCrmImage) ;

			if (ZenreNo.Diagnostics.InstallTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"[V]ADNDynImage InsertIFrame IFrameGuid moduleDefId: {0}, ModuleID: {1}.", moduleDefId, newModuleId), ZenreNo.Diagnostics.InstallTraceSwitch.Sw.Info) ;

			crmForm.entityDisplayName = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "IMAGE_DISPLAYNAME", "Image");

			// By this point newPageId holds the single IFrame page, so that is the id returned to
			// the caller.
			stateSaver["PageId"] = newPageId ;

			// The IFrame URL targets the single IFrame page with the custom attribute "ucrm=1".
			string urliFrame = HttpUrlBuilder.BuildUrlWithCustomAttributes(newPageId, string.Format("{0}=1", "ucrm")) ;
			bool result = crmForm.AddNewIframeNoImport(urliFrame);

			// The result from AddNewIframeNoImport is overwritten here, so the method's return
			// value reflects only Save.
			result = crmForm.Save(crmDestImportXml, publish: publishCustom) ;
			if (ZenreNo.Diagnostics.InstallTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"[V]ADNDynImage InsertIFrame END Result: {0}", result), ZenreNo.Diagnostics.InstallTraceSwitch.Sw.Info) ;

			return result ;
			}

		#endregion CreateFirstPage

		#region CustomizeForm

		public override bool HasFormCustomizer
			{
			get	{ return true ; }
			}

		/// <summary>
		/// Changes the form only when adn_category is not already in the first tab and section. In
		/// that case it adds the category there, creates an Admin tab with a Parameters section for
		/// the other three fields, and saves. Otherwise it returns true without saving.
		/// </summary>
		public override bool CustomizeForm(IDictionary stateSaver, bool publishCustom, bool publishSiteMap, bool publishIsv)
			{
			if (ZenreNo.Diagnostics.InstallTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]ADNDynImage CustomizeForm BEG.", ZenreNo.Diagnostics.InstallTraceSwitch.Sw.Info) ;

			CrmUtil4Form crmForm = new CrmUtil4Form((CrmWrapper4)wrapper, "adn_image") ;

			ImportExportXml crmDestImportXml = crmForm.Init() ;

			bool result = true ;

			// logicalName is reused as the display label for each field added below.
			string logicalName = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "IMAGE_CATEGORY", "Category");
			if (!crmForm.ExistAttributeInFirstTabAndSection("adn_category"))
				{
				crmForm.AddAttributeInFirstTabAndSection("adn_category",
					logicalName, AttributeInternalType.Picklist, 1, 1) ;
				XmlElement adminTabElement = crmForm.AddNewTab("Admin") ;
				XmlElement parametersSectionElement = crmForm.AddNewSection(adminTabElement, "Parameters") ;
				logicalName = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "IMAGE_EXTERNALID", "External Id");
				crmForm.AddAttributeInExistingSection(parametersSectionElement,
					"adn_externalid", logicalName, AttributeInternalType.Integer, 1, 1) ;
				logicalName = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "IMAGE_LIBID", "Library Id");
				// Library Id goes on the same row as External Id, and the thumbnail is added as a
				// memo field in the last rows.
				crmForm.AddAttributeInSameRow("adn_imagelibid",
					logicalName, AttributeInternalType.Integer, 1, 1) ;

				logicalName = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "IMAGE_THUMBNAIL", "Thumbnail");
				crmForm.AddAttributeInLastRows("adn_thumbnail",
					logicalName, AttributeInternalType.Memo, 1, 1) ;

				result = crmForm.Save(crmDestImportXml, publish: publishCustom) ;
				}

			if (ZenreNo.Diagnostics.InstallTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"[V]ADNDynImage CustomizeForm END Result: {0}", result), ZenreNo.Diagnostics.InstallTraceSwitch.Sw.Info) ;
			return result ;
			}

		#endregion //CustomizeForm

		#region ZenreNoMenuExtension

		public override bool HasZenreNoMenuExtension
			{
			get	{ return true ; }
			}

		public override bool CompleteSiteMap(int PortalID, IDictionary stateSaver, bool publishCustom, bool publishSiteMap, bool publishIsv)
			{
			if (ZenreNo.Diagnostics.InstallTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]ADNDynImage CompleteSiteMap BEG", ZenreNo.Diagnostics.InstallTraceSwitch.Sw.Info) ;
			bool result = true ;
			try
				{
				// On a "CRM_3" wrapper nothing is changed and the result stays true; on any other
				// version the sub area is added and saved.
				if (wrapper.CrmVersion != "CRM_3")
					{
					CrmUtil4SiteMap crmSiteMap = new CrmUtil4SiteMap((CrmWrapper4)wrapper);
					ImportExportXml crmSMImportXml = crmSiteMap.Init();
					//define the list of entities
					List<string> entites = new List<string>();
					entites.Add("adn_image");
					// The sub area "adn_images" lists the adn_image entity with read privileges
					// and goes into the Area_ZenreNo area under the Group_ZenreNo group.
					string subAreaAttributes = CrmUtil4SiteMap.NewEntitySubAreaWithReadPrivileges("adn_images", "adn_image", false, entites, "Web") ;
					crmSiteMap.AddNewSubAreaNoImport("Area_ZenreNo", "Group_ZenreNo", string.Empty,
						subAreaAttributes, "adn_images");
					result = crmSiteMap.Save(crmSMImportXml, publish: publishSiteMap) ;
					}
				}
			catch (Exception ex)
				{
				if (ZenreNo.Diagnostics.InstallTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
						"[E]ADNDynImage CompleteSiteMap ex: {0}", ex), ZenreNo.Diagnostics.InstallTraceSwitch.Sw.Info) ;
				// Any exception from the site map steps is traced and turned into a false result
				// instead of being rethrown.
				result = false ;
				}
			if (ZenreNo.Diagnostics.InstallTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"[V]ADNDynImage CompleteSiteMap END ret: {0}.", result), ZenreNo.Diagnostics.InstallTraceSwitch.Sw.Info) ;
			return result ;
			}

	#endregion //ZenreNoMenuExtension

		#region DynFactories

		/// <summary>
		/// Factory for "adn_image". DynType and DynTypename identify the class, and each Build
		/// overload calls the matching wrapper-based constructor.
		/// </summary>
		protected class Ftor : DynEntity.DFactor
			{
			public Ftor() : base("adn_image")
				{
				}

			public override System.Type DynType
				{
				get { return typeof(ADNDynImage) ; }
				}

			public override string DynTypename
				{
				get { return "adn_image" ; }
				}


			/// <summary>
			/// for a new adn_image, only base constructor
			/// </summary>
			/// <returns></returns>
			public override DynEntity Build()
				{
				// A bare instance with no wrapper and no entity name, built with the parameterless
				// constructor.
				return new ADNDynImage() ;
				}
			public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity,
					PropertyDescriptorCollection wproperties)
				{
				// The database overload passes null for the column set because this Build
				// signature does not receive one.
				return new ADNDynImage(w, dEntity, wproperties, null) ;
				}

			public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
				{
				return new ADNDynImage(w, PrimaryFieldValue) ;
				}

			public override DynEntity Build (CRMWrapperBase w, Guid PrimaryKeyValue)
				{
				return new ADNDynImage(w, PrimaryKeyValue) ;
				}
			}
		#endregion //DynFactories
	}
}
