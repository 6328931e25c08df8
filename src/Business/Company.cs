using System;
using System.Data;
using System.Transactions;
using MIROLIX.Flux.Result;

using MIROLIX.Core.Entities;

namespace MIROLIX.Core.Business
{
    /// <summary>
    /// Clase para gestión de empresas.
    /// </summary>
    public class Company : CommonBusiness
    {
        #region Atributos, Constructor y set/get
        private DataAccess.Company datCompany;
        protected string className;

        /// <summary>
        /// Constructor. Instancia un objeto de la clase Company.
        /// </summary>
        public Company() : base()
        {
            // Built from the runtime type, so this reads "MIROLIX.Core.Business.Company", or the
            // derived class's name in a subclass. It labels the errors wrapped in FluxResult.
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
            datCompany = new DataAccess.Company();
        }

        /// <summary>
        /// Constructor. Se necesita indicar si la clase usará TransactionScope.
        /// </summary>
        public Company(bool transactionScopeEnabled = false) : base(transactionScopeEnabled)
        {
            datCompany = new DataAccess.Company();
        }

        #endregion
        public DataTable SelectAllFormatExcel() 
        {
            DataTable dt = datCompany.SelectAllFormatExcel();
            // Every read copies the data layer's Result into this object. Callers check Result
            // after the call instead of relying on the returned table alone.
            Result = datCompany.Result;
            return dt;
        }

        /// <summary>
        /// Permite obtener mediante el RUT o nombre de la empresa del cliente
        /// </summary>
        /// <param name="NameRut"></param>
        /// <returns></returns>
        public DataTable SelectByNameOrRut(string NameRut)
        {
            DataTable dt = datCompany.SelectByNameOrRut(NameRut);
            Result = datCompany.Result;
            return dt;
        }

        /// <summary>
        /// Obtiene todas las empresas y el conteo de usuarios perteneciente a cada una.
        /// </summary>
        /// <returns>
        /// Retorna un DataTable.
        /// </returns>
        public DataTable SelectAll()
        {   
            DataTable dt = datCompany.SelectAll();
            Result = datCompany.Result;
            return dt;
        }
        ///<summary>
        ///Permite obtener una Empresa mediante su identificador(GUID)
        ///</summary>
        ///<param name="id">GUID en formato string de la empresa buscada</param>
        ///<returns>Retorna una entidad</returns>        
        public MIROLIX.Core.Entities.CoreCompany SelectOne(string id)
        {
            MIROLIX.Core.Entities.CoreCompany entCompany = datCompany.SelectOne(id);
            Result = datCompany.Result;
            return entCompany;
        }

        public DataTable SelectByUserDataTable(string id)
        {
            DataTable dtCompanyUser = datCompany.SelectByUserDataTable(id);
            Result = datCompany.Result;
            return dtCompanyUser;
        }
        public DataTable SelectByUserNameDataTable(string userEmail)
        {
            DataTable dtCompanyUser = datCompany.SelectByUserNameDataTable(userEmail);
            Result = datCompany.Result;
            return dtCompanyUser;
        }

        public DataTable GetSelect2(string term)
        {
            DataTable dt = datCompany.GetSelect2(term);
            Result = datCompany.Result;
            return dt;
        }

        public DataTable SelectdtOne(string IdTenant)
        {
            DataTable dt = datCompany.SelectdtOne(IdTenant);
            Result = datCompany.Result;
            return dt;
        }

        /// <summary>
        /// Crea una nueva empresa.
        /// </summary>
        /// <param name="entity">Entidad a crear.</param>
        /// <returns>Retorna la entidad ingresada. Retorna nulo en caso de error.</returns>
        public MIROLIX.Core.Entities.CoreCompany Insert(MIROLIX.Core.Entities.CoreCompany entity)
        {
            try
            {
                // Each write runs inside a scope opened with the option inherited from
                // CommonBusiness. Returning before Complete disposes the scope without committing,
                // so an error from the data layer rolls the insert back.
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
                {
                    entity = datCompany.InsertOne(entity);
                    Result = datCompany.Result;
                    if (Result.HasError)
                    {
                        return null;
                    }
                    transactionScope.Complete();
                }
            }
            catch (Exception ex)
            {
                // Exceptions become a FluxResult tagged with className instead of propagating. The
                // caller gets null and must inspect Result.
                Result = new FluxResult(className, ex);
                return null;
            }

            return entity;
        }

        /// <summary>
        /// Actualiza una empresa.
        /// </summary>
        /// <param name="entity">Entidad con los datos a actualizar.</param>
        /// <returns>Retorna true o false de acuerdo a si se actualizó la entidad o si hubo un error.</returns>
        public bool Update(MIROLIX.Core.Entities.CoreCompany entity)
        {
            bool save = false;
            try
            {
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
                {
                    // Both the flag and Result are kept. False with no error in Result means the
                    // data layer reported no change.
                    save = datCompany.UpdateOne(entity);
                    Result = datCompany.Result;
                    if (Result.HasError)
                    {
                        return false;
                    }
                    transactionScope.Complete();
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return false;
            }
            return save;
        } 

        public bool Delete(string id)
        {
            bool save = false;
            try
            {
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
                {
                    save = datCompany.DeleteOne(id);
                    Result = datCompany.Result;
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
            // Success depends on Result alone. True is returned whenever no error was recorded,
            // whatever DeleteOne returned.
            return true;
        }

        public bool DisassociateUser(string idCompany, string idUser)
        {
            bool changed = false;
            try
            {
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
                {
                    changed = datCompany.DisassociateUser(idCompany, idUser);
                    Result = datCompany.Result;
                    if (Result.HasError)
                    {
                        return false;
                    }
                    transactionScope.Complete();
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return false;
            }
            // As in Delete, the boolean from the data layer is not what the caller receives. Only
            // Result decides the return value.
            return true;
        }
        public bool AssociateUser(string idCompany, string idUser)
        {
            bool changed = false;
            try
            {
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
                {
                    changed = datCompany.AssociateUser(idCompany, idUser);
                    Result = datCompany.Result;
                    if (Result.HasError)
                    {
                        return false;
                    }
                    transactionScope.Complete();
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Permite modificar las asociaciones entre la empresa y los usuarios, sacando a los eliminados y agregando los nuevos
        /// </summary>
        /// <param name="idCompany">Puede ser null, pero el largo de la variable idUsers debe ser mayor a 0</param>
        /// <param name="IdUsers">Puede ser null, pero el idCompany debe ser un GUID válido</param>
        public void UpdateAssociation(string idCompany, string[] IdUsers)
        {
            try
            {
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
                {
                    // Every existing link for the company is cleared first, then the given users
                    // are added. Reversing the order would remove the links just added. Both steps
                    // share one scope, so a failure on any user also restores the links removed
                    // here.
                    datCompany.DisassociateByCompany(idCompany);
                    Result = datCompany.Result;
                    if (Result.HasError)
                    {
                        return;
                    }
                    // A null array is treated as empty, which leaves the company with no
                    // associated users. A repeated id is passed to AssociateUser once per
                    // occurrence.
                    foreach (string idUser in IdUsers ?? new string[0])
                    {
                        datCompany.AssociateUser(idCompany, idUser);
                        Result = datCompany.Result;
                        if (Result.HasError)
                        {
                            return;
                        }
                    }

                    // Nothing is committed unless every user was associated without error.
                    transactionScope.Complete();
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return;
            }
        }
    }
}
