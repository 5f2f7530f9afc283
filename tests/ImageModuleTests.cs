using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web;
using Xunit;
using ZenreNo.Configuration;
using ZenreNo.CRMImage;
using ZenreNo.CRMImage.UI.WebControls;
using ZenreNo.CRMWrapper;
using ZenreNo.CRMWrapper.CRMImage;
using ZenreNo.PageModules.CRMImage;
using ZenreNo.Security;
using ZenreNo.Settings.CRMImage;

namespace ZenreNo.Tests
{
    // The image module behind its licence check: the tooltip service, the library's pictures (files, SQL row and
    // CRM adn_image record, start.sh's database and CRM stand-in) and the books linking pictures to CRM records.
    public class ImageModuleTests
    {
        // The CRM stand-in that start.sh serves, with adn_image built in it as the portal's CRM install builds it from
        // the entity's builders.
        static readonly Lazy<CrmWrapper4> W = new Lazy<CrmWrapper4>(() =>
        {
            var w = new CrmWrapper4("ZenreNo", "127.0.0.1", int.Parse(Environment.GetEnvironmentVariable("PORT") ?? "8080"),
                TELVELORAuthenticationType.AD, "crmservice", "pwd", "LOCAL", "crmservice", "pwd", "LOCAL", "", "", "", false);
            w.Initialize(false);
            foreach (MetaDataBuilder b in new ADNDynImage().Builder)
            {
                b.Backup = false;
                b.Build(w, true, false);
            }
            return w;
        });

