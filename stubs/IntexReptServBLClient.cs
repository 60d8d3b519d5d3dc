// Stand-in for the report service's client and the Oracle database behind it, which can't be had
// here: it runs the command text it is handed on MariaDB in Oracle mode and returns the filled
// DataSet. The setting INTEX_REPORT_DB holds the connection string.
using System;
using System.Data;
using MySqlConnector;

namespace ReflectionStudio.Core.DataServices
{
    public class IntexReptServBLClient
    {
        private string connectionString;

        public IntexReptServBLClient()
        {
            this.connectionString = Environment.GetEnvironmentVariable("INTEX_REPORT_DB")
                ?? "Server=127.0.0.1;Port=3306;Database=intex;User ID=intex;Password=intex";
        }

        public DataSet GetDataSet(string commandText)
        {
            DataSet ds = new DataSet();
            using (MySqlConnection connection = new MySqlConnection(this.connectionString))
            {
                connection.Open();
                new MySqlCommand("SET SESSION sql_mode=ORACLE", connection).ExecuteNonQuery();
                new MySqlDataAdapter(commandText, connection).Fill(ds);
            }
            return ds;
        }
    }
}
