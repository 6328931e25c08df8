/*
 * Business layer for user accounts, their group and role permissions, environment links and user
 * activity logs, all carried out through one DataAccess.Users object. After each data call the
 * data layer's Result is copied into the inherited Result. Callers must check it, because many
 * methods return null, false or nothing when they fail. Multi-step writes, such as granting a user
 * groups and roles or linking environments, run every insert inside one TransactionScope and
 * return at the first error before Complete, so the whole batch rolls back. Several write methods
 * catch exceptions into a FluxResult, while update_UserAccount, Insert_UserAccount, InsertOne and
 * UpdateOne let them propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MIROLIX.Core.Entities;
using MIROLIX.Flux.Result;
using MIROLIX.Flux.Session;
using System.Data;
using System.Transactions;

namespace MIROLIX.Core.Business
{
    public class Users : CommonBusiness
    {
        protected string className;
        DataAccess.Users datUsers = new DataAccess.Users();
        /// <summary>
        /// new Users() binds here rather than to the optional-parameter constructor.
        /// </summary>
        public Users()
        {
            datUsers = new DataAccess.Users();
        }
        public Users(bool transactionScopeEnabled = false) : base(transactionScopeEnabled)
        {
            datUsers = new DataAccess.Users();
        }

        public DataTable SelectAllFormatExcel()
        {
            var tbl = datUsers.SelectAllFormatExcel();
            Result = datUsers.Result;
            return tbl;
        }

        public DataTable Todos()
        {
            DataTable tbl = datUsers.SelectTodos();
            Result = datUsers.Result;
            return tbl;
        }
        public DataTable SelectAllActive()
        {
            DataTable tbl = datUsers.SelectAllActive();
            Result = datUsers.Result;
            return tbl;
        }
        public DataTable SelectByGroupName(string GroupName)
        {
            DataTable tbl = datUsers.SelectByGroupName(GroupName);
            Result = datUsers.Result;
            return tbl;
        }

        public DataTable Select(string idUser)
        {
            DataTable tbl=datUsers.SelectOne(idUser);
            Result = datUsers.Result;
            return tbl;
        }

        /// <summary>
        /// Returns the user as a CoreUsersData from SelectOneEntity, whereas Select returns a
        /// DataTable from SelectOne.
        /// </summary>
        public CoreUsersData SelectOne(string IdUser)
        {
            var entity = datUsers.SelectOneEntity(IdUser);
            Result = datUsers.Result;
            return entity;
        }

        public DataTable SelectToCreateDocument(string IdUser)
        {
            DataTable tbl = datUsers.SelectToCreateDocument(IdUser);
            Result = datUsers.Result;
            return tbl;
        }

        public DataTable SelectByEmail(string Email)
        {
            DataTable tbl = datUsers.SelectByEmail(Email);
            Result = datUsers.Result;
            return tbl;
        }

        public DataTable SelectByUserType(string IdUserType)
        {
            DataTable tbl = datUsers.SelectByUserType(IdUserType);
            Result = datUsers.Result;
            return tbl;
        }


        public DataTable SelectPermissionUser(string idUser)
        {
            DataTable tbl = datUsers.SelectUserPermission(idUser);
            Result = datUsers.Result;
            return tbl;
        }

        public DataTable SelectUserPermissionByUserName(string userName)
        {
            DataTable tbl = datUsers.SelectUserPermissionByUserName(userName);
            Result = datUsers.Result;
            return tbl;
        }
        public DataTable SelectUserEnvironment(string xUserId)
        {
            DataTable tbl = datUsers.SelectUserEnvironment(xUserId);
            Result = datUsers.Result;
            return tbl;
        }
        public DataTable SelectEnvironmentsForUser()
        {
            DataTable tbl = datUsers.SelectEnvironmentsForUser();
            Result = datUsers.Result;
            return tbl;
        }
        /// <summary>
        /// Unlike the plain pass-through readers, this returns null instead of the table when
        /// Result has an error, and it also catches exceptions into a FluxResult.
        /// </summary>
        public DataTable SelectByCompanyDataTable(string idCompany)
        {
            try
            {
                DataTable tbl = datUsers.SelectByCompanyDataTable(idCompany);
                Result = datUsers.Result;
                if (Result.HasError)
                    return null;
                return tbl;
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }
        }

        public DataTable SelectUserByCompanyDataTable(string idCompany)
        {
            try
            {
                DataTable tbl = datUsers.SelectUserByCompanyDataTable(idCompany);
                Result = datUsers.Result;
                if (Result.HasError)
                    return null;
                return tbl;
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }
        }

        /// <summary>
        /// Turns the data layer's sequence into an array. A null return means either an error,
        /// which is reported in Result, or that the data layer returned no sequence at all, so
        /// Result is the only way to tell the two apart.
        /// </summary>
        public AspNetUsers[] SelectByCompany(string idCompany)
        {
            try
            {
                var tbl = datUsers.SelectByCompany(idCompany);
                Result = datUsers.Result;
                if (Result.HasError)
                    return null;
                if (tbl != null)
                    return tbl.ToArray();
                return null;
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }
        }


        /// <summary>
        /// Grants a user the roles of each listed group, then any extra roles. For every group in
        /// the comma-separated xGroup, each role that group holds is stored for the user, tagged
        /// with that group. The user-group link is stored only if the group had at least one role.
        /// Extra roles in xRolesGroup are stored with an empty group unless a group already
        /// supplied them. Everything shares one transaction, and success or failure is read from
        /// Result.
        /// </summary>
        public string Insert_Group_Permission(string xUserId, string xGroup, string xRolesGroup, string idCompany)
        {
            // permisobyrol collects every role id granted through a group, each followed by a
            // comma, for the duplicate check on the extra roles.
            string permisobyrol = "";
            string returnvalue = null;
            int GrupsCount = 0;
            int RolsCount = 0;
            // Read once, so every group link made in this call gets the same timestamp.
            DateTime dateToday = DateTime.Now;
            try
            {
                string[] groupsSplited = new string[0];
                // A null xGroup means no groups. An empty string still splits into one empty group
                // name, which is looked up like any other. Values are not trimmed, so 'G1, G2'
                // yields ' G2'.
                if (xGroup != null)
                {
                    groupsSplited = xGroup.Split(',');
                }

                using (TransactionScope ts = new TransactionScope(TransactionScopeOption))
                {
                    foreach (string groupValue in groupsSplited)
                    {
                        // Reset for each group, so RolsCount tells whether this group granted
                        // anything.
                        RolsCount = 0;
                        DataTable rolesPermisosByGruopDT = datUsers.SelectRolesGroupByGroup(groupValue);
                        Result = datUsers.Result;
                        if (Result.HasError)
                            return null;

                        foreach (DataRow item in rolesPermisosByGruopDT.Rows)
                        {
                            if (item != null)
                            {
                                permisobyrol += item["IdRole"].ToString() + ",";
                                datUsers.Insert_RolesUsers(xUserId, item["IdRole"].ToString(), groupValue, idCompany);
                                Result = datUsers.Result;
                                if (Result.HasError)
                                    return null;
                                RolsCount++;
                            }
                        }
                        // A group with no roles gets no user-group row and does not count toward
                        // GrupsCount.
                        if (RolsCount > 0)
                        {
                            datUsers.Insert_UsersGroup(xUserId, groupValue, dateToday, idCompany);
                            Result = datUsers.Result;
                            if (Result.HasError)
                                return null;
                            GrupsCount++;
                        }
                    }

                    // GrupsCount is above zero exactly when at least one role was appended, so
                    // this strips the one trailing comma: 'R1,R2,' becomes 'R1,R2'. With no roles,
                    // permisobyrol stays empty and splits into a single empty string.
                    if (GrupsCount > 0)
                    {
                        permisobyrol = permisobyrol.Remove(permisobyrol.Length - 1);
                    }
                    var filtredList = permisobyrol.Split(',');

                    if (xRolesGroup != null && xRolesGroup.Trim() != "")
                    {
                        var customRoles = xRolesGroup.Split(',');

                        foreach (string Permisos in customRoles)
                        {
                            // Example: the groups granted R1 and R2, and xRolesGroup is 'R2,R3'.
                            // R2 is found in filtredList and skipped, and only R3 is inserted,
                            // with an empty group. The match is exact and case-sensitive. A role
                            // repeated in xRolesGroup is inserted once per occurrence, because
                            // filtredList is not updated.
                            if (Array.FindAll(filtredList, s => s.Equals(Permisos)).Count() == 0)
                            {
                                datUsers.Insert_RolesUsers(xUserId, Permisos, "", idCompany);
                                Result = datUsers.Result;
                                if (Result.HasError)
                                    return null;
                            }
                        }
                    }

                    // Completing only after all inserts means an error on any group or role undoes
                    // the groups already granted in this call.
                    ts.Complete();
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }
            return returnvalue;
        }

        /// <summary>
        /// Links the user to each comma-separated environment value in one transaction. A null
        /// value inserts nothing, while an empty string inserts a single empty value. The first
        /// error returns null and rolls back every link made so far.
        /// </summary>
        public string Insert_UserEnvironment(string xUserId, string environmentCompanies)
        {
            string returnValue = null;
            try
            {
                string[] environmentCompaniesSplited = new string[0];
                if (environmentCompanies != null)
                {
                    environmentCompaniesSplited = environmentCompanies.Split(',');
                }
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption))
                {
                    foreach (string environmentCompany in environmentCompaniesSplited)
                    {
                        datUsers.Insert_UserEnvironment(xUserId, environmentCompany);
                        Result = datUsers.Result;
                        if (Result.HasError)
                            return null;
                    }
                    ts.Complete();
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }
            return returnValue;
        }

        /// <summary>
        /// There is no try/catch here, so an exception leaves the using block, rolls the scope back
        /// and reaches the caller. The data layer's string is returned even when Result has an
        /// error, in which case the update was not committed.
        /// </summary>
        public string update_UserAccount(string UserName, string Name, string Password, string Mail, string Observation, string Phone)
        {
            using (TransactionScope ts = new TransactionScope(TransactionScopeOption))
            {

               string nuevoUserId= datUsers.update_UserAccount(UserName, Name, Password, Mail, Observation, Phone);

                Result = datUsers.Result;
                if (!Result.HasError)
                {
                    ts.Complete();
                }
                return nuevoUserId; 
            }
        }

        /// <summary>
        /// Opens no TransactionScope of its own and catches no exceptions.
        /// </summary>
        public string passwordRecovery(string Email, string pass)
        {
            string returnValue=datUsers.passwordRecovery(Email, pass);
            Result = datUsers.Result;
            return returnValue;
        }

        /// <summary>
        /// Returns the same id when the change is committed, and null when the data layer reports
        /// an error or throws.
        /// </summary>
        public string ChangeStatus(string id, Boolean valor)
        {
            try
            {
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption))
                {
                    datUsers.ChangeStatus(id, valor);
                    Result = datUsers.Result;
                    if (Result.HasError)
                        return null;
                    ts.Complete();
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }
            return id;
        }

        public void DeleteUserEnvironment(string UserId, string idEnvironment)
        {
            try
            {
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption))
                {
                    datUsers.DeleteUserEnvironment(UserId,idEnvironment);
                    Result = datUsers.Result;
                    // Without Complete the scope rolls back on dispose, so an error undoes
                    // whatever DeleteUserEnvironment did.
                    if (!Result.HasError)
                        ts.Complete();
                    return ;
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return ;
            }
        }

        public void DeletePermission(string Id,string Tipo, string UserId, string idCompany)
        {
            try
            {
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption))
                {
                    // 'Grupo' calls DeleteByUserAndGroup and 'Permiso' calls DeleteByPermission,
                    // both scoped by idCompany. Any other Tipo, including null, returns without
                    // touching data or Result, so Result still holds the previous call's outcome.
                    switch (Tipo)
                    {
                        case "Grupo":
                            datUsers.DeleteByUserAndGroup(Id, UserId, idCompany);
                            Result = datUsers.Result;
                            if (Result.HasError) return;
                            break;
                        case "Permiso":
                            datUsers.DeleteByPermission(Id, UserId, idCompany);
                            Result = datUsers.Result;
                            if (Result.HasError) return;
                            break;
                        default:
                            return;
                    }
                    ts.Complete();
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);

            }
        }

        /// <summary>
        /// The two overloads differ only by Rut. Both hand every value to EditAccount unchanged, so
        /// Password and ConfirmPassword are not compared here.
        /// </summary>
        public void Edit(string Mail, string Password, string ConfirmPassword, string Name, string Phone, string Observation, string UserId, string TeamViwerId)
        {
            try
            {
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption))
                {
                    datUsers.EditAccount(Mail, Password, ConfirmPassword, Name, Phone, Observation, UserId, TeamViwerId);
                    Result = datUsers.Result;
                    if (Result.HasError)
                        return;
                    ts.Complete();
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
            }
        }
        public void Edit(string Mail, string Password, string ConfirmPassword, string Name, string Rut, string Phone, string Observation, string UserId, string TeamViwerId)
        {
            try
            {
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption))
                {
                    datUsers.EditAccount( Mail, Password, ConfirmPassword, Name, Rut,  Phone, Observation, UserId,  TeamViwerId);
                    Result = datUsers.Result;
                    if (Result.HasError)
                        return ;
                    ts.Complete();
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
            }
        }

        /// <summary>
        /// As with the other void writers, failure is visible only through Result: a data-layer
        /// error rolls the scope back, and an exception is wrapped in a FluxResult.
        /// </summary>
        public void DeleteAccount(string UserId)
        {
            try
            {
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption))
                {
                    datUsers.DeleteAccount(UserId);
                    Result = datUsers.Result;
                    if (Result.HasError)
                        return;
                    ts.Complete();
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
            }
        }

        /// <summary>
        /// Runs in its own TransactionScope, so calling this and then
        /// DeleteAllPermissionsAspNetUsers commits each one separately unless an outer transaction
        /// encloses both.
        /// </summary>
        public void DeleteAllPermissionsOnUser(string UserId)
        {
            try
            {
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption))
                {
                    datUsers.DeleteAllPermissionsOnUser(UserId);
                    Result = datUsers.Result;
                    if (Result.HasError)
                        return;
                    ts.Complete();
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
            }
        }
        public void DeleteAllPermissionsAspNetUsers(string UserId)
        {
            try
            {
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption))
                {
                    datUsers.DeleteAllPermissionsAspNetUsers(UserId);
                    Result = datUsers.Result;
                    if (Result.HasError)
                        return;
                    ts.Complete();
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
            }
        }

        /// <summary>
        /// Creates an account only when no user with UserName exists, and the lookup and the insert
        /// share one scope. A lookup error returns an empty string with the error in Result. No
        /// exception is caught.
        /// </summary>
        public string Insert_UserAccount(string UserName, string Name, string code, string Password, string Mail, string Value, string Phone)
        {
            string message = "";
            using (TransactionScope ts = new TransactionScope(TransactionScopeOption))
            {
                DataTable dt = datUsers.SelectByUserName(UserName);
                Result = datUsers.Result;
                if (!Result.HasError)
                {
                    // A null dt falls through to the else branch, so it is reported as an existing
                    // user, exactly like a table that has rows.
                    if (dt != null && dt.Rows.Count == 0)
                    {
                        message = datUsers.Insert_UserAccount2(UserName, Name, code, Password, Mail, Value, Phone);
                        Result = datUsers.Result;
                        if (!Result.HasError)
                        {
                            ts.Complete();
                        }
                    }
                    else
                    {
                        message = "El usuario ya existe.";
                    }
                }
            }
            return message;
        }

        public CoreUsersData InsertOne(CoreUsersData entity,String Password)
        {
            using (TransactionScope ts = new TransactionScope(TransactionScopeOption))
            {
                // The returned entity replaces the argument. It is returned even when Result has
                // an error, after the scope has rolled back.
                entity = datUsers.InserOne(entity,Password);
                Result = datUsers.Result;
                if (!Result.HasError)
                {
                    ts.Complete();
                }
            }
            return entity;
        }

        /// <summary>
        /// Returns true only when UpdateOne finished without error and the scope was completed.
        /// </summary>
        public bool UpdateOne(CoreUsersData entity)
        {
            bool changed = false;
            using (TransactionScope ts = new TransactionScope(TransactionScopeOption))
            {
                changed = datUsers.UpdateOne(entity);
                Result = datUsers.Result;
                if (!Result.HasError)
                {
                    ts.Complete();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a short fingerprint of a log row. Seven columns are joined with '-', encoded as
        /// ASCII (non-ASCII characters become '?'), hashed with SHA-1, written as hex and cut to 28
        /// characters. SHA-1 gives 20 bytes, which BitConverter.ToString writes as 'AB-CD-…' in 59
        /// characters. Removing the dashes leaves 40 hex digits, and Substring keeps the first 28,
        /// which is 14 bytes. A DBNull column formats as empty text, and a missing column throws.
        /// </summary>
        public string GetHash(DataRow dr)
        {
            string key = $"{dr["EventlogTypeName"]}-{dr["ProcessName"]}-{dr["Source"]}-{dr["KeyWords"]}-{dr["StackTrace"]}-{dr["Description"]}-{dr["XmlDescription"]}";
            key = BitConverter.ToString(System.Security.Cryptography.SHA1.Create().ComputeHash(System.Text.Encoding.ASCII.GetBytes(key)));
            key = key.Replace("-", "");
            key = key.Substring(0, 28);
            return key;
        }

        /// <summary>
        /// Formats the keyword and parameter dictionaries into 'key:value' pairs joined by ';' and
        /// stores one log row; for example, {a:1, b:2} becomes 'a:1;b:2'. A null or empty
        /// dictionary becomes null, not an empty string. A null value gives 'a:'. No transaction is
        /// opened and exceptions are not caught.
        /// </summary>
        public void WriteLog(UserlogType logType, string idUser, string userName, Dictionary<string, object> keyWords, string Description, Dictionary<string, object> paramsLog,
                            string url, DateTime accessDate, string areaName, string controllerName, string actionName)
        {

            string sKeyWords = null;
            string devicesIds = null;
            if (keyWords != null && keyWords.Count > 0)
            {
                foreach (KeyValuePair<string, object> kv in keyWords)
                {
                    if (sKeyWords == null)
                        sKeyWords = $"{kv.Key}:{kv.Value}";
                    else
                        sKeyWords = sKeyWords + ";" + $"{kv.Key}:{kv.Value}";
                }
            }
            string Params = null;
            if (paramsLog != null && paramsLog.Count > 0)
            {
                foreach (KeyValuePair<string, object> kv in paramsLog)
                {
                    if (Params == null)
                        Params = $"{kv.Key}:{kv.Value}";
                    else
                        Params = Params + ";" + $"{kv.Key}:{kv.Value}";
                }
            }

            // logType is stored by its enum name, through ToString.
            datUsers.InsertLog(logType.ToString(),sKeyWords,Description,Params,url,accessDate,areaName,controllerName,actionName,idUser,userName,devicesIds);
            Result = datUsers.Result;
        }

        public DataTable TodosUserLog()
        {
            DataTable tbl = datUsers.SelectAllUserLog();
            Result = datUsers.Result;
            return tbl;
        }

        /// <summary>
        /// The paging, ordering and search arguments go to the data layer unchanged. No range
        /// checks are made here, so a negative Start or length is passed through as is.
        /// </summary>
        public DataTable TodosUserLog_Paginado( int draw, int Start, int length, string orderdir, string orderColumn, string search)
        {
            DataTable tbl = datUsers.SelectAllUserLog_Paginado(draw, Start, length, orderdir, orderColumn, search);
            Result = datUsers.Result;
            return tbl;
        }

        public DataTable SelectUserLog(string Id)
        {
            DataTable tbl = datUsers.SelectUserLog(Id);
            Result = datUsers.Result;
            return tbl;
        }

    }
}
