using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using ZenreNo.CRMWrapper;
using ZenreNo.Settings;

namespace ZenreNo.Helpers
{
	/// <summary>Reports a step of a long job: its message and how many steps it counts for.</summary>
	public delegate void ProgressDelegate(string msg, int countInc);

	/// <summary>Sets the total number of steps of a long job and the current one.</summary>
	public delegate void ProgressSetTotalSteps(int newTot, int newVal);

	/// <summary>What a package runs on the portal once its release is installed.</summary>
	public interface IPackageInstaller
	{
		bool Install(CRMWrapperBase wrapper, int portalID);
	}

	/// <summary>A CRM field as the field localizer keeps it.</summary>
	public class CRMLocFieldDesc
	{
		public int FieldId;
		public string Fieldname = string.Empty;
	}

	/// <summary>The localized fields of an entity, by field id.</summary>
	public class CRMFieldDescList : SortedList<int, CRMLocFieldDesc>
	{
	}

	/// <summary>The installed releases of the packages (dbo.adn_GetCurrentPackage, dbo.adn_AddPackage).</summary>
	public class DatabaseDB : DBDataStore
	{
		/// <summary>The last installed release of the package (Release, Version, ReleaseDate), no row when none.</summary>
		public SqlDataReader GetCurrentPackage(string packageName)
		{
			SqlConnection conn = newConnection;
			SqlCommand cmd = new SqlCommand("dbo.adn_GetCurrentPackage", conn);
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.Add("@PackageName", SqlDbType.NVarChar, 128).Value = packageName;
			conn.Open();
			try
			{
				return cmd.ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch
			{
				conn.Close();
				throw;
			}
		}

		public void AddPackage(string packageName, int release, string version, DateTime releaseDate)
		{
			SqlConnection conn = newConnection;
			try
			{
				SqlCommand cmd = new SqlCommand("dbo.adn_AddPackage", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@PackageName", SqlDbType.NVarChar, 128).Value = packageName;
				cmd.Parameters.Add("@Release", SqlDbType.Int).Value = release;
				cmd.Parameters.Add("@Version", SqlDbType.NVarChar, 50).Value = version;
				cmd.Parameters.Add("@ReleaseDate", SqlDbType.DateTime).Value = releaseDate;
				conn.Open();
				cmd.ExecuteNonQuery();
			}
			finally
			{
				if (conn.State == ConnectionState.Open)
					conn.Close();
			}
		}
	}

	/// <summary>Runs the SQL script files of packages, batch by batch ("GO" lines part them).</summary>
	public class DBHelper : DBDataStore
	{
		/// <summary>The errors of the last script, one text per failed batch.</summary>
		public ArrayList errors = new ArrayList();

		private static readonly Regex GoLine = new Regex(@"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);

		/// <summary>
		/// Runs every batch of the file. In a transaction the first error rolls all back;
		/// otherwise each failed batch is noted and the next ones still run.
		/// </summary>
		public void ExecuteScript(string scriptFile, bool inTransaction)
		{
			errors.Clear();
			string[] batches = GoLine.Split(File.ReadAllText(scriptFile, Encoding.UTF8));
			SqlConnection conn = newConnection;
			try
			{
				conn.Open();
				SqlTransaction tr = inTransaction ? conn.BeginTransaction() : null;
				foreach (string batch in batches)
				{
					if (batch.Trim().Length == 0)
						continue;
					try
					{
						new SqlCommand(batch, conn, tr).ExecuteNonQuery();
					}
					catch (SqlException ex)
					{
						errors.Add(string.Format("{0}: {1}", System.IO.Path.GetFileName(scriptFile), ex.Message));
						if (tr != null)
						{
							tr.Rollback();
							return;
						}
					}
				}
				if (tr != null)
					tr.Commit();
			}
			finally
			{
				if (conn.State == ConnectionState.Open)
					conn.Close();
			}
		}
	}
}