        /// <summary>A page of the portal in this request without its life cycle, which begins with the licence check.</summary>
        static T InRequest<T>(T page) where T : System.Web.UI.Page
        {
            foreach (var f in new Dictionary<string, object> { { "_context", HttpContext.Current }, { "_request", HttpContext.Current.Request }, { "_application", HttpContext.Current.Application } })
                typeof(System.Web.UI.Page).GetField(f.Key, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(page, f.Value);
            return page;
        }

        /// <summary>Runs a step of a control's life cycle with its children (System.Web's InitRecursive, LoadRecursive).</summary>
        static void Step(System.Web.UI.Control c, string step, params object[] args)
        {
            typeof(System.Web.UI.Control).GetMethod(step, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(c, args);
        }

        // The gallery (the site's CRMImage.ascx, module 1 of page 1) loaded on its page on its first load: its category
        // combo holds adn_image's categories from CRM and its list the pictures of its library.
        [Fact]
        public void GalleryModuleListsItsLibrarysPicturesAndCategories()
        {
            Assert.Equal("All categories,None,Nature,Technology,Business,Familly | Sea,Sky", PortalSite.Get().Call(() =>
            { try {
                PortalSite.InitImageModule();
                HttpContext.Current.Items["PortalSettings"] = new PortalSettings(1, "localhost");
                HttpContext.Current.Items["PortalSecurityWrapper"] = W.Value;
                HttpContext.Current.User = new SELTATIXPrincipal(new ZenreNoIdentity("", ""), new string[0]);
                int lib = new Random().Next(1000, int.MaxValue);
                foreach (string caption in new[] { "Sea", "Sky" })
                {
                    var meta = new ZenreNo.CRMImage.UI.ImageMetaData();
                    meta.SetMetadata("Caption", caption);
                    new CRMImageDB().AddCRMImage(Guid.NewGuid(), lib, caption, 2, meta.OuterXml, "", "", "admin", DateTime.Now, null, null);
                }
                var page = InRequest(new ZenreNo.UI.ADNPage());
                new ZenreNo.UI.WebControls.ZenreNoPanesBase().InitPanes(page);
                var sm = new System.Web.UI.ScriptManager(); // as the site's master page holds one
                page.Controls.Add(sm);
                Step(sm, "InitRecursive", page);
                var module = (ZenreNo.PageModules.CRMImage.CRMImage)page.LoadedModules.Values.Single(m => m.ModuleID == 1);
                module.Settings["IMAGE_IMAGELIBID"].Value = lib.ToString();
                Step(module, "InitRecursive", module.NamingContainer);
                Step(module, "LoadRecursive");
                var combo = (Telerik.Web.UI.RadComboBox)module.FindControl("RadComboCat");
                var list = (System.Web.UI.WebControls.DataList)module.FindControl("dlPictures");
                return string.Join(",", combo.Items.Cast<Telerik.Web.UI.RadComboBoxItem>().Select(i => i.Text)) + " | "
                    + string.Join(",", list.Items.Cast<System.Web.UI.Control>().Select(i => ((CRMImageItem)i.Controls[i.Controls.Count - 1]).imageCaption));
            } catch (Exception ex) { return ex.ToString(); }
            }));
        }

        // The CRM form wizard (the site's CRMAddImage.ascx) on its first load on a page: its module combo lists "No Module"
        // then the portal's galleries (the seeded one first; others may follow), its entity combo the CRM entities.
        [Fact]
        public void FormWizardListsTheGalleriesAndEntities()
        {
            Assert.Equal("No Module=0,Home/Images=1 True", PortalSite.Get().Call(() =>
            { try {
                HttpContext.Current.Items["PortalSettings"] = new PortalSettings(1, "localhost");
                HttpContext.Current.Items["PortalSecurityWrapper"] = W.Value;
                HttpContext.Current.User = new SELTATIXPrincipal(new ZenreNoIdentity("admin", ""), new string[0]);
                var page = InRequest(new ZenreNo.UI.ADNPage());
                var sm = new System.Web.UI.ScriptManager(); // as the site's master page holds one
                page.Controls.Add(sm);
                Step(sm, "InitRecursive", page);
                var module = page.LoadPortalModule("PageModules/CRMAddImage/CRMAddImage.ascx", 0, null, false);
                page.Controls.Add(module);
                Step(module, "InitRecursive", page);
                Step(module, "LoadRecursive");
                var modules = (Telerik.Web.UI.RadComboBox)module.FindControl("ComboModules");
                var entities = (Telerik.Web.UI.RadComboBox)module.FindControl("RadComboEntities");
                return string.Join(",", modules.Items.Cast<Telerik.Web.UI.RadComboBoxItem>().Take(2).Select(i => i.Text + "=" + i.Value))
                    + " " + entities.Items.Cast<Telerik.Web.UI.RadComboBoxItem>().Any(i => i.Value == "adn_image");
            } catch (Exception ex) { return ex.ToString(); }
            }));
        }

        // A picture edited on the site's edit page (CRMImageEdit.aspx of the gallery, module 1), its first load then its update
        // without a new file: the row keeps its keywords.
        [Fact]
        public void EditedPictureKeepsItsKeywords()
        {
            Assert.Equal("sky", PortalSite.Get().Call(() =>
            { try {
                PortalSite.InitImageModule();
                Guid crmId = new ADNDynImage(W.Value, "Sea") { adn_category = 2 }.adminCreate();
                var meta = new ZenreNo.CRMImage.UI.ImageMetaData();
                meta.SetMetadata("EntityID", crmId.ToString());
                int id = new CRMImageDB().AddCRMImage(crmId, 0, "Sea", 2, meta.OuterXml, "", "sky", "admin", DateTime.Now, null, null);
                HttpContext.Current = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("PageModules/CRMImage/CRMImageEdit.aspx", "mid=1&ImageDBID=" + id, TextWriter.Null));
                HttpContext.Current.Items["PortalSettings"] = new PortalSettings(1, "localhost");
                HttpContext.Current.Items["PortalSecurityWrapper"] = W.Value;
                HttpContext.Current.User = new SELTATIXPrincipal(new ZenreNoIdentity("admin", ""), new string[0]);
                // the page's controls (its markup in its master page), its handlers wired (its OnInit, which begins with the
                // licence check, left out), its first load, then its update
                var page = InRequest((CRMImageEdit)System.Web.Compilation.BuildManager.CreateInstanceFromVirtualPath("~/PageModules/CRMImage/CRMImageEdit.aspx", typeof(System.Web.UI.Page)));
                Action<Type, string, object[]> call = (t, m, args) => t.GetMethod(m, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(page, args);
                call(typeof(System.Web.UI.Page), "FrameworkInitialize", null);
                call(typeof(System.Web.UI.Page), "ApplyMasterPage", null);
                call(typeof(CRMImageEdit), "InitializeComponent", null);
                call(typeof(ZenreNo.CRMImage.UI.AddEditImagePage), "OnLoad", new object[] { EventArgs.Empty });
                call(typeof(CRMImageEdit), "CRMImageEdit_Update", new object[] { page, new ZenreNo.UI.TELVELORPageEventArgs(ZenreNo.UI.TELVELORPageEventArgs.PgEventType.Update, EventArgs.Empty) });
                using (SqlDataReader r = new CRMImageDB().GetCRMImage(id))
                    return r.Read() ? r["Keywords"].ToString() : "no row";
            } catch (Exception ex) { return ex.ToString(); }
            }));
        }

        [Fact]
        public void TooltipServiceGivesTheImageOfAnUrlAndRefusesAnEmptyOne()
        {
            var service = new Service();
            string html = service.GetFullSizeImage(new Dictionary<string, object> { { "Value", "/Portals/_localhost/Album/a_orig.png" } });
            Assert.StartsWith("<img", html);
            Assert.Contains("src=\"/Portals/_localhost/Album/a_orig.png\"", html);
            Assert.Contains("centerTooltip(this)", html);
            Assert.Throws<Exception>(() => service.GetThumbnailImage(new Dictionary<string, object> { { "Value", "" } }));
        }

        // An uploaded picture of the library, as the image edit page adds it: the CRM record, then the files and row
        // (SaveImage), then the record's external id; the gallery's paged query lists it and its item shows the thumbnail.
        [Fact]
        public void PictureAddedToALibraryIsStoredAndListedByTheGallery()
        {
            Assert.Equal("True True True 3 True", PortalSite.Get().Call(() =>
            { try {
                PortalSite.InitImageModule();
                HttpContext.Current.Items["PortalSettings"] = new PortalSettings(0);
                HttpContext.Current.User = new SELTATIXPrincipal(new ZenreNoIdentity("admin", ""), new string[0]);
                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
                using (var bmp = new Bitmap(40, 20))
                    bmp.Save(file);
                var img = new ADNDynImage(W.Value, "Sunset") { adn_category = 3, adn_imagelib = 0 };
                Guid crmId = img.adminCreate();
                var page = InRequest(new CRMImageEdit());
                page.SaveImage(crmId, new FileInfo(file), 10, 10, 0, 0, "Short", "Long", "Sunset", 3, "sky", false,
                    "FlipNone", "Rotate90", PicResizeOption.Max, PicResizeOption.KeepSize, Guid.NewGuid(), false);
                img.adn_externalid = page.ImageDBID;
                img.adminUpdate();
                var back = new ADNDynImage(W.Value, crmId);
                back.adminRetrieve();
                bool files = File.Exists(page.PathToSave + page.ModifiedFilename) && page.GetMetadata("ModifiedWidth") == "20" && page.GetMetadata("ThumbnailHeight") == "10";
                using (SqlDataReader r = new CRMImageDB().GetAllCRMImagesPagedEx(0, 1, 1000, 3, "ImageId DESC"))
                    foreach (System.Data.Common.DbDataRecord row in r)
                    {
                        var item = new CRMImageItem();
                        item.BindFromDB(row, "/Album", 1, true, true, "adn_image", "adn_image", 0, 0, 1, 3, "ImageId");
                        return files + " " + (item.imageDBID == page.ImageDBID.ToString()) + " " + (back.adn_externalid == page.ImageDBID)
                            + " " + back.adn_category + " " + (item.imageSrc == "/Album/" + page.ThumbnailFilename);
                    }
                return "not listed";
            } catch (Exception ex) { return ex.ToString(); }
            }));
        }

        // A picture linked to a CRM record's book, as the book pages link one (the record's entity and id, an order),
        // listed back by the book module's queries: the record's books, then the record's pictures in order.
        [Fact]
        public void PictureLinkedToARecordsBookIsListedBack()
        {
            Assert.Equal("True 1 | True 2 1 True", PortalSite.Get().Call(() =>
            { try {
                Guid account = new TELVELORDynAccount(W.Value, "Book owner").adminCreate();
                Guid crmId = new ADNDynImage(W.Value, "Cover").adminCreate();
                var db = new CRMImageDB();
                string metadata = new ZenreNo.CRMImage.UI.ImageMetaData().OuterXml;
                int id = db.AddCRMImage(crmId, 7, "Cover", 0, metadata, "Front", "", "admin", DateTime.Now, null, null);
                db.AddCRMImageBook("account", account, id, 2, metadata, "Front");
                string books, pictures;
                using (SqlDataReader r = db.GetCRMImageBookNb("account", account))
                    books = r.Read() + " " + (r["CRMId"] is Guid && (Guid)r["CRMId"] == account ? 1 : 0);
                using (SqlDataReader r = db.GetCRMImageBookFullPaged(1, 10, "account", account))
                    pictures = r.Read() + " " + r["DisplayOrder"] + " " + r["RecordCount"] + " " + ((int)r["ImageId"] == id && (Guid)r["CrmImageId"] == crmId);
                return books + " | " + pictures;
            } catch (Exception ex) { return ex.ToString(); }
            }));
        }

        // The pictures a record's book can take (CRMImageBookSelect's list): the library's pictures named from CRM; a picture
        // whose CRM lookup throws (here the request can make no CRM wrapper) is left out instead of failing the list.
        [Fact]
        public void BookChoiceListsTheLibrarysPicturesAndLeavesOutOnesCrmCannotGive()
        {
            Assert.Equal("Sea | 0", PortalSite.Get().Call(() =>
            { try {
                int lib = new Random().Next(1000, int.MaxValue);
                new CRMImageDB().AddCRMImage(new ADNDynImage(W.Value, "Sea").adminCreate(), lib, "Sea", 0, new ZenreNo.CRMImage.UI.ImageMetaData().OuterXml, "", "", "admin", DateTime.Now, null, null);
                HttpContext.Current.Items["PortalSecurityWrapper"] = W.Value;
                string listed = string.Join(",", CRMImageListItemDAL.getImages(Guid.NewGuid(), lib).Select(i => i.adn_name));
                HttpContext.Current.Items.Remove("PortalSecurityWrapper");
                return listed + " | " + CRMImageListItemDAL.getImages(Guid.NewGuid(), lib).Count;
            } catch (Exception ex) { return ex.ToString(); }
            }));
        }

        // The image entity's created attributes among the entities' attributes, as the entity pages list them.
        [Fact]
        public void ImageAttributesAreListedWithTheEntities()
        {
            Assert.Equal("True", PortalSite.Get().Call(() =>
            { try {
                var ods = new EntitiesODS(W.Value);
                var image = ods.GetAllEntities("typeCode", 0, 0).Rows.Cast<System.Data.DataRow>().First(r => (string)r["schemaName"] == "adn_image");
                return ods.GetAttributes((int)image["typeCode"]).Cast<System.Data.DataRowView>().Any(r => r.Row.ItemArray.Contains("adn_thumbnail")).ToString();
            } catch (Exception ex) { return ex.ToString(); }
            }));
        }

        // A picture's record names the business unit that owns it, which the image lists show.
        [Fact]
        public void PictureRecordNamesItsBusinessUnit()
        {
            Assert.Equal("ZenreNo", PortalSite.Get().Call(() =>
            { try {
                var back = new ADNDynImage(W.Value, new ADNDynImage(W.Value, "Owned").adminCreate());
                back.adminRetrieve();
                return back.owningbusinessunitName;
            } catch (Exception ex) { return ex.ToString(); }
            }));
        }
    }
}
