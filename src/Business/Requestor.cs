/*
 * Read-only business wrapper over DataAccess.Requestor. Both methods forward their arguments
 * unchanged, copy the data layer's Result into the inherited Result for the caller to inspect, and
 * return the DataTable without opening any transaction.
 */
using MIROLIX.Flux.Result;
using MIROLIX.Flux.Session;
using System.Data;


namespace MIROLIX.Core.Business
{
    public class Requestor : CommonBusiness
    {
        DataAccess.Requestor datRequestor;
        protected string className;

        public Requestor()
        {
            className = $"{GetType().Namespace}.{GetType().Name}";
            datRequestor = new DataAccess.Requestor();
        }

        public DataTable SelectFiltered(string q, string Company)
        {
            var tbl = datRequestor.SelectAllFiltered(q, Company);
            Result = datRequestor.Result;
            return tbl;
        }

        public DataTable SelectOne(string Id)
        {
            var tbl = datRequestor.SelectOne(Id);
            Result = datRequestor.Result;
            return tbl;
        }
    }
}
