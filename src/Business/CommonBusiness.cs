using Microsoft.Win32.SafeHandles;
using MIROLIX.Flux.Result;
using System;
using System.Configuration;
using System.Runtime.InteropServices;
using System.Transactions;

namespace MIROLIX.Core.Business
{
    public class CommonBusiness : IDisposable
    {

        #region Atributos, Constructor, Get/Set y Destructor

        private bool transactionScope; 
        private FluxResult _result;

        #region Destructor
        // Flag: Has Dispose already been called? 
        bool disposed = false;
        // Instantiate a SafeHandle instance.
        SafeHandle handle = new SafeFileHandle(IntPtr.Zero, true);
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor. Lee si el parámetro esta configurado para usar o no el Transaction Scope en los classes iniciados por herencia.
        /// </summary>
        [Obsolete(message: "El constructor de esta clase y sus referencias deben ser modificadas. Desde la instancia debe provenir el valor de 'transactionScope'. Atte: devteam.")]
        public CommonBusiness()
        {
            //Lee el parámetro desde web.config
            transactionScope = Convert.ToBoolean(ConfigurationManager.AppSettings["TransactionScope"].ToString());
        }

        public CommonBusiness(bool transactionScopeEnabled = true)
        { transactionScope = transactionScopeEnabled; }
        #endregion

        /// <summary>
        /// Expone el último resultado.
        /// </summary>
        public FluxResult Result
        {
            get { return _result; }
            set { _result = value; }
        }


        #endregion

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;
            if (disposing) { handle.Dispose(); }
            disposed = true;
        }

        /// <summary>
        /// Propiedad que indica si las transacciones en esta capa de negocios se incluirán en un transaction scope o se suprimirá el transaction scope.
        /// </summary>
        /// <remarks>El transaction scope podrá ser definido a través de variables establecidas en web.config.</remarks>
        public TransactionScopeOption TransactionScopeOption
        {
            get
            {
                //Si el parámetro de configuración está en true, entonces se incluirán las transacciones en un transaction scope.
                //En caso contrario, se suprimirán las transacciones.
                if (transactionScope)
                    return TransactionScopeOption.Required;
                else
                    return TransactionScopeOption.Suppress;
            }
        }
    }
}
