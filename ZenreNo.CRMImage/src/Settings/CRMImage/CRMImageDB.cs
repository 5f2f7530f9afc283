/*
 * Wraps the SQL Server stored procedures that store images and the "image book" rows linking an
 * entity name and CRM id to an image id with a display order. Each public method builds a
 * SqlCommand, or for GetCRMImageBook a SqlDataAdapter, for one dbo.adn_ procedure. It adds typed
 * parameters, which the procedure matches by name rather than by order. Writes run ExecuteNonQuery
 * and close their connection in a finally block. Reads return a live SqlDataReader opened with
 * CommandBehavior.CloseConnection, so the caller owns the reader and its connection until it
 * closes it. Most methods use the inherited shared myConnection. Some use the inherited
 * newConnection member or a connection built from Config.ConnectionString instead.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Xml;
using System.Diagnostics;
using System.Globalization;
using ZenreNo.CRMImage;

namespace ZenreNo.Settings.CRMImage
{
    /// <summary>
    /// Keeps no state of its own; the connection members it uses come from DBDataStore. Because
    /// many methods open the same myConnection, a reader returned by one of them must be closed
    /// before another method that opens myConnection is called. SqlConnection.Open throws
    /// InvalidOperationException on a connection that is already open.
    /// </summary>
    public class CRMImageDB : DBDataStore
    {
        /// <summary>
        /// Applies to AddCRMImage below and silences the code-analysis rule about disposing objects
        /// before they go out of scope, for that method only.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]

        public int AddCRMImage(System.Guid CrmImageId, int imageLibId, string Caption, int Category, string metadataXml,
                                string shortDescription, string keywords, string CreatedByUser, DateTime CreatedDate, byte[] ImagePic1, byte[] ImagePic2)
        {
            // The command is bound to the shared connection, which is opened only inside the try
            // block below and closed again in the finally block.
            SqlCommand myCommand = new SqlCommand("dbo.adn_AddCRMImage", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            // ImageId
            SqlParameter parameterImageId =
                new SqlParameter("@ImageId", SqlDbType.Int, 4);
            // @ImageId is the only output parameter in this method; the procedure writes the new
            // row's id into it, and its value becomes the method's return value.
            parameterImageId.Direction = ParameterDirection.Output;
            myCommand.Parameters.Add(parameterImageId);

            // No size is given, so SqlClient sends the int with its fixed four-byte width, the
            // same as the explicit 4 used for @ImageId.
            SqlParameter parameterImageLibId =
                new SqlParameter("@imageLibId", SqlDbType.Int);
            parameterImageLibId.Value = imageLibId;
            myCommand.Parameters.Add(parameterImageLibId);

            // CrmImageId
            SqlParameter parameterCrmImageId =
                new SqlParameter("@CrmImageId", SqlDbType.UniqueIdentifier);
            // The caller supplies this Guid; the method does not generate one, so the caller
            // decides the identifier sent as @CrmImageId.
            parameterCrmImageId.Value = CrmImageId;
            myCommand.Parameters.Add(parameterCrmImageId);

            // Caption
            SqlParameter parameterCaption =
                new SqlParameter("@Caption", SqlDbType.NVarChar, 256);
            // The 256 size caps how many characters of Caption are sent. A longer string is cut to
            // that length by SqlClient rather than rejected here. A null string is not turned into
            // DBNull.Value, and SqlClient treats a parameter whose Value is null as not supplied.
            parameterCaption.Value = Caption;
            myCommand.Parameters.Add(parameterCaption);

            // Category
            SqlParameter parameterCategory =
               new SqlParameter("@Category", SqlDbType.Int);
            parameterCategory.Value = Category;
            myCommand.Parameters.Add(parameterCategory);

            // Keywords
            SqlParameter parameterKeywords =
                  new SqlParameter("@Keywords", SqlDbType.NVarChar, 256);
            // Keywords share the 256-character limit of Caption, while ShortDescription below
            // allows 512 and CreatedByUser 100.
            parameterKeywords.Value = keywords;
            myCommand.Parameters.Add(parameterKeywords);
            
            // CreatedByUser
            SqlParameter parameterCreatedByUser =
                new SqlParameter("@CreatedByUser", SqlDbType.NVarChar, 100);
            parameterCreatedByUser.Value = CreatedByUser;
            myCommand.Parameters.Add(parameterCreatedByUser);

            // CreatedDate
            SqlParameter parameterCreatedDate =
                new SqlParameter("@CreatedDate", SqlDbType.DateTime);
            // Sent as SqlDbType.DateTime, so the value must fall within the SQL Server datetime
            // range, starting at the year 1753; DateTime.MinValue, for example, is rejected by
            // SqlClient when the command executes.
            parameterCreatedDate.Value = CreatedDate;
            myCommand.Parameters.Add(parameterCreatedDate);

            // ShortDescription
            SqlParameter parameterShortDescription =
                  new SqlParameter("@ShortDescription", SqlDbType.NVarChar, 512);
            parameterShortDescription.Value = shortDescription;
            myCommand.Parameters.Add(parameterShortDescription);

            // MetadataXml
            SqlParameter parameterMetadataXml =
                new SqlParameter("@MetadataXml", SqlDbType.Xml);
            // metadataXml travels as a string typed as xml, and SQL Server parses it on arrival;
            // text that is not well-formed XML makes the call fail with a SqlException, which the
            // first catch below logs.
            parameterMetadataXml.Value = metadataXml;
            myCommand.Parameters.Add(parameterMetadataXml);

            // ImagePic1
            SqlParameter parameterImagePic1 =
                new SqlParameter("@ImagePic1", SqlDbType.VarBinary, -1);
            // A size of -1 maps to varbinary(max), so the byte array is sent whole with no length
            // cap; ImagePic2 below is handled the same way.
            parameterImagePic1.Value = ImagePic1;
            myCommand.Parameters.Add(parameterImagePic1);

            // ImagePic2
            SqlParameter parameterImagePic2 =
            new SqlParameter("@ImagePic2", SqlDbType.VarBinary, -1);
            parameterImagePic2.Value = ImagePic2;
            myCommand.Parameters.Add(parameterImagePic2);
           
            try
            {
                // Open comes after all parameters are built, so a failure while building them
                // never leaves the shared connection open.
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
#pragma warning disable 168
            catch (SqlException sqlex)
            {
                // SqlException is caught before the general handler so its server error Number and
                // the failing Procedure name are written to the trace. The C# compiler also
                // requires this more specific catch to come first. The message is only formatted
                // when the error trace level is on.
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageDB AddCRMImage CrmImageId: {0}, Number: {1}, Procedure: {2}, ex: {3}",
                        CrmImageId, sqlex.Number, sqlex.Procedure, sqlex), CrmImageTrace.Sw.Info);
                // A bare throw rethrows the original exception with its stack trace intact, so
                // callers see the real SQL error after it has been logged.
                throw;
            }
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageDB AddCRMImage CrmImageId: {0}, ex : {1}",
                        CrmImageId, ex), CrmImageTrace.Sw.Info);
                throw;
            }
            finally
            {
                // The State check lets the finally block run safely when Open itself failed and
                // the connection never reached the Open state.
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }

            // The output value is read after the connection is closed, since ExecuteNonQuery has
            // already filled it. If the procedure sets @ImageId to 42, the method returns 42. If
            // the procedure leaves it as DBNull, Convert.ToInt32 throws InvalidCastException.
            return Convert.ToInt32(parameterImageId.Value);
        }

        /// <summary>
        /// Returns an open reader over the rows for one image id. The shared myConnection stays
        /// open until the caller closes the reader, so callers should wrap it in a using block or
        /// close it before touching this class again.
        /// </summary>
        public SqlDataReader GetCRMImage(int ImageId)
        {
            SqlCommand myCommand = new SqlCommand(
                "dbo.adn_GetCRMImage", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            SqlParameter parameterImageId = new SqlParameter(
                "@ImageId", SqlDbType.Int, 4);
            parameterImageId.Value = ImageId;
            myCommand.Parameters.Add(parameterImageId);

            SqlDataReader returnvalue = null;
            try
            {
                myConnection.Open();
                // CommandBehavior.CloseConnection ties the connection's lifetime to the reader,
                // which is why there is no finally block here. Closing the connection now would
                // leave the caller with a dead reader.
                returnvalue = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
#pragma warning disable 168
            catch(Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageDB CRMImageDB GEtSingleCRMImage ex : {0}",
                        ex), CrmImageTrace.Sw.Info);
                // On failure, any reader and the connection are closed here before rethrowing,
                // because no reader reaches the caller to close them later.
                if (returnvalue != null)
                    returnvalue.Close();
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
                throw;
            }
            // Ownership of both the reader and myConnection passes to the caller at this point.
            return returnvalue;
        }

        public SqlDataReader GetCRMImageByEntityId(System.Guid EntityId)
        {
            SqlCommand myCommand = new SqlCommand(
                "dbo.adn_GetCRMImageByEntityId", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            SqlParameter parameterEntityId = new SqlParameter(
                "@CrmImageId", SqlDbType.UniqueIdentifier);
            parameterEntityId.Value = EntityId;
            myCommand.Parameters.Add(parameterEntityId);

            SqlDataReader returnvalue = null;
            try
            {
                myConnection.Open();
                returnvalue = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
#pragma warning disable 168
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageDB GetCRMImageByEntityId ex : {0}",
                        ex), CrmImageTrace.Sw.Info);
                if (returnvalue != null)
                    returnvalue.Close();
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
                throw;
            }
            return returnvalue;
        }

        /// <summary>
        /// Returns a reader over the rows produced by dbo.adn_GetAllCRMImages. As with the other
        /// readers, the shared connection closes only when the caller closes the reader.
        /// </summary>
        public SqlDataReader GetAllCRMImages(int ImageLibId)
        {
            SqlCommand myCommand = new SqlCommand(
                "dbo.adn_GetAllCRMImages", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            SqlDataReader returnvalue = null;
            try
            {
                myConnection.Open();
                returnvalue = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
#pragma warning disable 168
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageDB GetAllCRMImages ex : {0}",
                        ex), CrmImageTrace.Sw.Info);
                if (returnvalue != null)
                    returnvalue.Close();
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
                throw;
            }

            return returnvalue;
        }

        /// <summary>
        /// Sends both a CRM id and an image library id to the procedure and returns its reader,
        /// again holding myConnection open until the reader is closed.
        /// </summary>
        public SqlDataReader GetAllCRMImagesEx(System.Guid CRMId, int ImageLibId)
        {
            SqlCommand myCommand = new SqlCommand(
               "dbo.adn_GetAllCRMImagesEx", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            // CRMId
            SqlParameter paramCRMId = new SqlParameter("@CRMId", SqlDbType.UniqueIdentifier);
            paramCRMId.Value = CRMId;
            myCommand.Parameters.Add(paramCRMId);

            // The parameter name @imageLibId is lower camel case here and in the paged methods,
            // and must match the procedure's declared name.
            SqlParameter paramLibId = new SqlParameter("@imageLibId", SqlDbType.Int);
            paramLibId.Value = ImageLibId;
            myCommand.Parameters.Add(paramLibId);
            
            SqlDataReader returnvalue = null;
            try
            {
                myConnection.Open();
                returnvalue = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
#pragma warning disable 168
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageDB GetAllCRMImagesExcluding ex : {0}",
                        ex), CrmImageTrace.Sw.Info);
                if (returnvalue != null)
                    returnvalue.Close();
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
                throw;
            }

            return returnvalue;
        }

        /// <summary>
        /// Pages through one image library. Unlike the methods above, it runs on the connection
        /// obtained from the inherited newConnection member instead of the shared myConnection.
        /// </summary>
        public SqlDataReader GetAllCRMImagesPaged(int imageLibId, int page, int recordsPerPage)
        {
            // The same local conn is used for the command, for Open, and for cleanup in the catch.
            // The reader's CloseConnection behavior closes this connection rather than
            // myConnection.
            SqlConnection conn = newConnection;
            SqlCommand myCommand = new SqlCommand(
                            "dbo.adn_GetAllCRMImagesPaged", conn);
            
            myCommand.CommandType = CommandType.StoredProcedure;
            
            SqlParameter parameterImageLibId = new SqlParameter(
                "@imageLibId", SqlDbType.Int);
            parameterImageLibId.Value = imageLibId;
            myCommand.Parameters.Add(parameterImageLibId);
            
            SqlParameter parameterPage =
                new SqlParameter("@Page", SqlDbType.Int, 4);
            // page and recordsPerPage are passed through unchecked; zero or negative values reach
            // the procedure as they are.
            parameterPage.Value = page;
            myCommand.Parameters.Add(parameterPage);

            SqlParameter parameterRecordsPerPage =
                new SqlParameter("@RecordsPerPage", SqlDbType.Int, 4);
            parameterRecordsPerPage.Value = recordsPerPage;
            myCommand.Parameters.Add(parameterRecordsPerPage);

            SqlDataReader returnvalue = null;
            try
            {
                conn.Open();
                returnvalue = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
#pragma warning disable 168
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageDB GetAllCRMImagesPaged ex : {0}",
                        ex), CrmImageTrace.Sw.Info);
                if (returnvalue != null)
                    returnvalue.Close();
                if (conn.State == ConnectionState.Open)
                    conn.Close();
                throw;
            }
            return returnvalue;
        }

        /// <summary>
        /// Pages through one library with a category id and a sort key. The verbose trace records
        /// all five inputs before any database work starts.
        /// </summary>
        public SqlDataReader GetAllCRMImagesPagedEx(int imageLibId, int page, int recordsPerPage, int catId, string sortkey)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]CRMImageDB GetAllCRMImagesPagedEx BEG imageLibId: {0}, page: {1}, recordsPerPage: {2}, catId: {3}, sortkey: {4}",
                    imageLibId, page, recordsPerPage, catId, sortkey), CrmImageTrace.Sw.Info);
            // create the database object
            SqlConnection conn = myConnection;
            // If the shared connection is already open, for example because a reader returned
            // earlier is still in use, a separate SqlConnection is built from
            // Config.ConnectionString. That avoids calling Open on an open connection. If
            // myConnection is closed, it is used as normal.
            if (conn.State == ConnectionState.Open)
                conn = new SqlConnection(Config.ConnectionString);

            SqlCommand myCommand = new SqlCommand(
                "dbo.adn_GetAllCRMImagesPagedEx", conn);

            myCommand.CommandType = CommandType.StoredProcedure;
            
            SqlParameter parameterImageLibId = new SqlParameter(
                "@imageLibId", SqlDbType.Int);
            parameterImageLibId.Value = imageLibId;
            myCommand.Parameters.Add(parameterImageLibId);
            
            SqlParameter parameterPage =
                new SqlParameter("@Page", SqlDbType.Int);
            parameterPage.Value = page;
            myCommand.Parameters.Add(parameterPage);

            SqlParameter parameterRecordsPerPage =
                new SqlParameter("@RecordsPerPage", SqlDbType.Int);
            parameterRecordsPerPage.Value = recordsPerPage;
            myCommand.Parameters.Add(parameterRecordsPerPage);

            SqlParameter parameterCatId =
                new SqlParameter("@CatId", SqlDbType.Int);
            parameterCatId.Value = catId;
            myCommand.Parameters.Add(parameterCatId);

            SqlParameter parameterSortKey =
                new SqlParameter("@SortKey", SqlDbType.NVarChar, 50);
            parameterSortKey.Value = sortkey;
            myCommand.Parameters.Add(parameterSortKey);

            
            SqlDataReader returnvalue = null;
            try
            {
                conn.Open();
                // Whichever connection was chosen above is the one the reader closes when the
                // caller closes it; a separately built connection has no other owner.
                returnvalue = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
#pragma warning disable 168
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageDB GetAllCRMImagesPagedEx ex: {0}",
                        ex), CrmImageTrace.Sw.Info);
                // conn here is the connection picked above, so cleanup closes the right one
                // whether it is myConnection or the separately built connection.
                if(returnvalue != null)
                    returnvalue.Close();
                if (conn.State == ConnectionState.Open)
                    conn.Close();
                throw;
            }
            return returnvalue;
        }

        /// <summary>
        /// Deletes by image id only. ExecuteNonQuery's row count is not examined, so deleting an id
        /// that does not exist raises no error here.
        /// </summary>
        public void DeleteCRMImage(int ImageId)
        {
            SqlCommand myCommand = new SqlCommand(
                "dbo.adn_DeleteCRMImage", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            SqlParameter parameterImageId =
                new SqlParameter("@ImageId", SqlDbType.Int, 4);
            parameterImageId.Value = ImageId;
            myCommand.Parameters.Add(parameterImageId);

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
#pragma warning disable 168
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageDB DeleteCRMImage ImageId: {0}, ex : {1}",
                        ImageId, ex), CrmImageTrace.Sw.Info);
                throw;
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }
        }

        /// <summary>
        /// Rewrites a stored image, including both byte arrays and the Guid, on the shared
        /// connection. Unlike AddCRMImage, it returns nothing and takes no creation date, only the
        /// updating user's name.
        /// </summary>
        public void UpdateCRMImage(int ImageId, int imageLibId, System.Guid CrmImageId, string Caption, int Category,
                           string UpdatedByUser, string metadataXml, string shortDescription, string keywords,
                           byte[] ImagePic1, byte[] ImagePic2)
        {
            SqlCommand myCommand = new SqlCommand(
                    "dbo.adn_UpdateCRMImage", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            // ImageId
            SqlParameter parameterImageId =
                new SqlParameter("@ImageId", SqlDbType.Int, 4);
            // @ImageId is an input here, selecting the row to update, whereas AddCRMImage declares
            // it as an output.
            parameterImageId.Value = ImageId;
            myCommand.Parameters.Add(parameterImageId);

            SqlParameter parameterImageLibId =
                 new SqlParameter("@imageLibId", SqlDbType.Int);
            parameterImageLibId.Value = imageLibId;
            myCommand.Parameters.Add(parameterImageLibId);


             // The local is named for an entity but is sent as @CrmImageId, the same procedure
             // parameter AddCRMImage fills.
             SqlParameter parameterEntityId =
                new SqlParameter("@CrmImageId", SqlDbType.UniqueIdentifier);
            parameterEntityId.Value = CrmImageId;
            myCommand.Parameters.Add(parameterEntityId);

            // Caption
            SqlParameter parameterCaption =
                new SqlParameter("@Caption", SqlDbType.NVarChar, 256);
            parameterCaption.Value = Caption;
            myCommand.Parameters.Add(parameterCaption);

            // Category
            SqlParameter parameterCategory =
               new SqlParameter("@Category", SqlDbType.Int);
            parameterCategory.Value = Category;
            myCommand.Parameters.Add(parameterCategory);

            // Keywords
            SqlParameter parameterKeywords =
                  new SqlParameter("@Keywords", SqlDbType.NVarChar, 256);
            parameterKeywords.Value = keywords;
            myCommand.Parameters.Add(parameterKeywords);

            // UpdatedByUser
            SqlParameter parameterUpdatedByUser =
                new SqlParameter("@UpdatedByUser", SqlDbType.NVarChar, 100);
            parameterUpdatedByUser.Value = UpdatedByUser;
            myCommand.Parameters.Add(parameterUpdatedByUser);

            // ShortDescription
            SqlParameter parameterShortDescription =
                  new SqlParameter("@ShortDescription", SqlDbType.NVarChar, 512);
            parameterShortDescription.Value = shortDescription;
            myCommand.Parameters.Add(parameterShortDescription);

            // MetadataXml
            SqlParameter parameterMetadataXml =
                new SqlParameter("@MetadataXml", SqlDbType.Xml);
            parameterMetadataXml.Value = metadataXml;
            myCommand.Parameters.Add(parameterMetadataXml);

            // ImagePic1
            SqlParameter parameterImagePic1 =
               new SqlParameter("@ImagePic1", SqlDbType.VarBinary, -1);
            parameterImagePic1.Value = ImagePic1;
            myCommand.Parameters.Add(parameterImagePic1);

            // ImagePic2
            SqlParameter parameterImagePic2 =
            new SqlParameter("@ImagePic2", SqlDbType.VarBinary, -1);
            parameterImagePic2.Value = ImagePic2;
            myCommand.Parameters.Add(parameterImagePic2);

            // The shape matches the other write methods: open, execute, log and rethrow on any
            // exception, then close in the finally block.
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
#pragma warning disable 168
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageDB UpdateCRMImage ImageId: {0}, ex : {1}",
                        ImageId, ex), CrmImageTrace.Sw.Info);
                throw;
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }
        }

        /// <summary>
        /// Updates the descriptive fields of an image by id. It sends no image bytes, library id or
        /// Guid, so none of those values are passed to dbo.adn_UpdateCRMImageData.
        /// </summary>
        public void UpdateCRMImageData(int ImageId, string Caption, int Category,
                   string UpdatedByUser, string metadataXml, string shortDescription, string keywords
            )
        {
            SqlCommand myCommand = new SqlCommand(
                    "dbo.adn_UpdateCRMImageData", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            // ImageId
            SqlParameter parameterImageId =
                new SqlParameter("@ImageId", SqlDbType.Int, 4);
            parameterImageId.Value = ImageId;
            myCommand.Parameters.Add(parameterImageId);

            // Caption
            SqlParameter parameterCaption =
                new SqlParameter("@Caption", SqlDbType.NVarChar, 256);
            parameterCaption.Value = Caption;
            myCommand.Parameters.Add(parameterCaption);

            // Category
            SqlParameter parameterCategory =
               new SqlParameter("@Category", SqlDbType.Int);
            parameterCategory.Value = Category;
            myCommand.Parameters.Add(parameterCategory);

            // MetadataXml
            SqlParameter parameterMetadataXml =
                new SqlParameter("@MetadataXml", SqlDbType.Xml);
            parameterMetadataXml.Value = metadataXml;
            myCommand.Parameters.Add(parameterMetadataXml);

            // UpdatedByUser
            SqlParameter parameterUpdatedByUser =
                new SqlParameter("@UpdatedByUser", SqlDbType.NVarChar, 100);
            parameterUpdatedByUser.Value = UpdatedByUser;
            myCommand.Parameters.Add(parameterUpdatedByUser);

            // ShortDescription
            SqlParameter parameterShortDescription =
                  new SqlParameter("@ShortDescription", SqlDbType.NVarChar, 512);
            parameterShortDescription.Value = shortDescription;
            myCommand.Parameters.Add(parameterShortDescription);
           
            // Keywords
            SqlParameter parameterKeywords =
                  new SqlParameter("@Keywords", SqlDbType.NVarChar, 256);
            parameterKeywords.Value = keywords;
            myCommand.Parameters.Add(parameterKeywords);


            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
#pragma warning disable 168
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageDB UpdateCRMImageData ImageId: {0}, ex : {1}",
                        ImageId, ex), CrmImageTrace.Sw.Info);
                throw;
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }
        }


        /// <summary>
        /// Changes one image book row for the entity name and CRM id pair. The procedure receives
        /// the new image id, the previous one and the display order, along with description and
        /// metadata.
        /// </summary>
        public void UpdateCRMImageBook(string EntityName, System.Guid CrmId, int ImageId,
                    int OldImageId, int DisplayOrder, string metadataXml, string shortDescription)
        {
            SqlCommand myCommand = new SqlCommand(
                "dbo.adn_UpdateCRMImageBook", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            // EntityName is sent as fixed-length NChar(50) in the book write methods, while the
            // book read methods send it as VarChar(50).
            SqlParameter parameterEntityName = new SqlParameter(
                "@EntityName", SqlDbType.NChar, 50);
            parameterEntityName.Value = EntityName;
            myCommand.Parameters.Add(parameterEntityName);

            SqlParameter parameterCrmId =
                new SqlParameter("@CRMId", SqlDbType.UniqueIdentifier);
            parameterCrmId.Value = CrmId;
            myCommand.Parameters.Add(parameterCrmId);

            SqlParameter parameterImageId =
               new SqlParameter("@ImageId", SqlDbType.Int, 4);
            parameterImageId.Value = ImageId;
            myCommand.Parameters.Add(parameterImageId);

            // OldImageId passes the image id the row held before, alongside the new ImageId above,
            // so the procedure is given both ids.
            SqlParameter parameterOldImageId =
                new SqlParameter("@OldImageId", SqlDbType.Int, 4);
            parameterOldImageId.Value = OldImageId;
            myCommand.Parameters.Add(parameterOldImageId);

            SqlParameter parameterDisplayOrder = new SqlParameter(
                "@DisplayOrder", SqlDbType.Int, 4);
            parameterDisplayOrder.Value = DisplayOrder;
            myCommand.Parameters.Add(parameterDisplayOrder);

            SqlParameter parameterShortDescription =
                  new SqlParameter("@ShortDescription", SqlDbType.NVarChar, 512);
            parameterShortDescription.Value = shortDescription;
            myCommand.Parameters.Add(parameterShortDescription);

            SqlParameter parameterMetadataXml =
             new SqlParameter("@MetadataXml", SqlDbType.Xml);
            parameterMetadataXml.Value = metadataXml;
            myCommand.Parameters.Add(parameterMetadataXml);
            
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
#pragma warning disable 168
            catch (Exception ex)
            {
                // The log line records only the new ImageId, not OldImageId or the entity.
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageDB UpdateCRMImageBook ImageId: {0}, ex : {1}",
                        ImageId, ex), CrmImageTrace.Sw.Info);
                throw;
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }
        }

        /// <summary>
        /// Adds an image book row. It uses the connection from this.newConnection instead of
        /// myConnection, and opens and closes that connection within the call.
        /// </summary>
        public void AddCRMImageBook(string EntityName, System.Guid CrmId, int ImageId, int DisplayOrder, string metadataXml, string shortDescription)
        {
            SqlConnection conn = this.newConnection;
            SqlCommand myCommand = new SqlCommand(
                                "dbo.adn_AddCRMImageBook", conn);
            myCommand.CommandType = CommandType.StoredProcedure;

            SqlParameter parameterEntityName = new SqlParameter(
                "@EntityName", SqlDbType.NChar, 50);
            parameterEntityName.Value = EntityName;
            myCommand.Parameters.Add(parameterEntityName);

            // This method and the two delete methods send the Guid as @CrmId, while
            // UpdateCRMImageBook and the book readers use @CRMId; each must match its own
            // procedure's declaration.
            SqlParameter parameterCrmId =
                new SqlParameter("@CrmId", SqlDbType.UniqueIdentifier);
            parameterCrmId.Value = CrmId;
            myCommand.Parameters.Add(parameterCrmId);

            SqlParameter parameterImageId =
               new SqlParameter("@ImageId", SqlDbType.Int, 4);
            parameterImageId.Value = ImageId;
            myCommand.Parameters.Add(parameterImageId);

            SqlParameter parameterDisplayOrder = new SqlParameter(
                "@DisplayOrder", SqlDbType.Int, 4);
            parameterDisplayOrder.Value = DisplayOrder;
            myCommand.Parameters.Add(parameterDisplayOrder);

            SqlParameter parameterShortDescription =
                  new SqlParameter("@ShortDescription", SqlDbType.NVarChar, 512);
            parameterShortDescription.Value = shortDescription;
            myCommand.Parameters.Add(parameterShortDescription);

            SqlParameter parameterMetadataXml =
             new SqlParameter("@MetadataXml", SqlDbType.Xml);
            parameterMetadataXml.Value = metadataXml;
            myCommand.Parameters.Add(parameterMetadataXml);

            try
            {
                conn.Open();
                myCommand.ExecuteNonQuery();
            }
#pragma warning disable 168
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageDB AddCRMImageBook ImageId: {0}, ex : {1}",
                        ImageId, ex), CrmImageTrace.Sw.Info);
                throw;
            }
            finally
            {
                // Closes conn, the connection taken from newConnection, not the shared
                // myConnection.
                if (conn.State == ConnectionState.Open)
                    conn.Close();
            }
        }

        /// <summary>
        /// Removes the image book rows for one entity name and CRM id pair in a single procedure
        /// call; the trace line logs the pair joined as name-id.
        /// </summary>
        public void DeleteAllCRMImageBook(string EntityName, System.Guid CrmId)
        {
            SqlCommand myCommand = new SqlCommand(
                "dbo.adn_DeleteAllCRMImageBook", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            SqlParameter parameterEntityName = new SqlParameter(
                "@EntityName", SqlDbType.NChar, 50);
            parameterEntityName.Value = EntityName;
            myCommand.Parameters.Add(parameterEntityName);

            SqlParameter parameterCrmId =
                new SqlParameter("@CrmId", SqlDbType.UniqueIdentifier);
            parameterCrmId.Value = CrmId;
            myCommand.Parameters.Add(parameterCrmId);

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
#pragma warning disable 168
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageDB DeleteAllCRMImageBook CrmId: {0}-{1}, ex : {2}",
                        EntityName, CrmId, ex), CrmImageTrace.Sw.Info);
                throw;
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }
        }

        /// <summary>
        /// Removes the image book row matching one entity name, CRM id and image id.
        /// </summary>
        public void DeleteCRMImageBook(string EntityName, System.Guid CrmId, int ImageId)
        {
            SqlCommand myCommand = new SqlCommand(
                "dbo.adn_DeleteCRMImageBook", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            SqlParameter parameterEntityName = new SqlParameter(
                "@EntityName", SqlDbType.NChar, 50);
            parameterEntityName.Value = EntityName;
            myCommand.Parameters.Add(parameterEntityName);

            SqlParameter parameterCrmId =
                new SqlParameter("@CrmId", SqlDbType.UniqueIdentifier);
            parameterCrmId.Value = CrmId;
            myCommand.Parameters.Add(parameterCrmId);

            SqlParameter parameterImageId =
               new SqlParameter("@ImageId", SqlDbType.Int, 4);
            parameterImageId.Value = ImageId;
            myCommand.Parameters.Add(parameterImageId);

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
#pragma warning disable 168
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageDB DeleteCRMImageBook ImageId: {0}, ex : {1}",
                        ImageId, ex), CrmImageTrace.Sw.Info);
                throw;
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }
        }

        /// <summary>
        /// Returns a reader over the book row for one entity name, CRM id and image id, holding
        /// myConnection open until the reader is closed.
        /// </summary>
        public SqlDataReader GetSingleCRMImageBook(string EntityName, System.Guid EntityId, int ImageId)
        {
            SqlCommand myCommand = new SqlCommand(
                "dbo.adn_GetSingleCRMImageBook", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            // VarChar sends the entity name as non-Unicode text.
            SqlParameter parameterEntityName = new SqlParameter(
                "@EntityName", SqlDbType.VarChar, 50);
            parameterEntityName.Value = EntityName;
            myCommand.Parameters.Add(parameterEntityName);

            SqlParameter parameterCRMId =
                new SqlParameter("@CRMId", SqlDbType.UniqueIdentifier);
            parameterCRMId.Value = EntityId;
            myCommand.Parameters.Add(parameterCRMId);

            SqlParameter parameterImageId =
                new SqlParameter("@ImageId", SqlDbType.Int, 4);
            parameterImageId.Value = ImageId;
            myCommand.Parameters.Add(parameterImageId);

            SqlDataReader myReader = null;
            try
            {
                myConnection.Open();
                myReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
#pragma warning disable 168
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageDB GetSingleCRMImageBook ex : {0}",
                        ex), CrmImageTrace.Sw.Info);
                if (myReader != null)
                    myReader.Close();
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
                throw;
            }

            return myReader;
        }

        /// <summary>
        /// Unlike the reader methods, this one loads the whole result into a DataSet, so the
        /// connection can be closed before returning and the caller gets no database resources to
        /// release.
        /// </summary>
        public DataSet GetCRMImageBook(string EntityName, System.Guid EntityId)
        {
            // The adapter's SelectCommand runs the procedure on myConnection; it is configured
            // through SelectCommand because the adapter created it from the procedure name.
            SqlDataAdapter myAdapter = new SqlDataAdapter(
                "dbo.adn_GetCRMImageBook", myConnection);
            myAdapter.SelectCommand.CommandType = CommandType.StoredProcedure;

            SqlParameter parameterEntityName = new SqlParameter(
                "@EntityName", SqlDbType.VarChar, 50);
            parameterEntityName.Value = EntityName;
            myAdapter.SelectCommand.Parameters.Add(parameterEntityName);

            SqlParameter parameterCRMId =
                new SqlParameter("@CRMId", SqlDbType.UniqueIdentifier);
            parameterCRMId.Value = EntityId;
            myAdapter.SelectCommand.Parameters.Add(parameterCRMId);

            DataSet myDataSet = new DataSet();
            try
            {
                // Fill opens myConnection itself when it is closed and closes it again afterwards;
                // if the connection was already open, Fill leaves it open.
                myAdapter.Fill(myDataSet);
            }
#pragma warning disable 168
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageDB GetCRMImageBook EntityName: {0}, ex : {1}",
                        EntityName, ex), CrmImageTrace.Sw.Info);
                throw;
            }
            finally
            {
                // This close covers the case where myConnection was already open before Fill, and
                // any failure partway through.
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }
            // The filled DataSet is passed through the inherited CheckDataSetForDates, and that
            // method's result is returned.
            return CheckDataSetForDates(myDataSet);
        }

        /// <summary>
        /// Returns a reader over the result of dbo.adn_GetCRMImageBookNb for one entity name and
        /// CRM id, on the shared connection.
        /// </summary>
        public SqlDataReader GetCRMImageBookNb(string EntityName, System.Guid EntityId)
        {
            SqlCommand myCommand = new SqlCommand(
                "dbo.adn_GetCRMImageBookNb", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            SqlParameter parameterEntityName = new SqlParameter(
                "@EntityName", SqlDbType.VarChar, 50);
            parameterEntityName.Value = EntityName;
            myCommand.Parameters.Add(parameterEntityName);

            SqlParameter parameterCRMId =
                new SqlParameter("@CRMId", SqlDbType.UniqueIdentifier);
            parameterCRMId.Value = EntityId;
            myCommand.Parameters.Add(parameterCRMId);

            SqlDataReader myReader = null;
            try
            {
                myConnection.Open();
                myReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
#pragma warning disable 168
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageDB GetCRMImageBookNb EntityName: {0}, EntityId: {1}, ex : {2}",
                        EntityName, EntityId, ex), CrmImageTrace.Sw.Info);
                if (myReader != null)
                    myReader.Close();
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
                throw;
            }

            return myReader;
        }

        /// <summary>
        /// Pages through image book rows for one image library on the connection from
        /// newConnection; the returned reader closes that connection when the caller closes it.
        /// </summary>
        public SqlDataReader GetCRMAllImageBookPaged(int imageLibId, int page, int recordsPerPage)
        {
            SqlConnection conn = newConnection;
            SqlCommand myCommand = new SqlCommand(
                            "dbo.adn_GetCRMAllImageBookPaged", conn);
            
            myCommand.CommandType = CommandType.StoredProcedure;

            SqlParameter parameterImageLibId = new SqlParameter(
                "@imageLibId", SqlDbType.Int);
            parameterImageLibId.Value = imageLibId;
            myCommand.Parameters.Add(parameterImageLibId);

            SqlParameter parameterPage =
                new SqlParameter("@Page", SqlDbType.Int, 4);
            parameterPage.Value = page;
            myCommand.Parameters.Add(parameterPage);

            SqlParameter parameterRecordsPerPage =
                new SqlParameter("@RecordsPerPage", SqlDbType.Int, 4);
            parameterRecordsPerPage.Value = recordsPerPage;
            myCommand.Parameters.Add(parameterRecordsPerPage);

            SqlDataReader myReader = null;
            try
            {
                conn.Open();
                myReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
#pragma warning disable 168
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageDB GetCRMAllImageBookPaged ex : {0}",
                        ex), CrmImageTrace.Sw.Info);
                if (myReader != null)
                    myReader.Close();
                if (conn.State == ConnectionState.Open)
                    conn.Close();
                throw;
            }
            return myReader;
        }

        /// <summary>
        /// Returns a reader over dbo.adn_GetCRMImageBookFull for one entity, on the connection from
        /// newConnection. The entity name and id are traced at verbose level before the query runs.
        /// </summary>
        public SqlDataReader GetCRMImageBookFull(string EntityName, System.Guid EntityId)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]CRMImageDB GetCRMImageBookFull EntityName: {0}, EntityId: {1}.",
                    EntityName, EntityId), CrmImageTrace.Sw.Info);
            // create the database object
            SqlConnection conn = newConnection;
            SqlCommand myCommand = new SqlCommand(
                    "dbo.adn_GetCRMImageBookFull", conn);

            myCommand.CommandType = CommandType.StoredProcedure;

            SqlParameter parameterEntityName = new SqlParameter(
                "@EntityName", SqlDbType.VarChar, 50);
            parameterEntityName.Value = EntityName;
            myCommand.Parameters.Add(parameterEntityName);

            SqlParameter parameterCRMId =
                new SqlParameter("@CRMId", SqlDbType.UniqueIdentifier);
            parameterCRMId.Value = EntityId;
            myCommand.Parameters.Add(parameterCRMId);
            
            SqlDataReader myReader = null;
            try
            {
                conn.Open();
                myReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
#pragma warning disable 168
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageDB GetCRMImageBookFull EntityName: {0}, ex: {1}",
                        EntityName, ex), CrmImageTrace.Sw.Info);
                if (myReader != null)
                    myReader.Close();
                if (conn.State == ConnectionState.Open)
                    conn.Close();
                throw;
            }
            return myReader;
        }

        /// <summary>
        /// Paged form of GetCRMImageBookFull. The page arguments come first in the signature, but
        /// the procedure receives all four by name.
        /// </summary>
        public SqlDataReader GetCRMImageBookFullPaged(int page, int recordsPerPage, string EntityName, System.Guid EntityId)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]CRMImageDB GetCRMImageBookFullPaged EntityName: {0}, EntityId: {1}, page: {2}, recordsPerPage: {3}.",
                    EntityName, EntityId, page, recordsPerPage), CrmImageTrace.Sw.Info);
            // create the database object
            SqlConnection conn = newConnection;
            SqlCommand myCommand = new SqlCommand(
                            "dbo.adn_GetCRMImageBookFullPaged", conn);
            
            myCommand.CommandType = CommandType.StoredProcedure;

            SqlParameter parameterEntityName = new SqlParameter(
                "@EntityName", SqlDbType.VarChar, 50);
            parameterEntityName.Value = EntityName;
            myCommand.Parameters.Add(parameterEntityName);

            SqlParameter parameterCRMId =
                new SqlParameter("@CRMId", SqlDbType.UniqueIdentifier);
            parameterCRMId.Value = EntityId;
            myCommand.Parameters.Add(parameterCRMId);

            // Page and RecordsPerPage use the same explicit four-byte int parameters as the other
            // paged methods.
            SqlParameter parameterPage =
                new SqlParameter("@Page", SqlDbType.Int,4);
            parameterPage.Value = page;
            myCommand.Parameters.Add(parameterPage);

            SqlParameter parameterRecordsPerPage =
                new SqlParameter("@RecordsPerPage", SqlDbType.Int, 4);
            parameterRecordsPerPage.Value = recordsPerPage;
            myCommand.Parameters.Add(parameterRecordsPerPage);
          

            SqlDataReader myReader = null;
            try
            {
                conn.Open();
                // As in the other readers, the caller must close the returned reader to release
                // the connection taken from newConnection.
                myReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
#pragma warning disable 168
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageDB GetCRMImageBookFull EntityName: {0}, ex: {1}",
                        EntityName, ex), CrmImageTrace.Sw.Info);
                if (myReader != null)
                    myReader.Close();
                if (conn.State == ConnectionState.Open)
                    conn.Close();
                throw;
            }
            return myReader;
        }

    }
}
