using System;

namespace MIROLIX.Flux.Result
{
    /// <summary>
    /// Resultado de la última operación de una clase de negocio o de acceso a datos.
    /// </summary>
    public class FluxResult
    {
        /// <summary>
        /// Constructor. Resultado exitoso.
        /// </summary>
        public FluxResult() { }

        /// <summary>
        /// Constructor. Resultado con error.
        /// </summary>
        /// <param name="source">Clase donde ocurrió el error (puede ser nulo).</param>
        /// <param name="ex">Excepción que describe el error.</param>
        public FluxResult(string source, Exception ex)
        {
            Source = source;
            Exception = ex;
        }

        public string Source { get; }
        public Exception Exception { get; }
        public bool HasError { get { return Exception != null; } }
        public string Message { get { return HasError ? Exception.Message : "OK"; } }
    }
}
