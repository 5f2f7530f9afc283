/*
 * Exposes one image's metadata to an ASP.NET user control through read-only string properties and
 * builds view and edit links from it. BindFromDB fills the shared ImageMetaData object from a
 * database record plus the album path, permission flags, paging, sorting and filter values passed
 * by the caller. Every property then reads back through GetMetadata, so BindFromDB (or a Metadata
 * assignment) must run before the properties give useful values. StdArgString and the
 * previous/next properties turn the same metadata into query strings that keep the entity, module,
 * category filter, sort key and page number across navigation. Verbose and error tracing goes
 * through CrmImageTrace.Sw.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using ZenreNo.UI;
using ZenreNo.Core;
using ZenreNo.CRMImage.UI.WebControls;

namespace ZenreNo.CRMImage.UI.WebControls
{
	public class CRMImageItem : System.Web.UI.UserControl
	{
		#region ImageMetaData
		/// <summary>
		/// Starts as an empty instance so the getters have an object to query even before binding;
		/// the setter replaces it whole, so a caller can share one metadata object between
		/// controls.
		/// </summary>
		protected ImageMetaData _metadata = new ImageMetaData();
		public ImageMetaData Metadata 
		{
			set { _metadata = value; }
			get { return _metadata; }
		}
		/// <summary>
		/// Returns the value of a specific metadata element
		/// </summary>
		/// <param name="key">Name of the metadata element</param>
		/// <returns>Value of the metadata element</returns>
		public string GetMetadata(string key) 
		{ 
			// Each data property below routes through this single lookup, so the metadata format
			// is only known to ImageMetaData.
			return Metadata.GetMetadata(key); 
		}
		/// <summary>
		/// Version 0 switches the description getters into HTML-decoding mode.
		/// </summary>
		public int mVersion { get { return Metadata.Version; } }
		public void AddMetadataElement(XmlElement element) { Metadata.AppendElement(element); }
		public XmlElement AddMetadataElement(string elementName, string Val) { return Metadata.CreateElement(elementName, Val); }
		#endregion

		#region data_from_metadata

		public string imageCaption 
		{ 
			get 
			{ 
				return GetMetadata("Caption");
			}
		}
		public string imageShortDescription 
		{
			get
			{
				string res = GetMetadata("ShortDescription");
				// For version 0 metadata the stored text is HTML-decoded before return, e.g. "A
				// &amp; B" comes back as "A & B"; any other version returns the text unchanged.
				if (this.mVersion == 0) return Server.HtmlDecode(res);
				else return res;
			}
		}
		public string imageLongDescription 
		{ 
			get 
			{
				string res = GetMetadata("LongDescription");
				if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[V]CRMImageItem imageLongDescription GET BEG : '{0}'.",
					res), CrmImageTrace.Sw.Info);
				if (this.mVersion == 0) return Server.HtmlDecode(res);
				else return res;
			} 
		}

		public string imageCategory
		{
			get
			{
				string res = GetMetadata("CatId");
				if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[V]CRMImageItem imageCategory GET BEG CatId: '{0}'.",
					res), CrmImageTrace.Sw.Info);
				return res;
			}
		}
		public string imageCategoryText
		{
			get
			{
				// Same CatId key as imageCategory; this getter adds a lookup of the category's
				// display text.
				string res = GetMetadata("CatId");
				if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[V]CRMImageItem imageCategory GET BEG CatId: '{0}'.",
					res), CrmImageTrace.Sw.Info);
				int idPicklist = 0;
				// Only a numeric CatId is resolved through the "adn_category" picklist of
				// "adn_image", e.g. "3" becomes that option's label; a non-numeric or empty value
				// is returned as stored. The cast requires the hosting page to be a CRMPage.
				if (int.TryParse(res, out idPicklist))
				{
					res = ((CRMPage)this.Page).Wrapper.Util.PickListData("adn_category", "adn_image", idPicklist);
					if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						"[V]CRMImageItem imageCategory GET Crm Category: '{0}'.",
						res), CrmImageTrace.Sw.Info);
				}
				return res;
			}
		}

		public string imageDBID 
		{ 
			get 
			{ 
				return GetMetadata("ImageDBID"); 
			} 
		}
		public string previousImageDBID 
		{ 
			get 
			{ 
				return GetMetadata("PreviousImageDBID"); 
			} 
		}
		public string nextImageDBID 
		{ 
			get 
			{ 
				return GetMetadata("NextImageDBID"); 
			} 
		}

		public string imageSrc
		{
			get
			{
				try
				{
					// Joins the album folder and thumbnail file name with a slash, e.g.
					// "Albums/A1" and "t.jpg" give "Albums/A1/t.jpg"; the catch only traces, and
					// the bare throw keeps the original stack trace.
					string s = GetMetadata("AlbumPath") + "/" + GetMetadata("ThumbnailFilename");
					if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
							"[V]CRMImageItem imageSrc type:{0}, imageSrc: [{1}]",
							this.GetType(), s), CrmImageTrace.Sw.Info);
					return s;
				}
				catch (Exception ex)
				{
					if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						"[E]CRMImageItem imageSrc type:{0}, ex: [{1}]",
						this.GetType(), ex), CrmImageTrace.Sw.Info);
					throw;
				}
			}
		}
		public string thumbnailWidth 
		{ 
			get 
			{
				string s = GetMetadata("ThumbnailWidth");
				if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						"[V]CRMImageItem thumbnailWidth type:{0}, thumbnailWidth: [{1}]",
						this.GetType(), s), CrmImageTrace.Sw.Info);
				return s;

			} 
		}
		public string thumbnailHeight 
		{ 
			get 
			{ 
				return GetMetadata("ThumbnailHeight"); 
			} 
		}

		public string imageModifiedSrc
		{
			get
			{
				try
				{
					// Same joining rule as imageSrc, but with the modified image's file name.
					string s = GetMetadata("AlbumPath") + "/" + GetMetadata("ModifiedFilename");
					if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						"[V]CRMImageItem imageModifiedSrc type:{0}, imageSrc: [{1}]",
						this.GetType(), s), CrmImageTrace.Sw.Info);
					return s;
				}
				catch (Exception ex)
				{
					if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						"[E]CRMImageItem imageModifiedSrc type:{0}, ex: [{1}]",
						this.GetType(), ex), CrmImageTrace.Sw.Info);
					throw;
				}
			}
		}
		public string modifiedWidth 
		{ 
			get 
			{
				return GetMetadata("ModifiedWidth");

			} 
		}
		public string modifiedHeight 
		{ 
			get 
			{ 
				return GetMetadata("ModifiedHeight"); 
			} 
		}

		public virtual string StdArgString
		{
			get
			{
				// Eight keys in a fixed order. CatId here carries CatFilterId, the list filter the
				// caller passed in, not the image's own category; typename carries
				// RequestEntityName and id carries EntityID. Values are inserted as stored.
				string strQS = string.Format("ImageDBID={0}&ItemCrmID={1}&typename={2}&id={3}&mid={4}&CatId={5}&SortKey={6}&PageNum={7}",
					GetMetadata("ImageDBID"),
					GetMetadata("ItemCrmID"),
					GetMetadata("RequestEntityName"),
					GetMetadata("EntityID"),
					GetMetadata("ModuleID"),
					GetMetadata("CatFilterId"),
					GetMetadata("SortKey"),
					GetMetadata("PageNum"));
				if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
								"[V]CRMImageItem StdArgString GET:{0}", strQS),
								CrmImageTrace.Sw.Info);
				return strQS;
			}
		}
		public virtual string imageEdit
		{
			get
			{
				// Edit page under the configured modules path, with the standard argument string
				// appended by HttpUrlBuilder.
				return HttpUrlBuilder.BuildUrl(ZenreNo.Settings.Config.ModulesPath + "/CRMImage/CRMImageEdit.aspx", this.StdArgString);
			}
		}
		public virtual string imageDelete
		{
			get
			{
				// Returns the bare ImageDBID rather than a URL.
				string fakeUrl = GetMetadata("ImageDBID");
				if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[V]CRMImageItem imageDelete ImageDBID:{0}", fakeUrl),
					CrmImageTrace.Sw.Info);
				return fakeUrl;
			}
		}
		public virtual string imageView
		{
			get
			{
				return HttpUrlBuilder.BuildUrl(ZenreNo.Settings.Config.ModulesPath + "/CRMImage/CRMImageView.aspx", this.StdArgString);
			}
		}
		public virtual string PrevImageView
		{
			get
			{
				// Uses the previous item's CRM id and image id, while entity, module, filter, sort
				// key and page number stay the same as the current item, so stepping back keeps
				// the list context.
				string strQs = string.Format("ItemCrmID={0}&ImageDBID={1}&typename={2}&id={3}&mid={4}&CatId={5}&SortKey={6}&PageNum={7}",
					GetMetadata("PreviousItemCrmID"),
					GetMetadata("PreviousImageDBID"),
					GetMetadata("RequestEntityName"),
					GetMetadata("EntityID"),
					GetMetadata("ModuleID"),
					GetMetadata("CatFilterId"),
					GetMetadata("SortKey"),
					GetMetadata("PageNum"));
				if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
								"[V]CRMImageItem PrevImageView GET:{0}", strQs),
								CrmImageTrace.Sw.Info);
				return HttpUrlBuilder.BuildUrl(ZenreNo.Settings.Config.ModulesPath + "/CRMImage/CRMImageView.aspx", strQs);
			}
		}
		public virtual string NextImageView
		{
			get
			{
				// Mirror of PrevImageView using the next item's ids.
				string strQs = string.Format("ItemCrmID={0}&ImageDBID={1}&typename={2}&id={3}&mid={4}&CatId={5}&SortKey={6}&PageNum={7}",
					GetMetadata("NextItemCrmID"),
					GetMetadata("NextImageDBID"),
					GetMetadata("RequestEntityName"),
					GetMetadata("EntityID"),
					GetMetadata("ModuleID"),
					GetMetadata("CatFilterId"),
					GetMetadata("SortKey"),
					GetMetadata("PageNum"));
				if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
								"[V]CRMImageItem NextImageView GET:{0}", strQs),
								CrmImageTrace.Sw.Info);
				return HttpUrlBuilder.BuildUrl(ZenreNo.Settings.Config.ModulesPath + "/CRMImage/CRMImageView.aspx", strQs);
			}
		}

		public virtual bool ImageIsEditable
		{
			// BindFromDB stores bool.ToString(), i.e. "True" or "False"; lower-casing makes "True"
			// compare equal, and any other value yields false.
			get { return (GetMetadata("IsEditable").ToLower() == "true"); }
		}
		public virtual bool ImageIsDeletable
		{
			get { return (GetMetadata("IsDeletable").ToLower() == "true"); }
		}

		#endregion

		public int ModuleID 
		{ 
			get 
			{ 
				// int.Parse throws when the stored ModuleID is not a number.
				return int.Parse(GetMetadata("ModuleID"));
			}
		}
		public string IsUnderCRM
		{
			get { return (GetMetadata("IsUnderCRM")); }
		}
		public string EntityName
		{
			get { return (GetMetadata("EntityName")); }
		}
		public string RequestEntityName
		{
			get { return (GetMetadata("RequestEntityName")); }
		}
		public Guid CRMEntId
		{
			get 
			{
				// An empty or null value yields Guid.Empty; a malformed one is traced and also
				// yields Guid.Empty instead of throwing.
				string ss = GetMetadata("EntityID");
				Guid gg = Guid.Empty;
				if (!String.IsNullOrEmpty(ss))
				{
					try
					{
						gg = new Guid(ss);
					}
					catch (Exception ex)
					{
						if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
							"[E]CRMImageItem CRMEntId GuidStr: {0}, ex: {1}",
							ss, ex), CrmImageTrace.Sw.Info);
					}
				}
				return gg; 
			}
		}

		/// <summary>
		/// Requires the record to expose MetadataXml, ImageId, ShortDescription, CrmImageId and
		/// Category. The stored XML is loaded first, then the caller's configuration, request and
		/// paging values are added as further elements.
		/// </summary>
		public void BindFromDB(DbDataRecord di, string AlbumPath, int imageItemID,
			bool IsEditable, bool IsDeletable, string RequestEntityName, string EntityName, int ModuleID, 
			int ItemIndex, int pageNum, int catFilterId, string sortKey)
		{
			if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
				"[V]CRMImageItem BindFromDB BEG FieldCount: {0},", 
				di.FieldCount), CrmImageTrace.Sw.Info);
			try
			{
				// A null MetadataXml ends the bind early: Metadata keeps its previous content and
				// the control ID is not set.
				if (di["MetadataXml"] == DBNull.Value)
				{
					if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						"[E]CRMImageItem BindFromDB corrupted Database EntityName: {0}", 
						RequestEntityName), CrmImageTrace.Sw.Info);
					return; // not enough data
				}
				// A DBNull ShortDescription is stored as an empty string. Only MetadataXml is
				// checked for DBNull above.
				string s = (string)di["MetadataXml"];
				if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[V]CRMImageItem BindFromDB metadata: {0}", 
					s), CrmImageTrace.Sw.Info);
				try
				{
					// A malformed XML string is traced and rethrown; the outer catch traces it a
					// second time.
					Metadata.LoadXml(s);
				}
				catch (Exception ex)
				{
					if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						"[E]CRMImageItem BindFromDB LoadXml ex : {0}.", 
						ex), CrmImageTrace.Sw.Info);
					throw;
				}
				// Read after loading so the trace reports the version of the stored metadata.
				int v = Metadata.Version;
				if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[V]CRMImageItem BindFromDB Metadata Version: {0}.",
					v), CrmImageTrace.Sw.Info);
				// Information from web.config
				AddMetadataElement("AlbumPath", AlbumPath);
				// Information from Database
				AddMetadataElement("ItemID", imageItemID.ToString()); // temporary used.
				AddMetadataElement("ImageDBID", di["ImageId"].ToString());
				AddMetadataElement("ModuleID", ModuleID.ToString());
				AddMetadataElement("ShortDescription", di["ShortDescription"].ToString());
				// Information from web.config
				XmlElement x = AddMetadataElement("IsEditable", IsEditable.ToString());
				if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[V]CRMImageItem BindFromDB IsEditable: {0}", 
					x.Attributes["Value"].Value), CrmImageTrace.Sw.Info);
				x = AddMetadataElement("IsDeletable", IsDeletable.ToString());
				if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[V]CRMImageItem BindFromDB xIsDeletable: {0}", 
					x.Attributes["Value"].Value), CrmImageTrace.Sw.Info);
				// Information from app
				AddMetadataElement("RequestEntityName", RequestEntityName);
				// The CrmImageId column becomes EntityID, the value CRMEntId parses as a Guid and
				// the URLs pass as id.
				AddMetadataElement("EntityID", di["CrmImageId"].ToString());
				AddMetadataElement("EntityName", EntityName);
				// The image's own category goes under CatId, while the caller's list filter goes
				// under CatFilterId.
				AddMetadataElement("CatId", di["Category"].ToString()); // category
				AddMetadataElement("CatFilterId", catFilterId.ToString());
				AddMetadataElement("PageNum", pageNum.ToString());
				AddMetadataElement("SortKey", sortKey);
				// Builds the control ID from the item index, e.g. index 4 gives "ImgItm_4";
				// distinct indexes keep sibling controls' IDs unique.
				this.ID = string.Format("ImgItm_{0}", ItemIndex);
				if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[V]CRMImageItem BindFromDB CRMImgItem.ID: {0}.", 
					this.ID), CrmImageTrace.Sw.Info);
			}
			catch (Exception ex)
			{
				if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[E]CRMImageItem BindFromDB ex : {0}.", 
					ex), CrmImageTrace.Sw.Info);
				// Rethrown after tracing; elements added before the failure stay in Metadata.
				throw;
			}
			if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine("[V]CRMImageItem BindFromDB END.", 
				CrmImageTrace.Sw.Info);
		}

	}
}
