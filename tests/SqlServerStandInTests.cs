using System.Data;
using System.Data.SqlClient;
using Xunit;

namespace ZenreNo.Tests
{
    // SqlClient through the SQL Server stand-in that start.sh runs on 127.0.0.1:1433, on to MariaDB's zenreno.
    public class SqlServerStandInTests
    {
        const string ConnectionString = "Data Source=127.0.0.1,1433;Initial Catalog=zenreno;User ID=sa;Password=standin";

        [Fact]
        public void StoredProcedureGivesRowsOutputAndStatusAndErrorsAsSqlException()
        {
            using (var c = new SqlConnection(ConnectionString))
            {
                c.Open();
                new SqlCommand("DROP PROCEDURE IF EXISTS tds_test", c).ExecuteNonQuery();
                new SqlCommand("CREATE PROCEDURE tds_test(IN Name VARCHAR(50), OUT Len INT) BEGIN"
                    + " SET Len = CHAR_LENGTH(Name); SET @ReturnValue = 7; SELECT UPPER(Name) AS Up; END", c).ExecuteNonQuery();
                var cmd = new SqlCommand("dbo.tds_test", c) { CommandType = CommandType.StoredProcedure };
                cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 50).Value = "abc";
                SqlParameter len = cmd.Parameters.Add("@Len", SqlDbType.Int), ret = cmd.Parameters.Add("@ReturnValue", SqlDbType.Int);
                len.Direction = ParameterDirection.Output;
                ret.Direction = ParameterDirection.ReturnValue;
                Assert.Equal("ABC", cmd.ExecuteScalar());
                Assert.Equal(3, (int)len.Value);
                Assert.Equal(7, (int)ret.Value);
                new SqlCommand("DROP PROCEDURE tds_test", c).ExecuteNonQuery();
                var missing = new SqlCommand("dbo.tds_missing", c) { CommandType = CommandType.StoredProcedure };
                Assert.Contains("does not exist", Assert.Throws<SqlException>(() => missing.ExecuteNonQuery()).Message);
            }
        }
    }
}
