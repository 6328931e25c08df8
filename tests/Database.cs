using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MIROLIX.Core.Tests
{
    /// <summary>
    /// Vuelve a cargar Schema.sql una vez antes de las pruebas, que corren contra la base real.
    /// </summary>
    public class Database
    {
        /// <summary>
        /// xUnit builds this fixture once for the "db" collection, so the schema reload runs once
        /// per test run rather than once per test class.
        /// </summary>
        public Database()
        {
            // The whole script goes through ExecuteScalar, which runs every statement in it; the
            // returned value is discarded.
            Scalar(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql")));
        }

        /// <summary>
        /// Lee un valor directamente de la base, para ver lo que la capa de negocio no muestra.
        /// </summary>
        public static object Scalar(string sql, params object[] args)
        {
            using (var cn = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["MIROLIX"].ConnectionString))
            using (var cmd = new NpgsqlCommand(sql, cn))
            {
                // Parameters are added unnamed and in order, so the first argument binds to $1,
                // the second to $2, and so on.
                foreach (object arg in args)
                    cmd.Parameters.Add(new NpgsqlParameter { Value = arg });
                cn.Open();
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Los valores de una columna de la tabla, ordenados.
        /// </summary>
        public static string[] Ids(DataTable dt, string column = "Id")
        {
            // Values are sorted with the same default comparer that the tests use in OrderBy(x =>
            // x), so sequence comparisons line up.
            return dt.Rows.Cast<DataRow>().Select(r => r[column].ToString()).OrderBy(x => x).ToArray();
        }

        /// <summary>
        /// Un texto único para que cada prueba use sus propios datos.
        /// </summary>
        public static string Unique(string prefix)
        {
            // Appends the first 8 hex digits of a new GUID. For example, Unique("C") yields "C"
            // plus 8 characters.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }
    }

    /// <summary>
    /// This name must match [Collection("db")] on the test classes; with parallelization disabled,
    /// the tests share the database one at a time.
    /// </summary>
    [CollectionDefinition("db")]
    public class DatabaseCollection : ICollectionFixture<Database> { }
}
