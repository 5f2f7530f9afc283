/*
 * Maps rows of the CRM entity and CRM server tables to plain objects. DBCrmEntity takes its
 * columns from either a live SqlDataReader or a DataRow through one shared constructor, and both
 * classes turn null or DBNull text columns into empty strings with Str. Integer and boolean
 * columns are cast directly, so a DBNull in them throws.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace ZenreNo.Configuration
{
	/// <summary>
	/// A row of the CRM entities table (adn_GetCrmEntity*, adn_GetAllCrmEntity).
	/// </summary>
	public class DBCrmEntity
	{
		public int EntityId;
		public string SchemaName = string.Empty;
		public string EntityVersion = string.Empty;
		public string FriendlyName = string.Empty;
		public string InitClass = string.Empty;
		public string LoadAssembly = string.Empty;
		public string PackageName = string.Empty;

		/// <summary>
		/// The reader must already be positioned on a row; its columns are read by name through the
		/// lambda.
		/// </summary>
		public DBCrmEntity(SqlDataReader dr) : this(c => dr[c]) { }

		public DBCrmEntity(DataRow row) : this(c => row[c]) { }

		/// <summary>
		/// Both public constructors go through this one, so the column names are kept in a single
		/// place.
		/// </summary>
		private DBCrmEntity(Func<string, object> col)
		{
			EntityId = (int)col("EntityID");
			SchemaName = Str(col("SchemaName"));
			EntityVersion = Str(col("EntityVersion"));
			FriendlyName = Str(col("FriendlyName"));
			InitClass = Str(col("InitClass"));
			LoadAssembly = Str(col("LoadAssembly"));
			PackageName = Str(col("PackageName"));
		}

		internal static string Str(object o)
		{
			// DBNull.Value and null both give string.Empty; an int 42 gives "42".
			return (o == null || o == DBNull.Value) ? string.Empty : o.ToString();
		}
	}

	/// <summary>
	/// A row of the CRM servers table (adn_GetCrmServer); the columns carry the names of the
	/// adn_AddCrmServer parameters.
	/// </summary>
	public class DBCrmServer
	{
		public int CrmServerId;
		public string FriendlyName = string.Empty;
		public int CrmVersion;
		public int AuthenticationType;
		public bool UsePreAuthenticate;
		public string Organization = string.Empty;
		public string DiscoServer = string.Empty;
		public int DiscoServerPort;
		public string Server3 = string.Empty;
		public string ServiceAccount = string.Empty;
		public string ServicePassword = string.Empty;
		public string ServiceDomain = string.Empty;
		public string PrivAccount = string.Empty;
		public string PrivPassword = string.Empty;
		public string PrivDomain = string.Empty;
		public string DefaultAccount = string.Empty;
		public string DefaultPassword = string.Empty;
		public string DefaultDomain = string.Empty;
		public string AdminRoleName = string.Empty;
		public int MainPortalID;

		public DBCrmServer(SqlDataReader dr)
		{
			CrmServerId = (int)dr["CrmServerID"];
			FriendlyName = DBCrmEntity.Str(dr["FriendlyName"]);
			CrmVersion = (int)dr["CrmVersion"];
			AuthenticationType = (int)dr["AuthenticationType"];
			// UsePreAuthenticate must come from a bit column, because any other stored type fails
			// the cast.
			UsePreAuthenticate = (bool)dr["UsePreAuthenticate"];
			Organization = DBCrmEntity.Str(dr["Organization"]);
			DiscoServer = DBCrmEntity.Str(dr["DiscoServer"]);
			DiscoServerPort = (int)dr["DiscoServerPort"];
			Server3 = DBCrmEntity.Str(dr["Server3"]);
			ServiceAccount = DBCrmEntity.Str(dr["ServiceAccount"]);
			ServicePassword = DBCrmEntity.Str(dr["ServicePassword"]);
			ServiceDomain = DBCrmEntity.Str(dr["ServiceDomain"]);
			PrivAccount = DBCrmEntity.Str(dr["PrivAccount"]);
			PrivPassword = DBCrmEntity.Str(dr["PrivPassword"]);
			PrivDomain = DBCrmEntity.Str(dr["PrivDomain"]);
			DefaultAccount = DBCrmEntity.Str(dr["DefaultAccount"]);
			// DefaultPassword and DefaultDomain read columns whose names differ from the field
			// names.
			DefaultPassword = DBCrmEntity.Str(dr["DefaultAccountPassword"]);
			DefaultDomain = DBCrmEntity.Str(dr["DefaultAccountDomain"]);
			AdminRoleName = DBCrmEntity.Str(dr["AdminRoleName"]);
			// MainPortalID is the only column here checked for DBNull, and a null becomes 0.
			object mp = dr["MainPortalID"];
			MainPortalID = mp == DBNull.Value ? 0 : (int)mp;
		}
	}
}
