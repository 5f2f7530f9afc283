/*
 * Runs the CRM wrapper against a live server on the PORT from the environment: records are
 * created, read, updated, queried and deleted through the typed entity classes, and metadata is
 * read through the Extract members. W and U are lazily built and share one CrmWrapper4 instance,
 * so the Initialize(false) that U performs also changes what W's later users see. Tests that need
 * a page request's context run inside PortalSite.Get().Call, return a string and turn any
 * exception into its text, so a failure shows as an assertion mismatch carrying the stack trace.
 * Names are made unique with fresh GUIDs because only one test deletes what it creates.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;
using ZenreNo.CRMWrapper;
using Meta = ZenreNo.CRMWrapper.CRM4Meta;

namespace ZenreNo.Tests
{
    public class WrapperTests
    {
        // The wrapper connects to the CRM stand-in that start.sh serves (AD discovery on 127.0.0.1), as its service account.
        static readonly Lazy<CrmWrapper4> W = new Lazy<CrmWrapper4>(() => new CrmWrapper4("ZenreNo", "127.0.0.1",
            int.Parse(Environment.GetEnvironmentVariable("PORT") ?? "8080"), TELVELORAuthenticationType.AD,
            "crmservice", "pwd", "LOCAL", "crmservice", "pwd", "LOCAL", "", "", "", false));
        // The same, with its user's services started as a page's request starts them (used inside PortalSite's requests).
        static readonly Lazy<CrmWrapper4> U = new Lazy<CrmWrapper4>(() => { W.Value.Initialize(false); return W.Value; });

        [Fact]
        public void ConnectsAndFindsItsUser()
        {
            // These values are read straight from W, so they must be filled once the wrapper has
            // connected.
            Assert.NotEqual(Guid.Empty, W.Value.adminUserId);
            Assert.NotEmpty(W.Value.adminUserName);
        }

        [Fact]
        public void AccountAndContactAreCreatedRetrievedUpdatedAndDeleted()
        {
            var acc = new TELVELORDynAccount(W.Value, "Acme");
            // adminCreate returns the new record's id, which then links the contact to the account
            // through parentcustomerid.
            Guid id = acc.adminCreate();
            var contact = new TELVELORDynContact(W.Value, "Jo", "Smith") { parentcustomerid = id };
            Guid cid = contact.adminCreate();
            acc.name = "Acme 2";
            acc.adminUpdate();
            // A fresh object built from the id alone makes the assertions read the server's
            // values, not the fields still set on acc.
            var back = new TELVELORDynAccount(W.Value, id);
            back.adminRetrieve();
            Assert.Equal("Acme 2", back.name);
            var cback = new TELVELORDynContact(W.Value, cid);
            cback.adminRetrieve();
            Assert.Equal("Smith", cback.lastname);
            Assert.Equal(id, cback.parentcustomerid);
            // The contact is removed before the account it points to.
            cback.adminDelete();
            back.adminDelete();
            // adminRetrieve returns false for a record that no longer exists, and this assertion
            // relies on that.
            Assert.False(new TELVELORDynAccount(W.Value, id).adminRetrieve());
        }

        [Fact]
        public void QueryWithConditionsGivesEveryMatchingRecord()
        {
            // The last name is unique per run, so the equality filter matches only this test's
            // contacts even though earlier runs left theirs behind.
            string last = "L" + Guid.NewGuid().ToString("N");
            foreach (string first in new[] { "Ann", "Bob", "Cid" })
                new TELVELORDynContact(W.Value, first, first == "Cid" ? "Other" : last).adminCreate();
            var q = new InternalQueryExpression { EntityName = "contact", ColumnSet = new InternalColumnSet { Attributes = new[] { "contactid", "firstname", "lastname" } } };
            q.Criteria = new InternalFilterExpression { Conditions = new[] { new InternalConditionExpression { AttributeName = "lastname", Operator = InternalConditionOperator.Equal, Values = new object[] { last } } } };
            var rows = new GenericDynQueryMultiple<TELVELORDynContact>(W.Value, null, "contact") { isAdmin = true }.retrieveDatatable(q);
            // The query sets no order, so the first names are sorted before being compared.
            Assert.Equal(new[] { "Ann", "Bob" }, rows.Rows.Cast<DataRow>().Select(r => (string)r["firstname"]).OrderBy(n => n));
        }

        [Fact]
        public void EntityMetadataIsRead()
        {
            var config = new EntityConfig(W.Value, "account");
            // ExtractPrimaryFieldName reads the primary attribute from the metadata that
            // EntityConfig loaded; for account that is name.
            Assert.Equal("name", W.Value.Util.ExtractPrimaryFieldName(config.entityMetaData));
            // The type comes back as the int value of AttributeInternalType, hence the cast on the
            // expected side.
            Assert.Equal((int)AttributeInternalType.String, config.AttFieldAsInt("name", InternalAttributeFields.Type));
        }

        // A queue item's lookups, and an article comment's, carry the entity they point to.
        [Fact]
        public void QueueItemLookupsNameTheirTargetEntity()
        {
            // Nothing is created here, so random ids will do; objecttypecode sets which entity
            // objectid points to.
            var item = new TELVELORDynQueueItem(W.Value, Guid.NewGuid()) { queueid = Guid.NewGuid(), objecttypecode = "email", objectid = Guid.NewGuid() };
            // The indexer's Content is a CRM 4 LookupProperty whose Value.type names the target
            // entity.
            Assert.Equal("queue", ((ZenreNo.CRMWrapper.CRM4Server.LookupProperty)item["queueid"].Content).Value.type);
            // objectid's target follows the objecttypecode set above, here email.
            Assert.Equal("email", ((ZenreNo.CRMWrapper.CRM4Server.LookupProperty)item["objectid"].Content).Value.type);
            var comment = new TELVELORDynKbarticlecomment(W.Value, Guid.NewGuid()) { kbarticleid = Guid.NewGuid() };
            Assert.Equal("kbarticle", ((ZenreNo.CRMWrapper.CRM4Server.LookupProperty)comment["kbarticleid"].Content).Value.type);
            var close = new TELVELORDynOrderclose(W.Value, Guid.NewGuid()) { salesorderid = Guid.NewGuid() };
            Assert.Equal("salesorder", ((ZenreNo.CRMWrapper.CRM4Server.LookupProperty)close["salesorderid"].Content).Value.type);
            var queue = new ADNDynQueue(W.Value, Guid.NewGuid()) { primaryuserid = Guid.NewGuid() };
            Assert.Equal("systemuser", ((ZenreNo.CRMWrapper.CRM4Server.LookupProperty)queue["primaryuserid"].Content).Value.type);
        }

        // EntityConfig reads CRM 4 attribute and relation metadata through CRMUtil4's Extract* members.
        [Fact]
        public void Crm4MetadataFieldsReadAsTheSharedValues()
        {
            // A null wrapper is passed, because these Extract calls read only the metadata objects
            // they are given.
            var util = new CRMUtil4(null);
            // Only the type, logical name, display label and read flag are set; Description is
            // left unset.
            var att = new InternalAttributeMetadata(new Meta.PicklistAttributeMetadata
            {
                AttributeType = new Meta.CrmAttributeType { Value = Meta.AttributeType.Picklist },
                LogicalName = "industrycode",
                DisplayName = new Meta.CrmLabel { UserLocLabel = new Meta.LocLabel { Label = "Industry" } },
                ValidForRead = new Meta.CrmBoolean { Value = true },
            });
            Assert.Equal((int)AttributeInternalType.Picklist, util.ExtractAttributeFieldAsInt(att, InternalAttributeFields.Type));
            Assert.Equal("industrycode", util.ExtractAttributeFieldAsString(att, InternalAttributeFields.Name));
            Assert.Equal("Industry", util.ExtractAttributeFieldAsString(att, InternalAttributeFields.DisplayName));
            // An unset Description reads as an empty string, not null.
            Assert.Equal(string.Empty, util.ExtractAttributeFieldAsString(att, InternalAttributeFields.Description));
            Assert.True(util.ExtractAttributeFieldAsBool(att, InternalAttributeFields.ValidForRead));
            // Reading a string field as a bool throws; Assert.Throws checks the exact type, so it
            // must be a plain Exception.
            Assert.Throws<Exception>(() => util.ExtractAttributeFieldAsBool(att, InternalAttributeFields.Name));

            var rel = new InternalRelationMetadata(new Meta.OneToManyMetadata
            {
                AssociatedMenuOrder = new Meta.CrmNumber { Value = 3 },
                IsCustomRelationship = new Meta.CrmBoolean { Value = true },
            });
            // The relationship type selects the metadata class to read; 3 is the menu order set
            // above.
            Assert.Equal(3, util.ExtractRelationFieldAsInt(rel, InternalEntityRelationshipType.OneToMany, InternalRelationField.AssociatedMenuOrder));
            Assert.True(util.ExtractRelationFieldAsBool(rel, InternalEntityRelationshipType.OneToMany, InternalRelationField.IsCustomRelationship));
            // Name is not a number field, so reading it as an int throws a plain Exception.
            Assert.Throws<Exception>(() => util.ExtractRelationFieldAsInt(rel, InternalEntityRelationshipType.OneToMany, InternalRelationField.Name));
        }

        // A picklist read for binding gives its label, of the type its column descriptor declares.
        [Fact]
        public void PicklistValueHasItsDescriptorsType()
        {
            // The metadata holds one picklist attribute, marked ValidForForm.
            var meta = new EntityInternalMetadata(new Meta.EntityMetadata { Attributes = new Meta.AttributeMetadata[] { new Meta.PicklistAttributeMetadata { LogicalName = "gendercode",
                AttributeType = new Meta.CrmAttributeType { Value = Meta.AttributeType.Picklist }, DisplayMask = new Meta.CrmDisplayMasks { Value = Meta.DisplayMasks.ValidForForm } } } });
            // GetPropertyValueRaw gives the picklist's label, Female, not its number 2.
            object val = W.Value.GetPropertyValueRaw(new ZenreNo.CRMWrapper.CRM4Server.PicklistProperty { Name = "gendercode", Value = new ZenreNo.CRMWrapper.CRM4Server.Picklist { Value = 2, name = "Female" } });
            Assert.Equal("Female", val);
            // The descriptor built from the metadata must declare exactly the raw value's type,
            // here string.
            Assert.IsType(W.Value.StaticCreatePropertyDescriptorCollection(meta)["gendercode"].PropertyType, val);
        }

        // The standard entities' attributes the typed entities write are kept: an opportunity's customer and value.
        [Fact]
        public void OpportunityKeepsItsCustomerAndValue()
        {
            Guid account = new TELVELORDynAccount(W.Value, "Buyer").adminCreate();
            // estimatedvalue is a decimal, so 12.5m must come back exactly after the round trip.
            Guid id = new ADNDynOpportunity(W.Value, "Deal") { customerid = account, estimatedvalue = 12.5m }.adminCreate();
            var back = new ADNDynOpportunity(W.Value, id);
            back.adminRetrieve();
            Assert.Equal(account, back.customerid);
            Assert.Equal(12.5m, back.estimatedvalue);
        }

        // A note with a file, as the attachment pages add one: listed among the attachments and downloaded back.
        [Fact]
        public void NoteAttachmentIsListedAndDownloaded()
        {
            // The expected text reads: listed in the grid, downloaded content, the ok flag, then
            // the saved file's content.
            Assert.Equal("True hello True hello", PortalSite.Get().Call(() =>
            { try {
                Guid account = new TELVELORDynAccount(U.Value, "Docs").adminCreate();
                var note = new ADNDynAnnotation(U.Value, "Contract") { objectid = account, filename = "a.txt", mimetype = "text/plain",
                    notetext = "signed", documentbody = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("hello")) };
                // The id returned by adminCreate is stored in annotationid because both the grid
                // check and the downloads use the note's own id.
                note.annotationid = note.adminCreate();
                // ReadForGrid returns the annotations as a table, and the new note must be one of
                // its rows.
                var rows = ADNDynAnnotation.ReadForGrid(U.Value, null, false).Rows.Cast<DataRow>();
                bool ok = false;
                // DownloadAttachment sets ok through ref and returns bytes that are decoded as
                // ASCII, giving hello.
                string s = rows.Any(r => (Guid)r["annotationid"] == note.annotationid) + " " + System.Text.Encoding.ASCII.GetString(note.DownloadAttachment(false, null, ref ok)) + " " + ok;
                // saved from the content the record holds: the file gets the document, not its Base64 text
                string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "note-" + Guid.NewGuid().ToString("N"))).FullName;
                // DownloadAttachment2 writes the attachment into dir under its filename, a.txt.
                note.DownloadAttachment2(true, dir);
                // The file must hold hello, the decoded documentbody, not its Base64 text.
                return s + " " + File.ReadAllText(Path.Combine(dir, "a.txt"));
            } catch (Exception ex) { return ex.ToString(); }
            }));
        }

        [Fact]
        public void ContactIsFoundByItsFullName()
        {
            string last = "L" + Guid.NewGuid().ToString("N");
            // The last name is unique, so only this contact can match the full name searched for
            // below.
            new TELVELORDynContact(W.Value, "Ann", last).adminCreate();
            bool created = false;
            // The search takes the name as first name, space, last name; created is passed by ref.
            var found = TELVELORDynContact.FindContactByName(W.Value, "Ann " + last, false, ref created);
            Assert.Equal("Ann " + last, found.fullname);
        }

        // The duplicate check finds the record whose name matches and gives its id.
        [Fact]
        public void DuplicateCheckFindsTheMatchingRecord()
        {
            string name = "D" + Guid.NewGuid().ToString("N");
            Guid id = new TELVELORDynAccount(W.Value, name).adminCreate();
            // CheckDuplicate takes the candidate's properties as an object array and the entity
            // name; the unique name means only this account can match.
            var found = W.Value.Util.CheckDuplicate(new object[] { new ZenreNo.CRMWrapper.CRM4Server.StringProperty { Name = "name", Value = name } }, "account");
            Assert.Equal(id, found.EntityID);
        }

        // The roles listed as "business unit.role", which needs the organisation's enabled business units.
        [Fact]
        public void RolesAreListedWithTheirBusinessUnit()
        {
            // Each role is listed under its business unit, so the System Administrator role must
            // appear under the ZenreNo unit.
            Assert.Contains("ZenreNo.System Administrator", W.Value.GetStrAllRoles());
        }

        // The service account holds its role's privileges over the standard entities and over those created.
        [Fact]
        public void AdministratorHasPermissions()
        {
            Assert.Equal("True True", PortalSite.Get().Call(() =>
            { try {
                // Both checks go through U, whose user services Initialize started; the result is
                // expected to read True True.
                return U.Value.HasPermissions("contact", SELTATIXRights.ReadAccess) + " " + U.Value.HasPermissions("contact", SELTATIXRights.AddAccess);
            } catch (Exception ex) { return ex.ToString(); }
            }));
        }

        // The price lists valid today, queried as CrmHelper queries them (begin on or before, end on or after now).
        [Fact]
        public void DatedQueryKeepsTheRecordsInItsRange()
        {
            // level creates a price list from `from` to `to` days around now, its dates written as
            // sortable "s" strings.
            Func<int, int, Guid> level = (from, to) => new ADNDynPricelevel(W.Value, "P" + Guid.NewGuid()) {
                begindate = DateTime.Now.AddDays(from).ToString("s"), enddate = DateTime.Now.AddDays(to).ToString("s") }.adminCreate();
            // current begins yesterday and ends today, at a moment taken just before now is read;
            // past ended two days ago, so the enddate condition leaves it out.
            Guid current = level(-1, 0), past = level(-3, -2);
            string now = DateTime.Now.ToString("s");
            var q = new InternalQueryExpression { EntityName = "pricelevel", ColumnSet = new InternalColumnSet { Attributes = new[] { "name", "pricelevelid", "begindate", "enddate" } } };
            q.Criteria = new InternalFilterExpression { Conditions = new[] {
                new InternalConditionExpression { AttributeName = "begindate", Operator = InternalConditionOperator.OnOrBefore, Values = new object[] { now } },
                new InternalConditionExpression { AttributeName = "enddate", Operator = InternalConditionOperator.OnOrAfter, Values = new object[] { now } } } };
            Guid selected = Guid.Empty;
            // The lambda hands each found entity the wrapper, and the ids are taken from the
            // values of the returned collection.
            var ids = W.Value.Util.FindEntitiesByQuery<ADNDynPricelevel>(q, e => e.SetWrapper(W.Value), ref selected).Values.Select(p => p.pricelevelid).ToList();
            Assert.Contains(current, ids);
            Assert.DoesNotContain(past, ids);
        }
    }
}
