/*
 * Read-only business wrapper over DataAccess.Receptor. Each method forwards its arguments, copies
 * the data layer's Result into the inherited Result for the caller to check, and returns the table
 * as is, with no transaction.
 */
using MIROLIX.Flux.Result;
using MIROLIX.Flux.Session;
using System.Data;


namespace MIROLIX.Core.Business
{
    public class Receptor : CommonBusiness
    {
        DataAccess.Receptor datReceptor;
        protected string className;

        public Receptor()
        {
            className = $"{GetType().Namespace}.{GetType().Name}"; 
            datReceptor = new DataAccess.Receptor();
        }

        public DataTable SelectFiltered(string q,string Company)
        {
            var tbl = datReceptor.SelectAllFiltered(q, Company);
            Result = datReceptor.Result;
            return tbl;
        }

        public DataTable SelectOne(string Id)
        {
            var tbl = datReceptor.SelectOne(Id);
            Result = datReceptor.Result;
            return tbl;
        }
    }
}
