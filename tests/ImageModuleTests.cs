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
                // the page in this request without its life cycle, which begins with the licence check
                var page = new CRMImageEdit();
                foreach (string f in new[] { "_context", "_request" })
                    typeof(System.Web.UI.Page).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .SetValue(page, f == "_context" ? (object)HttpContext.Current : HttpContext.Current.Request);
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
