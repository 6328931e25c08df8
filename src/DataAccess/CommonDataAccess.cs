using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Reflection;
using MIROLIX.Flux.Result;
using Npgsql;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Base de las clases de acceso a datos: abre la conexión "MIROLIX" por cada llamada, ejecuta la consulta
    /// con sus parámetros ($1, $2, ...) y deja el resultado en Result. Nunca deja salir una excepción.
    /// </summary>
    public class CommonDataAccess
    {
        #region Atributos, Constructor y set/get
        protected string className;

        public CommonDataAccess()
        {
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
        }

        /// <summary>
        /// Expone el resultado de la última llamada.
        /// </summary>
        public FluxResult Result { get; set; }
        #endregion

        #region Ejecución
        private T Run<T>(string sql, object[] args, Func<NpgsqlCommand, T> work)
        {
            try
            {
                using (NpgsqlConnection cn = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["MIROLIX"].ConnectionString))
                using (NpgsqlCommand cmd = new NpgsqlCommand(sql, cn))
                {
                    foreach (object arg in args)
                        cmd.Parameters.Add(new NpgsqlParameter { Value = arg ?? DBNull.Value });
                    cn.Open();
                    T value = work(cmd);
                    Result = new FluxResult();
                    return value;
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return default(T);
            }
        }

        /// <summary>
        /// Ejecuta una consulta y retorna sus filas. Nulo en caso de error.
        /// </summary>
        protected DataTable Table(string sql, params object[] args)
        {
            return Run(sql, args, cmd =>
            {
                DataTable dt = new DataTable();
                new NpgsqlDataAdapter(cmd).Fill(dt);
                return dt;
            });
        }

        /// <summary>
        /// Ejecuta una consulta y retorna el primer valor de la primera fila.
        /// </summary>
        protected object Scalar(string sql, params object[] args)
        {
            return Run(sql, args, cmd => cmd.ExecuteScalar());
        }

        /// <summary>
        /// Ejecuta una instrucción y retorna el número de filas afectadas (0 en caso de error).
        /// </summary>
        protected int Execute(string sql, params object[] args)
        {
            return Run(sql, args, cmd => cmd.ExecuteNonQuery());
        }
        #endregion

        #region Entidades
        /// <summary>
        /// Ejecuta una consulta y llena una entidad con la primera fila (columnas y propiedades de igual nombre). Nulo si no hay filas.
        /// </summary>
        protected T Entity<T>(string sql, params object[] args) where T : new()
        {
            DataRow row = Table(sql, args).GetFirstRow();
            if (row == null)
                return default(T);
            T entity = new T();
            foreach (PropertyInfo p in typeof(T).GetProperties())
                if (row.Table.Columns.Contains(p.Name) && row[p.Name] != DBNull.Value)
                    p.SetValue(entity, row[p.Name]);
            return entity;
        }

        /// <summary>
        /// Obtiene la entidad de la tabla según su Id.
        /// </summary>
        protected T SelectEntity<T>(string table, object id) where T : new()
        {
            return Entity<T>(string.Format("SELECT * FROM {0} WHERE Id = $1", table), id);
        }

        /// <summary>
        /// Inserta la entidad en la tabla (una columna por propiedad). Un Id de texto recibe un GUID nuevo; uno entero lo asigna la base.
        /// </summary>
        /// <returns>La entidad con su Id. Nulo en caso de error.</returns>
        protected T InsertEntity<T>(string table, T entity) where T : class
        {
            PropertyInfo id = typeof(T).GetProperty("Id");
            if (id.PropertyType == typeof(string))
                id.SetValue(entity, Guid.NewGuid().ToString());
            PropertyInfo[] props = typeof(T).GetProperties().Where(p => p != id || id.PropertyType == typeof(string)).ToArray();
            string sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2}) RETURNING Id", table,
                string.Join(", ", props.Select(p => p.Name)), string.Join(", ", props.Select((p, i) => "$" + (i + 1))));
            object newId = Scalar(sql, props.Select(p => p.GetValue(entity)).ToArray());
            if (Result.HasError)
                return null;
            id.SetValue(entity, newId);
            return entity;
        }

        /// <summary>
        /// Actualiza la fila de la entidad según su Id, con todas sus propiedades.
        /// </summary>
        /// <returns>true si se actualizó una fila.</returns>
        protected bool UpdateEntity<T>(string table, T entity)
        {
            PropertyInfo[] props = typeof(T).GetProperties().Where(p => p.Name != "Id").ToArray();
            string sql = string.Format("UPDATE {0} SET {1} WHERE Id = $1", table,
                string.Join(", ", props.Select((p, i) => string.Format("{0} = ${1}", p.Name, i + 2))));
            object[] args = new[] { typeof(T).GetProperty("Id").GetValue(entity) }.Concat(props.Select(p => p.GetValue(entity))).ToArray();
            return Execute(sql, args) > 0;
        }

        /// <summary>
        /// Elimina la fila de la tabla según su Id.
        /// </summary>
        /// <returns>true si se eliminó una fila.</returns>
        protected bool DeleteRow(string table, object id)
        {
            return Execute(string.Format("DELETE FROM {0} WHERE Id = $1", table), id) > 0;
        }
        #endregion
    }
}
