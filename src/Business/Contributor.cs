/*
 * Business layer for contributors. Each method forwards to one DataAccess.Contributor instance and
 * then copies that instance's Result into the inherited Result, so a caller checks Result after
 * every call. Reads return the data layer's DataTable as is. Writes open a TransactionScope using
 * the base class's TransactionScopeOption and call Complete only when the data layer reports no
 * error. Only Delete catches exceptions; the other writes let them reach the caller.
 */
using System;
using System.Data;
using MIROLIX.Flux.Result;
using System.Transactions;

using MIROLIX.Core.Entities;




namespace MIROLIX.Core.Business
{
    public class Contributor: CommonBusiness
    {
        #region Atributos, Constructor y set/get

        protected string className;
        private DataAccess.Contributor datContributor = new DataAccess.Contributor();


        /// <summary>
        /// Through base(), this constructor reads the TransactionScope app setting. Per C# overload
        /// resolution, writing new Contributor() binds to this overload, not to the one with an
        /// optional argument.
        /// </summary>
        public Contributor() : base()
        {
            datContributor = new DataAccess.Contributor();
        }


        /// <summary>
        /// The flag is passed in explicitly. Its default of false selects Suppress, so writes run
        /// outside any ambient transaction and a skipped Complete undoes nothing.
        /// </summary>
        public Contributor(bool transactionScopeEnabled = false) : base(transactionScopeEnabled)
        {
            datContributor = new DataAccess.Contributor();
        }




        #endregion

        public DataTable SelectAll()
        {
            DataTable dt = datContributor.SelectAll();
            Result = datContributor.Result;
            return dt;
        }

        /// <summary>
        /// Se instancia un objeto de la capa de Acceso a datos y luego se busca un contribuyente por su código
        /// </summary>
        /// <param name="rut"></param>
        /// <returns></returns>
        public DataTable SelectByContributorCode(string rut)
        {
            DataTable dtContribuyente = datContributor.SelectByContributorCode(rut);
            Result = datContributor.Result;
            return dtContribuyente;

        }
        /// <summary>
        ///Se instancia un objeto de la capa de Acceso a datos y luego se busca un contribuyente para el FindSelect2
        /// </summary>
        /// <param name="containt"></param>
        /// <returns></returns>
        public DataTable FindSelect2(string containt)
        {
            DataTable dt = datContributor.FindSelect2(containt);
            Result = datContributor.Result;
            return dt;
        }


        public DataTable SelectOne(int Id)
        {
            DataTable dt = datContributor.SelectOne(Id);
            Result = datContributor.Result;
            return dt;
        }

        /// <summary>
        /// There is no try/catch here, so data-layer exceptions propagate after the scope is
        /// disposed. On an error the scope is left uncompleted, but the entity returned by the data
        /// layer is still handed back, so callers must check Result.
        /// </summary>
        public CoreContributor InsertOne(CoreContributor entity)
        {
            using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
            {
                entity = datContributor.InsertOne(entity);
                Result = datContributor.Result;
                if (!Result.HasError) { transactionScope.Complete(); }
            }

            return entity;

        }

        /// <summary>
        /// Returns true when the data layer reports no error, whatever it returned into save.
        /// Exceptions propagate because there is no catch.
        /// </summary>
        public bool UpdateOne(CoreContributor entity)
        {
            bool save = false;

            using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
            {
                save = datContributor.UpdateOne(entity);
                Result = datContributor.Result;
                if (!Result.HasError)
                {
                    transactionScope.Complete();
                    return true;
                }
            }
            return false;

        }
        /// <summary>
        /// Returns true on success whatever DeleteOne returned. Any exception becomes a FluxResult
        /// and the method returns false.
        /// </summary>
        public bool Delete(int id)
        {
            bool save = false;
            try
            {
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
                {
                    save = datContributor.DeleteOne(id);
                    Result = datContributor.Result;
                    if (Result.HasError)
                        return false;

                    transactionScope.Complete(); //Ejecuta la operación                     
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return false;
            }
            return true;
        }

    }
}
