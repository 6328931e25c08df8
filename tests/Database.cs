using System;
using System.Configuration;
using System.IO;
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
        public Database()
        {
            using (var cn = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["MIROLIX"].ConnectionString))
            using (var cmd = new NpgsqlCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql")), cn))
            {
                cn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Un texto único para que cada prueba use sus propios datos.
        /// </summary>
        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }
    }

    [CollectionDefinition("db")]
    public class DatabaseCollection : ICollectionFixture<Database> { }
}
