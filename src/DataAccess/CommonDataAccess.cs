using System;
using System.Collections.Generic;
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
        /// Ejecuta una consulta y llena una entidad por fila (columnas y propiedades de igual nombre). Nulo en caso de error.
        /// </summary>
        protected List<T> Entities<T>(string sql, params object[] args) where T : new()
        {
            DataTable dt = Table(sql, args);
            if (dt == null)
                return null;
            List<T> entities = new List<T>();
            PropertyInfo[] props = typeof(T).GetProperties().Where(p => dt.Columns.Contains(p.Name)).ToArray();
            foreach (DataRow row in dt.Rows)
            {
                T entity = new T();
                foreach (PropertyInfo p in props)
                    if (row[p.Name] != DBNull.Value)
                        p.SetValue(entity, row[p.Name]);
                entities.Add(entity);
            }
            return entities;
        }

        /// <summary>
        /// Ejecuta una consulta y llena una entidad con la primera fila. Nulo si no hay filas.
        /// </summary>
        protected T Entity<T>(string sql, params object[] args) where T : new()
        {
            List<T> entities = Entities<T>(sql, args);
            return entities != null && entities.Count > 0 ? entities[0] : default(T);
        }
        #endregion
    }
}
