/*
 * Holds one portal record's id, alias, path and type, filled from either a live SqlDataReader row
 * or a DataRow with the same column names. Both constructors cast columns directly, so a DBNull in
 * PortalID, PortalAlias or PortalType throws InvalidCastException; only PortalPath accepts null or
 * DBNull, becoming an empty string.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace ZenreNo.Configuration
{
    public class DBPortal
    {
        /// <summary>
        /// PortalId stays -1 when the parameterless constructor is used.
        /// </summary>
        public int PortalId = -1;
        public string PortalAlias;
        public string PortalPath;
        public int PortalType;

        public DBPortal() { }

        public DBPortal(SqlDataReader dr)
        {
            this.PortalId = (int)dr["PortalID"];
            this.PortalAlias = (string)dr["PortalAlias"];
            this.PortalType = (int)dr["PortalType"];
            object p = dr["PortalPath"];
            if (p == null || p is System.DBNull)
            {
                this.PortalPath = string.Empty;
                return;
            }
            this.PortalPath = (string)p;
        }

        public DBPortal(DataRow dr)
        {
            this.PortalId = (int)dr["PortalID"];
            this.PortalAlias = (string)dr["PortalAlias"];
            this.PortalType = (int)dr["PortalType"];
            object p = dr["PortalPath"];
            if (p == null || p is System.DBNull)
            {
                this.PortalPath = string.Empty;
                return;
            }
            this.PortalPath = (string)p;
        }
    }
   
}
