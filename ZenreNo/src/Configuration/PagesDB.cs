/*
 * Wraps the page-related stored procedures of the portal database, mostly one procedure per
 * method. Each method builds a command on a connection it gets in one of three ways: the inherited
 * myConnection, newConnection, or a SqlConnection built from Config.ConnectionString. It then adds
 * typed parameters, opens the connection, runs the command and closes the connection again. Write
 * and scalar methods close the connection in a finally block. Reader methods hand back an open
 * SqlDataReader created with CommandBehavior.CloseConnection, so the caller owns that reader and
 * must close it to release the connection. Errors raised inside the database step are written to
 * Trace when DBTraceSwitch is at error level and then rethrown unchanged, except for the Root row
 * step in GetTbAllPortalPages, whose error is only traced.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using ZenreNo.Settings;
using System.Globalization;
using System.Diagnostics;

namespace ZenreNo.Configuration {
    /// <summary>
    /// représente la classe de base de données de gestion des pages
    /// </summary>
    public class PagesDB : DBDataStore {
        /// <summary>
        /// Parent id that the short AddPage overload passes, so pages created through it get 0 as
        /// their parent. GetTbAllPortalPages uses the same 0 as the TabID of its synthetic Root row
        /// and as the parent of rows that come back with no parent.
        /// </summary>
        private const int intParentPageID = 0; //PageID of root in tbTab
        /// <summary>
        /// Roles string that the short AddPage overload grants: the internal all-users role name
        /// followed by a semicolon. It is read from Config once, when each instance is constructed,
        /// so a later change to that setting is not seen by an instance that already exists.
        /// </summary>
        private string DBAllUser2 = Config.InternallAllUsersRole + ";";
        public PagesDB() { }

        /// <summary>
        /// Ajoute une nouvelle Page
        /// </summary>
        /// <param name="portalID">identifiant du premier portaile</param>
        /// <param name="pageName">nom de la page</param>
        /// <param name="pageImage">image de la page</param>
        /// <param name="pageOrder">odre de la page</param>
        /// <param name="NbPanes">nombre de tane sur la page</param>
        /// <param name="width0">largeur tane 1</param>
        /// <param name="width1">largeur tane 2</param>
        /// <param name="width2">largeur tane 3</param>
        /// <param name="width3">largeur tane 4</param>
        /// <param name="width4">largeur tane 5</param>
        /// <returns>le numero de page cree</returns>
        public int AddPage(int portalID, string pageName, string pageImage, int pageOrder, int NbPanes, int width0, int width1, int width2, int width3, int width4) {
            // Delegates to the full overload with parent 0 and the DBAllUser2 roles string, and
            // passes every other argument through unchanged. It returns whatever page id that
            // overload returns.
            return AddPage(portalID, intParentPageID, pageName, pageImage, pageOrder, NbPanes, width0, width1, width2, width3, width4, DBAllUser2);
        }

        /// <summary>
        /// cree une nouvelle page
        /// </summary>
        /// <param name="portalID">identifiant du portaile ouu est cree la page</param>
        /// <param name="parentPageID">identifiant de la page parent</param>
        /// <param name="pageName">nom a affiher de la page</param>
        /// <param name="pageImage">nom de l'image de la page</param>
        /// <param name="pageOrder">odre d'afichage de la page</param>
        /// <param name="NbPanes">nombre de tanes definies pour la page</param>
        /// <param name="width0">largeur tane 1</param>
        /// <param name="width1">largeur tane 2</param>
        /// <param name="width2">largeur tane 3</param>
        /// <param name="width3">largeur tane 4</param>
        /// <param name="width4">largeur tane 5</param>
        /// <param name="authorizedRoles">roles autorises a voir cette page</param>
        /// <returns>renvoit le pageid de la page cree</returns>
        public int AddPage(int portalID, int parentPageID, string pageName, string pageImage, int pageOrder, int NbPanes, int width0, int width1, int width2, int width3, int width4, string authorizedRoles) {
            int returnValue;
            // myConnection may already be open when this runs, for example while a reader returned
            // by one of the myConnection reader methods below has not been closed yet.
            // SqlConnection.Open on an open connection throws InvalidOperationException, which is
            // why an open myConnection is swapped for newConnection before the command is built.
            SqlConnection conn = myConnection;
            if (conn.State == ConnectionState.Open) {
                // another connection is open we need a new one
                conn = newConnection;
            }
            // The using block disposes the command when the method returns or throws. The
            // connection is not disposed here; it is only closed in the finally block further
            // down.
            using (SqlCommand cmd = new SqlCommand("dbo.adn_AddTab", conn)) {

                cmd.CommandType = CommandType.StoredProcedure;

                // AddPortalIDParameters is the base helper that puts the portal id on the command.
                // The order in which parameters are added does not matter, because a SqlClient
                // stored-procedure command binds parameters by name. Each name must therefore
                // match what dbo.adn_AddTab declares.
                AddPortalIDParameters(cmd, portalID);

                SqlParameter parameterParentPageID = new SqlParameter("@ParentTabID", SqlDbType.Int, 4);
                parameterParentPageID.Value = parentPageID;
                cmd.Parameters.Add(parameterParentPageID);
                // A null or empty name is replaced by the placeholder "New Tab". This also keeps
                // the Length check below from throwing on null.
                if (string.IsNullOrEmpty(pageName)) {
                    pageName = "New Tab";
                }
                SqlParameter parameterPageName = new SqlParameter("@TabName", SqlDbType.NVarChar, 50);
                // Names longer than 50 characters are cut with Substring(0, 49). A 60-character
                // name is therefore stored as its first 49 characters, while a name of exactly 50
                // characters passes whole and fits the NVarChar(50) parameter.
                if (pageName.Length > 50) {
                    parameterPageName.Value = pageName.Substring(0, 49);
                } else {
                    parameterPageName.Value = pageName;
                }
                cmd.Parameters.Add(parameterPageName);

                SqlParameter parameterPageImage = new SqlParameter("@TabSkinID", SqlDbType.NVarChar, 50);
                // Trim removes leading and trailing white space from the skin id. A null pageImage
                // throws NullReferenceException here, before the try block, so no trace line is
                // written and no connection is opened.
                parameterPageImage.Value = pageImage.Trim();
                cmd.Parameters.Add(parameterPageImage);

                SqlParameter parameterPageOrder = new SqlParameter("@TabOrder", SqlDbType.Int, 4);
                parameterPageOrder.Value = pageOrder;
                cmd.Parameters.Add(parameterPageOrder);

                // The pane count and all five widths are always sent, whatever value NbPanes
                // holds. How widths beyond the pane count are treated is decided by
                // dbo.adn_AddTab.
                SqlParameter parameterNbPanes = new SqlParameter("@NbPanes", SqlDbType.Int, 4);
                parameterNbPanes.Value = NbPanes;
                cmd.Parameters.Add(parameterNbPanes);

                SqlParameter parameterWidth0 = new SqlParameter("@Width0", SqlDbType.Int, 4);
                parameterWidth0.Value = width0;
                cmd.Parameters.Add(parameterWidth0);

                SqlParameter parameterWidth1 = new SqlParameter("@Width1", SqlDbType.Int, 4);
                parameterWidth1.Value = width1;
                cmd.Parameters.Add(parameterWidth1);

                SqlParameter parameterWidth2 = new SqlParameter("@Width2", SqlDbType.Int, 4);
                parameterWidth2.Value = width2;
                cmd.Parameters.Add(parameterWidth2);

                SqlParameter parameterWidth3 = new SqlParameter("@Width3", SqlDbType.Int, 4);
                parameterWidth3.Value = width3;
                cmd.Parameters.Add(parameterWidth3);

                SqlParameter parameterWidth4 = new SqlParameter("@Width4", SqlDbType.Int, 4);
                parameterWidth4.Value = width4;
                cmd.Parameters.Add(parameterWidth4);

                // Sends the role list as given, sized for up to 512 characters. Unlike the name,
                // it is neither defaulted nor cut here.
                SqlParameter parameterAuthorizedRoles = new SqlParameter("@AuthorizedRoles", SqlDbType.NVarChar, 512);
                parameterAuthorizedRoles.Value = authorizedRoles;
                cmd.Parameters.Add(parameterAuthorizedRoles);

                // Output parameter through which dbo.adn_AddTab hands back the id of the new page.
                // Its value is only read after ExecuteNonQuery has completed.
                SqlParameter parameterPageID = new SqlParameter("@TabID", SqlDbType.Int, 4);
                parameterPageID.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(parameterPageID);

                returnValue = -1;
                try {
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    // The cast needs the procedure to have set @TabID to an integer. If it came
                    // back as DBNull, the cast throws InvalidCastException, which the catch below
                    // traces and rethrows.
                    returnValue = (int)parameterPageID.Value;
                } catch (Exception ex) {
                    // The trace line is only written when the database trace switch enables error
                    // output. The bare throw then rethrows in every case and keeps the original
                    // stack trace.
                    if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB AddTab portalID: {0},tabName: {1}, ex: {2}", portalID, pageName, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                    }
                    throw;
                } finally {
                    // Runs whether the insert worked or failed, so the connection is returned in
                    // both cases. The State check skips Close when Open itself failed and the
                    // connection never opened.
                    if (conn.State == ConnectionState.Open) {
                        conn.Close();
                    }
                }
                return returnValue;
            }
        }

        /// <summary>
        /// supprime une page de la base
        /// </summary>
        /// <param name="PageID">id de la page a supprimer</param>
        public void DeletePage(int PageID) {
            // Unlike AddPage, this uses myConnection without checking its state first. Open below
            // therefore throws InvalidOperationException if a reader still holds myConnection
            // open. The using block disposes only the command.
            using (SqlCommand cmd = new SqlCommand("dbo.adn_DeleteTab", myConnection)) {
                cmd.CommandType = CommandType.StoredProcedure;
                AddPageIDParameters(cmd, PageID);
                try {
                    myConnection.Open();
                    cmd.ExecuteNonQuery();
                    // Cache entries are dropped only after the procedure has succeeded: first the
                    // global pages key, then whatever RemoveAll selects for
                    // "_PageNavigationSettings_" and for "_AuthorizedPageStripDetail". If one of
                    // these removals throws, the delete has already run, yet the caller still
                    // receives the exception.
                    ZenreNo.Settings.Cache.CurrentCache.RemoveGlobalPagesCacheKey();
                    ZenreNo.Settings.Cache.CurrentCache.RemoveAll("_PageNavigationSettings_");
                    ZenreNo.Settings.Cache.CurrentCache.RemoveAll("_AuthorizedPageStripDetail");
                } catch (Exception ex) {
                    if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB DeleteTab pageID: {0}, ex: {1}", PageID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                    }
                    throw;
                } finally {
                    if (myConnection.State == ConnectionState.Open) {
                        myConnection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Recover a page  for backup purpose
        /// </summary>
        /// <param name="PageID">id de la page a recuperer</param>
        public void RecoverPage(int PageID, int newPortalID, int newParentPageID, int TabLayout) {
            // Restores page PageID through dbo.adn_RecoverPage under newPortalID and
            // newParentPageID, with TabLayout as its layout value. It then clears the same cache
            // entries as DeletePage. All parameters are plain ints sent as given.
            SqlCommand cmd = new SqlCommand("dbo.adn_RecoverPage", myConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            AddPageIDParameters(cmd, PageID);
            SqlParameter parameterNewPortalID = new SqlParameter("@NewPortalID", SqlDbType.Int, 4);
            parameterNewPortalID.Value = newPortalID;
            cmd.Parameters.Add(parameterNewPortalID);
            SqlParameter parameterNewParentPageID = new SqlParameter("@NewParentPageID", SqlDbType.Int, 4);
            parameterNewParentPageID.Value = newParentPageID;
            cmd.Parameters.Add(parameterNewParentPageID);
            SqlParameter parameterTabLayout = new SqlParameter("@TabLayout", SqlDbType.Int, 4);
            parameterTabLayout.Value = TabLayout;
            cmd.Parameters.Add(parameterTabLayout);
            try {
                myConnection.Open();
                cmd.ExecuteNonQuery();
                // Same three cache removals as in DeletePage, again reached only after
                // ExecuteNonQuery succeeds. This way later reads go back to the database for the
                // page tree that the recovery changed.
                ZenreNo.Settings.Cache.CurrentCache.RemoveGlobalPagesCacheKey();
                ZenreNo.Settings.Cache.CurrentCache.RemoveAll("_PageNavigationSettings_");
                ZenreNo.Settings.Cache.CurrentCache.RemoveAll("_AuthorizedPageStripDetail");
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB RecoverPage pageID: {0}, ex: {1}", PageID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw;
            } finally {
                if (myConnection.State == ConnectionState.Open) {
                    myConnection.Close();
                }
            }
        }
        /// <summary>
        /// met a jour les informations d'une page
        /// </summary>
        /// <param name="portalID">identifiant du portaile contenenant la page</param>
        /// <param name="pageID">identifiant de la page</param>
        /// <param name="parentPageID">identifiant de la page parent</param>
        /// <param name="pageName">nom de la page</param>
        /// <param name="pageImage">image de la page</param>
        /// <param name="pageOrder">Odre de la page</param>
        /// <param name="NbPanes">Nobmre de tanes de la page</param>
        /// <param name="width0">largeur tane 1</param>
        /// <param name="width1">largeur tane 2</param>
        /// <param name="width2">largeur tane 3</param>
        /// <param name="width3">largeur tane 4</param>
        /// <param name="width4">larggeur tane 5</param>
        /// <param name="authorizedRoles">roles autorises a voir la page</param>
        public void UpdatePage(int portalID, int pageID, int parentPageID, string pageName, string pageImage, int pageOrder, int NbPanes, int width0, int width1, int width2, int width3, int width4, string authorizedRoles) {
            // Uses the same open-connection guard as AddPage. The difference is the fallback: a
            // new SqlConnection built from Config.ConnectionString rather than newConnection.
            SqlConnection conn = myConnection;
            if (conn.State == ConnectionState.Open) {
                // another connection is open we need a new one
                conn = new SqlConnection(ZenreNo.Settings.Config.ConnectionString);
            }
            using (SqlCommand cmd = new SqlCommand("dbo.adn_UpdateTab", conn)) {

                cmd.CommandType = CommandType.StoredProcedure;
                AddPortalIDParameters(cmd, portalID);
                // Every field is sent on each call, and this method has no way to leave one out.
                // Callers therefore need to pass current values for the fields they do not mean to
                // change.
                AddPageIDParameters(cmd, pageID);
                SqlParameter parameterParentPageID = new SqlParameter("@ParentTabID", SqlDbType.Int, 4);
                parameterParentPageID.Value = parentPageID;
                cmd.Parameters.Add(parameterParentPageID);
                // A null or empty name becomes the HTML non-breaking space entity "&nbsp;", not
                // "New Tab" as in AddPage. That six-character value is what gets stored and what
                // the trace line below reports.
                if (string.IsNullOrEmpty(pageName)) {
                    pageName = "&nbsp;";
                }
                SqlParameter parameterPageName = new SqlParameter("@TabName", SqlDbType.NVarChar, 50);
                // Same cut as in AddPage: a name longer than 50 characters keeps its first 49.
                if (pageName.Length > 50) {
                    parameterPageName.Value = pageName.Substring(0, 49);
                } else {
                    parameterPageName.Value = pageName;
                }
                cmd.Parameters.Add(parameterPageName);
                SqlParameter parameterPageImage = new SqlParameter("@TabSkinID", SqlDbType.NVarChar, 50);
                // As in AddPage, a null pageImage throws at Trim before the try block, so neither
                // a trace line nor a database call happens.
                parameterPageImage.Value = pageImage.Trim();
                cmd.Parameters.Add(parameterPageImage);

                SqlParameter parameterPageOrder = new SqlParameter("@TabOrder", SqlDbType.Int, 4);
                parameterPageOrder.Value = pageOrder;
                cmd.Parameters.Add(parameterPageOrder);

                SqlParameter parameterNbPanes = new SqlParameter("@NbPanes", SqlDbType.Int, 4);
                parameterNbPanes.Value = NbPanes;
                cmd.Parameters.Add(parameterNbPanes);

                SqlParameter parameterWidth0 = new SqlParameter("@Width0", SqlDbType.Int, 4);
                parameterWidth0.Value = width0;
                cmd.Parameters.Add(parameterWidth0);

                SqlParameter parameterWidth1 = new SqlParameter("@Width1", SqlDbType.Int, 4);
                parameterWidth1.Value = width1;
                cmd.Parameters.Add(parameterWidth1);

                SqlParameter parameterWidth2 = new SqlParameter("@Width2", SqlDbType.Int, 4);
                parameterWidth2.Value = width2;
                cmd.Parameters.Add(parameterWidth2);

                SqlParameter parameterWidth3 = new SqlParameter("@Width3", SqlDbType.Int, 4);
                parameterWidth3.Value = width3;
                cmd.Parameters.Add(parameterWidth3);

                SqlParameter parameterWidth4 = new SqlParameter("@Width4", SqlDbType.Int, 4);
                parameterWidth4.Value = width4;
                cmd.Parameters.Add(parameterWidth4);

                SqlParameter parameterAuthorizedRoles = new SqlParameter("@AuthorizedRoles", SqlDbType.NVarChar, 512);
                parameterAuthorizedRoles.Value = authorizedRoles;
                cmd.Parameters.Add(parameterAuthorizedRoles);
                try {
                    conn.Open();
                    cmd.ExecuteNonQuery();
                } catch (Exception ex) {
                    if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                        // The trace line labels this call UpdateTab and records the name after
                        // defaulting. An empty input therefore shows up as &nbsp; in the trace.
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB UpdateTab portalID: {0},tabName: {1}, ex: {2}", portalID, pageName, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                    }
                    throw;
                } finally {
                    if (conn.State == ConnectionState.Open) {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// met a jour l'ordre de la page
        /// </summary>
        /// <param name="PageID">identifiant de la page</param>
        /// <param name="pageOrder">valeur de l'ordre</param>
        public void UpdatePageOrder(int PageID, int pageOrder) {
            // Changes only the display order of PageID. It uses the same open-connection guard as
            // UpdatePage, so it still works while myConnection is held by a reader.
            SqlConnection conn = myConnection;
            if (conn.State == ConnectionState.Open) {
                // another connection is open we need a new one
                conn = new SqlConnection(ZenreNo.Settings.Config.ConnectionString);
            }
            using (SqlCommand cmd = new SqlCommand("dbo.adn_UpdateTabOrder", conn)) {

                cmd.CommandType = CommandType.StoredProcedure;
                AddPageIDParameters(cmd, PageID);
                SqlParameter parameterPageOrder = new SqlParameter("@TabOrder", SqlDbType.Int, 4);
                parameterPageOrder.Value = pageOrder;
                cmd.Parameters.Add(parameterPageOrder);
                try {
                    conn.Open();
                    cmd.ExecuteNonQuery();
                } catch (Exception ex) {
                    if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB UpdateTabOrder pageID: {0}, pageOrder: {1}, ex: {2}", PageID, pageOrder, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                    }
                    throw;
                } finally {
                    if (conn.State == ConnectionState.Open) {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// met a jour le nom de la page
        /// </summary>
        /// <param name="pageID">identifiant de la page</param>
        /// <param name="pageName">nom de la page</param>
        public void UpdatePageName(int pageID, string pageName) {
            // There is no default for an empty or null name here, unlike AddPage and UpdatePage.
            // An empty name is sent as it is. A null name throws NullReferenceException at the
            // Length check below, outside the try block, so it is not traced.
            using (SqlCommand cmd = new SqlCommand("dbo.adn_UpdateTabName", myConnection)) {
                cmd.CommandType = CommandType.StoredProcedure;
                AddPageIDParameters(cmd, pageID);
                SqlParameter parameterPageName = new SqlParameter("@TabName", SqlDbType.NVarChar, 50);
                // Same cut as the other writers: a 51-character name is stored as 49 characters,
                // and a name of exactly 50 characters is sent whole.
                if (pageName.Length > 50) {
                    parameterPageName.Value = pageName.Substring(0, 49);
                } else {
                    parameterPageName.Value = pageName;
                }
                cmd.Parameters.Add(parameterPageName);
                try {
                    myConnection.Open();
                    cmd.ExecuteNonQuery();
                } catch (Exception ex) {
                    if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB UpdatePageName pageID: {0}, pageName: {1}, ex: {2}", pageID, pageName, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                    }
                    throw;
                } finally {
                    if (myConnection.State == ConnectionState.Open) {
                        myConnection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// met a jour la page parent d'une page donnée
        /// </summary>
        /// <param name="pageID">identifiant de la page</param>
        /// <param name="parentPageID">nouveau parent de la page</param>
        /// <param name="portalID">identifiant du portaile conteannt les pages</param>
        public void UpdatePageParent(int pageID, int parentPageID, int portalID) {
            // Moves pageID under parentPageID within portalID through dbo.adn_UpdateTabParent.
            // Passing 0 gives the page the same parent value that the short AddPage overload uses
            // for top-level pages. It runs on myConnection with no state check.
            using (SqlCommand cmd = new SqlCommand("dbo.adn_UpdateTabParent", myConnection)) {
                cmd.CommandType = CommandType.StoredProcedure;
                AddPortalIDParameters(cmd, portalID);
                AddPageIDParameters(cmd, pageID);
                SqlParameter parameterParentPageID = new SqlParameter("@ParentTabID", SqlDbType.Int, 4);
                parameterParentPageID.Value = parentPageID;
                cmd.Parameters.Add(parameterParentPageID);
                try {
                    myConnection.Open();
                    cmd.ExecuteNonQuery();
                } catch (Exception ex) {
                    if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB UpdatePageParent pageID: {0}, parentPageID: {1}, ex: {2}", pageID, parentPageID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                    }
                    throw;
                } finally {
                    if (myConnection.State == ConnectionState.Open) {
                        myConnection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// met a jour le nombre de zone de la page
        /// </summary>
        /// <param name="pageID">identifiant de la page</param>
        /// <param name="NbPanes">nobmre de tanes</param>
        /// <param name="width0">largeur tane 1</param>
        /// <param name="width1">largeur tane 2</param>
        /// <param name="width2">largeur tane 3</param>
        /// <param name="width3">largeur tane 4</param>
        /// <param name="width4">largeur tane 5</param>
        public void UpdatePagePanes(int pageID, int NbPanes, int width0, int width1, int width2, int width3, int width4) {
            // Sends the pane count and the five widths, the same values that AddPage and
            // UpdatePage send. Name, order and roles are not sent at all.
            using (SqlCommand cmd = new SqlCommand("dbo.adn_UpdatePagePanes", myConnection)) {
                cmd.CommandType = CommandType.StoredProcedure;
                AddPageIDParameters(cmd, pageID);
                SqlParameter parameterNbPanes = new SqlParameter("@NbPanes", SqlDbType.Int, 4);
                parameterNbPanes.Value = NbPanes;
                cmd.Parameters.Add(parameterNbPanes);
                SqlParameter parameterWidth0 = new SqlParameter("@Width0", SqlDbType.Int, 4);
                parameterWidth0.Value = width0;
                cmd.Parameters.Add(parameterWidth0);
                SqlParameter parameterWidth1 = new SqlParameter("@Width1", SqlDbType.Int, 4);
                parameterWidth1.Value = width1;
                cmd.Parameters.Add(parameterWidth1);
                SqlParameter parameterWidth2 = new SqlParameter("@Width2", SqlDbType.Int, 4);
                parameterWidth2.Value = width2;
                cmd.Parameters.Add(parameterWidth2);
                SqlParameter parameterWidth3 = new SqlParameter("@Width3", SqlDbType.Int, 4);
                parameterWidth3.Value = width3;
                cmd.Parameters.Add(parameterWidth3);
                SqlParameter parameterWidth4 = new SqlParameter("@Width4", SqlDbType.Int, 4);
                parameterWidth4.Value = width4;
                cmd.Parameters.Add(parameterWidth4);
                try {
                    myConnection.Open();
                    cmd.ExecuteNonQuery();
                } catch (Exception ex) {
                    if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB UpdatePagePanes pageID: {0}, ex : {1}", pageID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                    }
                    throw;
                } finally {
                    if (myConnection.State == ConnectionState.Open) {
                        myConnection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// renvoit le datareader de recherche des page d'un protaile
        /// </summary>
        /// <param name="portalID">identifiant du portaile</param>
        /// <returns>un datareader surles pages trouvées</returns>
        public SqlDataReader GetAllPortalPages(int portalID) {
            // Reads through newConnection rather than myConnection. Because of
            // CommandBehavior.CloseConnection below, that connection stays open until the caller
            // closes the returned reader.
            SqlConnection conn = newConnection;
            // On the admin portal the procedure dbo.adn_GetAllPortalTabs runs; elsewhere
            // dbo.adn_GetAllPortalPages runs. Both receive the same two parameters, the portal id
            // and the language.
            SqlCommand cmd = new SqlCommand(ZenreNo.Settings.Config.IsAdminPortal ? "dbo.adn_GetAllPortalTabs" : "dbo.adn_GetAllPortalPages", conn);

            cmd.CommandType = CommandType.StoredProcedure;
            AddPortalIDParameters(cmd, portalID);
            // @PortalLanguage carries CurrentUICultureName and is declared for up to 12
            // characters. The same parameter appears in the other methods that read
            // language-dependent page data.
            SqlParameter parameterCurrentUICultureName = new SqlParameter("@PortalLanguage", SqlDbType.NVarChar, 12);
            parameterCurrentUICultureName.Value = CurrentUICultureName;
            cmd.Parameters.Add(parameterCurrentUICultureName);
            SqlDataReader dr = null;
            try {
                conn.Open();
                // CloseConnection ties the connection's lifetime to the reader. The caller must
                // close or dispose the returned reader, and doing so closes the connection too;
                // nothing in this method closes it on success.
                dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB GetAllPortalPages portalID: {0}, ex: {1}", portalID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                if (dr != null) {
                    dr.Close();
                }
                // If Open succeeded but ExecuteReader failed, the connection is still open at this
                // point. It is closed here before the exception is rethrown, so a failed read does
                // not leave it open.
                if (conn.State == ConnectionState.Open) {
                    conn.Close();
                }
                throw;
            }
            return dr;
        }

        /// <summary>
        /// renvoit le datareader de recherche d'une page
        /// </summary>
        /// <param name="pageID">identifiant de la page</param>
        /// <returns>un datareader sur la page trouvée</returns>
        public SqlDataReader GetPortalPage(int pageID) {
            // Reads a single page by pageID in the current UI language. It follows the same
            // newConnection and reader-ownership rules as GetAllPortalPages.
            SqlConnection conn = newConnection;
            SqlCommand cmd = new SqlCommand("dbo.adn_GetPortalPage", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            AddPageIDParameters(cmd, pageID);
            SqlParameter parameterCurrentUICultureName = new SqlParameter("@PortalLanguage", SqlDbType.NVarChar, 12);
            parameterCurrentUICultureName.Value = CurrentUICultureName;
            cmd.Parameters.Add(parameterCurrentUICultureName);
            SqlDataReader dr = null;
            try {
                conn.Open();
                dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB GetPortalPage pageID: {0} ex: {1}", pageID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                if (dr != null) {
                    dr.Close();
                }
                if (conn.State == ConnectionState.Open) {
                    conn.Close();
                }
                throw;
            }
            return dr;
        }

        /// <summary>
        /// renvoit le dataset de recherche des page d'un protaile
        /// </summary>
        /// <param name="portalID">identifiant du portaile</param>
        /// <returns>un dataset des pages</returns>
        public DataSet GetTbAllPortalPages(int portalID) {
            // Always calls dbo.adn_GetAllPortalTabs, whatever IsAdminPortal says. It fills an
            // in-memory DataSet named Pages, so the connection can be closed before the method
            // returns.
            SqlCommand cmd = new SqlCommand("dbo.adn_GetAllPortalTabs", myConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            AddPortalIDParameters(cmd, portalID);
            SqlParameter parameterLanguage = new SqlParameter("@PortalLanguage", SqlDbType.NVarChar, 12);
            parameterLanguage.Value = CurrentUICultureName;
            cmd.Parameters.Add(parameterLanguage);
            SqlDataAdapter adapter = new SqlDataAdapter(cmd);
            DataSet ds = new DataSet("Pages");
            try {
                // The connection is opened before Fill, so Fill leaves it open and the finally
                // block below closes it. Table 0 is the first result set of the procedure; if the
                // procedure returned none, Tables[0] throws and the outer catch rethrows.
                myConnection.Open();
                adapter.Fill(ds);
                DataTable dt = ds.Tables[0];
                if (Diagnostics.DBTraceSwitch.Sw.TraceVerbose) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PagesDB GetTbAllPortalPages portalID: {0}, Cout: {1}", portalID, dt.Rows.Count), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                try {
                    //add the "root"
                    DataRow dr = dt.NewRow();
                    dr["TabID"] = 0;
                    dr["TabName"] = "Root";
                    dr["TabSkinID"] = string.Empty;
                    dr["TabOrder"] = 0;
                    dr["nbModules"] = 0;
                    dt.Rows.Add(dr);
                } catch (Exception ex) {
                    if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB GetTbAllPortalPages Adding root portalID: {0}, ex: {1}", portalID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                    }
                }
                // Every row whose ParentTabID is DBNull gets 0, which attaches top-level pages to
                // the Root row. The new Root row never had ParentTabID set, so it also ends up
                // with 0 as its parent. Changing field values while iterating Rows is allowed
                // here, because no row is added or removed inside the loop.
                foreach (DataRow dr in dt.Rows) {
                    if (Convert.IsDBNull(dr["ParentTabID"]) || dr["ParentTabID"] == null) {
                        dr["ParentTabID"] = 0;
                    }
                }
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB GetTbAllPortalPages portalID: {0}, ex: {1}", portalID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw;
            } finally {
                if (myConnection.State == ConnectionState.Open) {
                    myConnection.Close();
                }
            }
            return ds;
        }

        /// <summary>
        /// Repertrice les informations des pages du portaile portalID
        /// </summary>
        /// <param name="portalID">identifiant du portaile</param>
        /// <returns>une table de pages</returns>
        public DataTable GetPagesFlatTable(int portalID) {
            // Builds a text batch rather than a stored-procedure command. A portalID of 7 gives
            // "dbo.adn_GetPageTree 7", which SQL Server runs as a call to that procedure because
            // it is the first statement of the batch. portalID is an int, so the text can only
            // contain digits and a sign.
            string sql = "dbo.adn_GetPageTree " + portalID.ToString();
            SqlDataAdapter da = new SqlDataAdapter(sql, myConnection);
            DataTable dt = new DataTable("Pages");
            try {
                // The connection is not opened here: Fill opens a closed connection itself and
                // closes it again when it is done. The finally block therefore only closes a
                // connection that was already open when the method began.
                da.Fill(dt);
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB GetPagesFlatTable portalID: {0}, ex: {1}", portalID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw;
            } finally {
                if (myConnection.State == ConnectionState.Open) {
                    myConnection.Close();
                }
            }
            return dt;
        }

        /// <summary>
        /// recupere l'identifiant d'une page suivant l'identifiant de son parent
        /// </summary>
        /// <param name="portalID">identifiant du portaile</param>
        /// <param name="parentPageID">id de la page parent</param>
        /// <param name="pageName">nom de la page</param>
        /// <returns>identifiant de la page</returns>
        public int GetPageByParentID(int portalID, int parentPageID, string pageName) {
            // Looks up the id of the page named pageName directly under parentPageID in portalID.
            // Unlike the write methods, the name is sent exactly as given, with no default and no
            // cut.
            SqlCommand cmd = new SqlCommand("dbo.adn_GetPageByParentID", myConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            AddPortalIDParameters(cmd, portalID);
            SqlParameter parameterParentPageID = new SqlParameter("@ParentTabID", SqlDbType.Int, 4);
            parameterParentPageID.Value = parentPageID;
            cmd.Parameters.Add(parameterParentPageID);
            SqlParameter parameterPageName = new SqlParameter("@TabName", SqlDbType.NVarChar, 50);
            parameterPageName.Value = pageName;
            cmd.Parameters.Add(parameterPageName);
            int ret = 0;
            try {
                myConnection.Open();
                // ExecuteScalar returns the first column of the first row. When no page matches,
                // it returns null and the cast throws NullReferenceException; a DBNull value
                // throws InvalidCastException instead. Either way a missing page reaches the
                // caller as a rethrown exception, not as the initial 0.
                ret = (int)cmd.ExecuteScalar();
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB GetPageByParentID portalID: {0}, pageName: {1}, ex  {2}", portalID, pageName, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw;
            } finally {
                if (myConnection.State == ConnectionState.Open) {
                    myConnection.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// recupere l'identifiant de la page parent d'une page a partir de son identifiant
        /// </summary>
        /// <param name="portalID">identifiant du portaile</param>
        /// <param name="pageID">identifiant de la page</param>
        /// <returns>identifiant de la page parent</returns>
        public int GetPageParentID(int portalID, int pageID) {
            // Reads the parent id of pageID through dbo.adn_GetPagesParentTabID and casts it the
            // same way as GetPageByParentID. A missing row throws, and a DBNull value, such as a
            // NULL parent column, throws InvalidCastException rather than yielding 0.
            SqlCommand cmd = new SqlCommand("dbo.adn_GetPagesParentTabID", myConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            AddPortalIDParameters(cmd, portalID);
            AddPageIDParameters(cmd, pageID);
            int ret = 0;
            try {
                myConnection.Open();
                ret = (int)cmd.ExecuteScalar();
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB GetPageParentID portalID: {0},pageID: {1}, ex : {2}", portalID, pageID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw;
            } finally {
                if (myConnection.State == ConnectionState.Open) {
                    myConnection.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// recupere  l'ordre d'affichage d'une page donnée
        /// </summary>
        /// <param name="portalID">identifiant du portaile</param>
        /// <param name="pageID">identifiant de la page</param>
        /// <returns>ordre d'affichage de la page</returns>
        public int GetPageTabOrder(int portalID, int pageID) {
            // Returns the display order of pageID in portalID. The scalar must be an int: a
            // missing row or a NULL order throws and is rethrown, so the method only returns
            // normally with a value read from the database.
            SqlCommand cmd = new SqlCommand("dbo.adn_GetPageTabOrder", myConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            AddPortalIDParameters(cmd, portalID);
            AddPageIDParameters(cmd, pageID);
            int ret = 99990;
            try {
                myConnection.Open();
                ret = (int)cmd.ExecuteScalar();
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB GetPageTabOrder portalID: {0},pageID: {1}, ex: {2}", portalID, pageID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw;
            } finally {
                if (myConnection.State == ConnectionState.Open) {
                    myConnection.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// renvoit le datareader de recherce des page d'un protaile
        /// </summary>
        /// <param name="portalID">identifiant du portaile</param>
        /// <returns>un datareader des pages</returns>
        public SqlDataReader GetPagesFlat(int portalID) {
            // Returns a reader over dbo.adn_GetTabsFlat for the whole portal, run on myConnection.
            // Until the caller closes that reader, myConnection stays open, and methods that open
            // myConnection without a state check fail in the meantime.
            SqlCommand cmd = new SqlCommand("dbo.adn_GetTabsFlat", myConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            AddPortalIDParameters(cmd, portalID);
            SqlDataReader dr = null;
            try {
                myConnection.Open();
                dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB GetPagesFlat portalID: {0}, ex: {1}", portalID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                if (dr != null) {
                    dr.Close();
                }
                if (myConnection.State == ConnectionState.Open) {
                    myConnection.Close();
                }
                throw;
            }
            return dr;
        }

        /// <summary>
        /// renvoit le datareader de recherce des page d'un protaile
        /// </summary>
        /// <param name="portalID">identifiant du portaile</param>
        /// <param name="pageID">identifiant de la page de depart</param>
        /// <returns>un datareader des pages contrles par pageID</returns>
        public SqlDataReader GetPagesInPage(int portalID, int pageID) {
            // Returns a reader over the rows dbo.adn_GetTabsinTab gives for pageID in portalID. It
            // has the same myConnection and ownership rules as GetPagesFlat: the reader must be
            // closed to free the connection.
            SqlCommand cmd = new SqlCommand("dbo.adn_GetTabsinTab", myConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            AddPortalIDParameters(cmd, portalID);
            AddPageIDParameters(cmd, pageID);
            SqlDataReader dr = null;
            try {
                myConnection.Open();
                dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB GetPagesInPage portalID : {0}, ex : {1}", portalID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                if (dr != null) {
                    dr.Close();
                }
                if (myConnection.State == ConnectionState.Open) {
                    myConnection.Close();
                }
                throw;
            }
            return dr;
        }

        /// <summary>
        /// renvoit le datareader de recherce des page d'un protaile
        /// </summary>
        /// <param name="portalID">identifiant du portaile</param>
        /// <param name="pageID">page de depart</param>
        /// <returns>un datareader contenat les parents de la page pageID</returns>
        public SqlDataReader GetPagesParent(int portalID, int pageID) {
            // Returns a reader over the rows dbo.adn_GetTabsParent gives for pageID in portalID,
            // the parents of that page according to its summary. Closing the reader closes
            // myConnection.
            SqlCommand cmd = new SqlCommand("dbo.adn_GetTabsParent", myConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            AddPortalIDParameters(cmd, portalID);
            AddPageIDParameters(cmd, pageID);
            SqlDataReader dr = null;
            try {
                myConnection.Open();
                dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB GetPagesParent portalID: {0}, ex: {1}", portalID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                if (dr != null) {
                    dr.Close();
                }
                if (myConnection.State == ConnectionState.Open) {
                    myConnection.Close();
                }
                throw;
            }
            return dr;
        }

        /// <summary>
        /// renvoit le datareader de recherce des propietee de page d'un protaile
        /// </summary>
        /// <param name="portalID">identifiant du portaile</param>
        /// <param name="PageID">identifiant de la page</param>
        /// <returns>un datareader des propriectees de page trouve</returns>
        public SqlDataReader GetPageSettingsPages(int portalID, int PageID) {
            // Uses the same admin/non-admin procedure switch as GetAllPortalPages and also sends
            // the language. It runs on myConnection, so the returned reader keeps myConnection
            // open until the caller closes it.
            SqlCommand cmd = new SqlCommand(ZenreNo.Settings.Config.IsAdminPortal ? "dbo.adn_GetTabSettings" : "dbo.adn_GetPageSettings", myConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            AddPortalIDParameters(cmd, portalID);
            AddPageIDParameters(cmd, PageID);
            SqlParameter parameterCurrentUICultureName = new SqlParameter("@PortalLanguage", SqlDbType.NVarChar, 12);
            parameterCurrentUICultureName.Value = CurrentUICultureName;
            cmd.Parameters.Add(parameterCurrentUICultureName);
            SqlDataReader dr = null;
            try {
                myConnection.Open();
                dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB GetPageSettingsPages PageID: {0}, ex: {1}", PageID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                if (dr != null) {
                    dr.Close();
                }
                if (myConnection.State == ConnectionState.Open) {
                    myConnection.Close();
                }
                throw;
            }
            return dr;
        }

        //Url Friend


        /// <summary>
        /// renvoit le datareader de recherce des url friend d'une page
        /// </summary>
        /// <param name="pageID">identifiant de la page</param>
        /// <returns>un datareader des url friends trouves</returns>
        public SqlDataReader GetUrlName(int pageID) {
            // Returns a reader over the friendly-URL rows of one page. The caller must close it to
            // release myConnection.
            SqlCommand cmd = new SqlCommand("dbo.adn_GetUrlName", myConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            AddPageIDParameters(cmd, pageID);
            SqlDataReader dr = null;
            try {
                myConnection.Open();
                dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB GetUrlName PageId: {0}, ex: {1}", pageID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                if (dr != null) {
                    dr.Close();
                }
                if (myConnection.State == ConnectionState.Open) {
                    myConnection.Close();
                }
                throw;
            }
            return dr;
        }

        /// <summary>
        /// met a jour l'url friendly d'une page
        /// </summary>
        /// <param name="pageID">identifiant de la page</param>
        /// <param name="urlName">url friendly de la page</param>
        public void UpdateUrlName(int pageID, string urlName) {
            // Uses the same open-connection guard as UpdatePage. The URL name is sent without
            // trimming, defaulting or cutting, into a parameter declared as NVarChar(50).
            SqlConnection conn = myConnection;
            if (conn.State == ConnectionState.Open) {
                // another connection is open we need a new one
                conn = new SqlConnection(ZenreNo.Settings.Config.ConnectionString);
            }
            using (SqlCommand cmd = new SqlCommand("dbo.adn_UpdateUrlName", conn)) {

                cmd.CommandType = CommandType.StoredProcedure;
                AddPageIDParameters(cmd, pageID);
                SqlParameter parameterUrlName = new SqlParameter("@UrlName", SqlDbType.NVarChar, 50);
                parameterUrlName.Value = urlName;
                cmd.Parameters.Add(parameterUrlName);
                try {
                    conn.Open();
                    cmd.ExecuteNonQuery();
                } catch (Exception ex) {
                    if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB UpdateUrlName pageID: {0}, ex: {1}", pageID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                    }
                    throw;
                } finally {
                    if (conn.State == ConnectionState.Open) {
                        conn.Close();
                    }
                }
            }
        }
        /// <summary>
        /// met a jour l'url friendly d'une page
        /// </summary>
        /// <param name="pageID">identifiant de la page</param>
        /// <param name="urlName">url friendly de la page</param>
        /// <param name="tabLayout">layout of the url name</param>
        public void UpdateUrlAndLayout(int pageID, string urlName, int tabLayout) {
            SqlConnection conn = myConnection;
            if (conn.State == ConnectionState.Open) {
                // another connection is open we need a new one
                conn = new SqlConnection(ZenreNo.Settings.Config.ConnectionString);
            }
            using (SqlCommand cmd = new SqlCommand("dbo.adn_UpdateUrlAndLayout", conn)) {

                cmd.CommandType = CommandType.StoredProcedure;
                AddPageIDParameters(cmd, pageID);
                SqlParameter parameterUrlName = new SqlParameter("@UrlName", SqlDbType.NVarChar, 50);
                parameterUrlName.Value = urlName;
                cmd.Parameters.Add(parameterUrlName);
                // @TabLayout is declared as Int with no size, which suffices because Int has a
                // fixed width. It carries the same kind of value that RecoverPage and
                // GetAllPagesByFlag take.
                SqlParameter parameterTabLayout = new SqlParameter("@TabLayout", SqlDbType.Int);
                parameterTabLayout.Value = tabLayout;
                cmd.Parameters.Add(parameterTabLayout);
                try {
                    conn.Open();
                    cmd.ExecuteNonQuery();
                } catch (Exception ex) {
                    if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB UpdateUrlAndLayout pageID: {0}, ex: {1}", pageID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                    }
                    throw;
                } finally {
                    if (conn.State == ConnectionState.Open) {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// renvoit le datareader de recherce des url friend d'un protaile
        /// </summary>
        /// <param name="portalID">identifiant du portaile</param>
        /// <returns>un datareader des urlfriend trouveé</returns>
        public SqlDataReader GetAllUrlNameByPortal(int portalID) {
            // Returns a reader over the friendly URLs of portalID, run on myConnection. The caller
            // closes it, which also closes the connection.
            SqlCommand cmd = new SqlCommand("dbo.adn_GetAllUrlNameByPortal", myConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            AddPortalIDParameters(cmd, portalID);
            SqlDataReader dr = null;
            try {
                myConnection.Open();
                dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB GetAllUrlNameByPortal portalID: {0}, ex: {1}", portalID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                if (dr != null) {
                    dr.Close();
                }
                if (myConnection.State == ConnectionState.Open) {
                    myConnection.Close();
                }
                throw;
            }
            return dr;
        }

        /// <summary>
        /// renvoit le datareader de recherce de toutes les url friend
        /// </summary>
        /// <param name="portalID">identifiant du portaile</param>
        /// <returns>un datareader des urlfriend trouveé</returns>
        public SqlDataReader GetAllUrlName(int portalID) {
            // Returns a reader over dbo.adn_GetAllUrlName, run without any command parameters.
            // Ownership works as in GetAllUrlNameByPortal: closing the reader closes myConnection.
            SqlCommand cmd = new SqlCommand("dbo.adn_GetAllUrlName", myConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            SqlDataReader dr = null;
            try {
                myConnection.Open();
                dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB GetAllUrlName portalID: {0}, ex: {1}", portalID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                if (dr != null) {
                    dr.Close();
                }
                if (myConnection.State == ConnectionState.Open) {
                    myConnection.Close();
                }
                throw;
            }
            return dr;
        }

        /// <summary>
        /// renvoit le datareader de recherce des pages login  d'un protaile
        /// </summary>
        /// <param name="portalID">identifiant du portaile</param>
        /// <returns>un datareader des pages login trouvées</returns>
        public SqlDataReader GetAllLoginPages(int portalID) {
            // Returns a reader over the login pages of portalID, run on myConnection. The same
            // close-the-reader rule applies.
            SqlCommand cmd = new SqlCommand("dbo.adn_GetAllLoginPages", myConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            AddPortalIDParameters(cmd, portalID);
            SqlDataReader dr = null;
            try {
                myConnection.Open();
                dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB GetAllLoginPages portalID: {0}, ex: {1}", portalID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                if (dr != null) {
                    dr.Close();
                }
                if (myConnection.State == ConnectionState.Open) {
                    myConnection.Close();
                }
                throw;
            }
            return dr;
        }
        /// <summary>
        /// renvoit la table de recherce des pages login  d'un protaile
        /// </summary>
        /// <param name="portalID">identifiant du portaile</param>
        /// <returns>une table des pages login trouvées</returns>
        public DataTable GetAllLoginPagesTb(int portalID) {
            // Table form of GetAllLoginPages: it runs the same procedure through newConnection but
            // fills a DataTable, so no reader is left open. The adapter is built before the portal
            // parameter is added. This works because the adapter keeps a reference to this same
            // command, so the parameter is present by the time Fill runs.
            SqlConnection conn = newConnection;
            SqlCommand cmd = new SqlCommand("dbo.adn_GetAllLoginPages", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            AddPortalIDParameters(cmd, portalID);
            DataTable dt = new DataTable("LoginPages");
            try {
                // Fill opens the closed connection itself and closes it after reading, so no
                // explicit Open is needed. The finally block only closes a connection that was
                // still open.
                da.Fill(dt);
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB GetAllLoginPages portalID: {0}, ex: {1}", portalID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw;
            } finally {
                if (conn.State == ConnectionState.Open) {
                    conn.Close();
                }
            }
            return dt;
        }

        /// <summary>
        /// renvoit le datareader de recherce des pages ayant la meme flag
        /// </summary>
        /// <param name="portalID">identifiant du portaile</param>
        /// <returns>un datareader des pages trouvées</returns>
        public SqlDataReader GetAllPagesByFlag(int portalID, int tabLayout) {
            // Returns a reader over the pages of portalID that dbo.adn_GetAllPagesByFlag selects
            // using @TabLayout, the same value that UpdateUrlAndLayout and RecoverPage write. It
            // runs on myConnection.
            SqlCommand cmd = new SqlCommand("dbo.adn_GetAllPagesByFlag", myConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            AddPortalIDParameters(cmd, portalID);
            SqlParameter parameterTabLayout = new SqlParameter("@TabLayout", SqlDbType.Int);
            parameterTabLayout.Value = tabLayout;
            cmd.Parameters.Add(parameterTabLayout);
            SqlDataReader dr = null;
            try {
                myConnection.Open();
                dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB GetAllPagesByFlag portalID: {0}, ex: {1}", portalID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                if (dr != null) {
                    dr.Close();
                }
                if (myConnection.State == ConnectionState.Open) {
                    myConnection.Close();
                }
                throw;
            }
            return dr;
        }
        /// <summary>
        /// renvoit le dataTable de recherce des pages ayant la meme flag
        /// </summary>
        /// <param name="portalID">identifiant du portaile</param>
        /// <returns>une table des pages trouvées</returns>
        public DataTable GetAllPagesByFlagTb(int portalID, int tabLayout) {
            // Table form of GetAllPagesByFlag. It builds the adapter before adding the parameters,
            // as GetAllLoginPagesTb does, and lets Fill open and close newConnection.
            SqlConnection conn = newConnection;
            SqlCommand cmd = new SqlCommand("dbo.adn_GetAllPagesByFlag", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            AddPortalIDParameters(cmd, portalID);
            SqlParameter parameterTabLayout = new SqlParameter("@TabLayout", SqlDbType.Int);
            parameterTabLayout.Value = tabLayout;
            cmd.Parameters.Add(parameterTabLayout);
            DataTable dt = new DataTable("FlagedPages");
            try {
                da.Fill(dt);
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB GetAllPagesByFlagTb portalID: {0}, ex: {1}", portalID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw;
            } finally {
                if (conn.State == ConnectionState.Open) {
                    conn.Close();
                }
            }
            return dt;
        }

        /// <summary>
        /// renvoit le datareader des parametres personalises d'une page
        /// </summary>
        /// <param name="pageID">identifiant de la page</param>
        /// <returns>un datareader des parametres personalises trouves</returns>
        public SqlDataReader GetPageCustomSettings(int pageID) {
            // Returns a reader over every custom setting of pageID, read through newConnection.
            // Closing the reader closes that connection.
            SqlConnection conn = newConnection;
            SqlCommand cmd = new SqlCommand("dbo.adn_GetTabCustomSettings", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            AddPageIDParameters(cmd, pageID);
            SqlDataReader dr = null;
            try {
                conn.Open();
                dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB GetPageCustomSettings PageID : {0}, ex : {1}", pageID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                if (dr != null) {
                    dr.Close();
                }
                if (conn.State == ConnectionState.Open) {
                    conn.Close();
                }
                throw;
            }
            return dr;
        }

        /// <summary>
        /// renvoit la valeur d'un parametre personalise d'une page
        /// </summary>
        /// <param name="pageID">identifiant de la page</param>
        /// <param name="SettingName">nom du parametre</param>
        /// <returns>la valeur du parametre, ou une chaine vide</returns>
        public string GetPageSingleCustomSettings(int pageID, string SettingName) {
            // Reads one named setting of pageID through an output parameter instead of a result
            // set. The connection is therefore closed in the finally block before the method
            // returns.
            SqlConnection conn = newConnection;
            SqlCommand cmd = new SqlCommand("dbo.adn_GetTabSingleCustomSetting", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            AddPageIDParameters(cmd, pageID);
            SqlParameter parameterSettingName = new SqlParameter("@SettingName", SqlDbType.NVarChar, 50);
            parameterSettingName.Value = SettingName;
            cmd.Parameters.Add(parameterSettingName);
            // Output sized for 1500 characters, the same size UpdatePageSettings declares for the
            // values it writes.
            SqlParameter parameterSettingValue = new SqlParameter("@SettingValue", SqlDbType.NVarChar, 1500);
            parameterSettingValue.Direction = ParameterDirection.Output;
            cmd.Parameters.Add(parameterSettingValue);
            string ret = string.Empty;
            try {
                conn.Open();
                cmd.ExecuteNonQuery();
                // A missing or NULL setting comes back as DBNull and leaves ret as the empty
                // string. Callers therefore cannot tell an absent setting from one stored as
                // empty.
                if (parameterSettingValue.Value != DBNull.Value) {
                    ret = (string)parameterSettingValue.Value;
                }
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB GetPageSingleCustomSettings PageID : {0}, SettingName: {1}, ex : {2}", pageID, SettingName, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw;
            } finally {
                if (conn.State == ConnectionState.Open) {
                    conn.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// Runs dbo.adn_DeleteSiteMap for portalID on myConnection, with no state check. Unlike
        /// DeletePage, it clears no cache entries.
        /// </summary>
        public void DeleteSiteMap(int portalID) {
            SqlCommand cmd = new SqlCommand("dbo.adn_DeleteSiteMap", myConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            AddPortalIDParameters(cmd, portalID);
            try {
                myConnection.Open();
                cmd.ExecuteNonQuery();
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB DeleteSiteMap PortalID : {0}, ex : {1}", portalID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw;
            } finally {
                if (myConnection.State == ConnectionState.Open) {
                    myConnection.Close();
                }
            }
        }

        /// <summary>
        /// renvoit le datareader de recherce des page d'un protaile
        /// </summary>
        /// <param name="portalID">identifiant du portaile</param>
        /// <returns>un datareader des pages trouvées</returns>
        public SqlDataReader GetAllSitePortalPages(int portalID) {
            // Always calls dbo.adn_GetAllPortalPages, whatever IsAdminPortal says, and runs on
            // myConnection; otherwise it works like GetAllPortalPages. Its trace line names the
            // method GetAllPortalSitePages.
            SqlCommand cmd = new SqlCommand("dbo.adn_GetAllPortalPages", myConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            AddPortalIDParameters(cmd, portalID);
            SqlParameter parameterCurrentUICultureName = new SqlParameter("@PortalLanguage", SqlDbType.NVarChar, 12);
            parameterCurrentUICultureName.Value = CurrentUICultureName;
            cmd.Parameters.Add(parameterCurrentUICultureName);
            SqlDataReader dr = null;
            try {
                myConnection.Open();
                dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB GetAllPortalSitePages portalID: {0}, ex: {1}", portalID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                if (dr != null) {
                    dr.Close();
                }
                if (myConnection.State == ConnectionState.Open) {
                    myConnection.Close();
                }
                throw;
            }
            return dr;
        }
        /// <summary>
        /// Ajoute une page a un site map
        /// </summary>
        /// <param name="portalID">identifiant du portaile ou est cree la page</param>
        /// <param name="PageID">identifiant de la nouvelle page</param>
        /// <param name="ParentPageID">identifiant de la page parent</param>
        /// <param name="PageOrder">odre d'afichage de la page</param>
        public void AddSiteMapPage(int portalID, int PageID, int ParentPageID, int PageOrder) {
            // The page id goes through AddSitePageIDParameters, while the parent and the order use
            // @ParentPageID and @PageOrder instead of the @ParentTabID and @TabOrder that the tab
            // procedures take. SqlClient binds parameters by name, so these names must match
            // dbo.adn_AddSiteMapPage.
            SqlCommand cmd = new SqlCommand("dbo.adn_AddSiteMapPage", myConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            AddPortalIDParameters(cmd, portalID);
            AddSitePageIDParameters(cmd, PageID);
            SqlParameter parameterParentPageID = new SqlParameter("@ParentPageID", SqlDbType.Int, 4);
            parameterParentPageID.Value = ParentPageID;
            cmd.Parameters.Add(parameterParentPageID);
            SqlParameter parameterPageOrder = new SqlParameter("@PageOrder", SqlDbType.Int, 4);
            parameterPageOrder.Value = PageOrder;
            cmd.Parameters.Add(parameterPageOrder);
            try {
                myConnection.Open();
                cmd.ExecuteNonQuery();
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB AddSiteMapPage PortalID: {0}, PageID: {1}, ex: {2}", portalID, PageID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw;
            } finally {
                if (myConnection.State == ConnectionState.Open) {
                    myConnection.Close();
                }
            }
        }

        /// <summary>
        /// met a jour les informations de parametres personalise d'une page
        /// </summary>
        /// <param name="pageID">identifiant dela page</param>
        /// <param name="key">propriete de la page</param>
        /// <param name="value">valeur de la page</param>
        public void UpdatePageSettings(int pageID, string key, string value) {
            // Always builds its own SqlConnection from Config.ConnectionString instead of using
            // myConnection. It therefore runs even while a reader holds myConnection open.
            SqlConnection conn = new SqlConnection(ZenreNo.Settings.Config.ConnectionString);
            SqlCommand cmd = new SqlCommand("dbo.adn_UpdateTabCustomSettings", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            AddPageIDParameters(cmd, pageID);
            SqlParameter parameterSettingName = new SqlParameter("@SettingName", SqlDbType.NVarChar, 50);
            parameterSettingName.Value = key.ToUpper();
            cmd.Parameters.Add(parameterSettingName);
            SqlParameter parameterSettingValue = new SqlParameter("@SettingValue", SqlDbType.NVarChar, 1500);
            // The value is sent as given, into a parameter declared for 1500 characters, the same
            // size GetPageSingleCustomSettings reads back.
            parameterSettingValue.Value = value;
            cmd.Parameters.Add(parameterSettingValue);
            try {
                conn.Open();
                cmd.ExecuteNonQuery();
            } catch (Exception ex) {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PagesDB UpdatePageSettings pageID: {0}, ex: {1}", pageID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw;
            } finally {
                if (conn.State == ConnectionState.Open) {
                    conn.Close();
                }
            }
        }

    }
}
