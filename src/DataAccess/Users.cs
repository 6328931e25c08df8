using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using MIROLIX.Core.Entities;
using MIROLIX.Flux.Result;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Acceso a datos de cuentas de usuario (tabla AspNetUsers), sus empresas, permisos y grupos por empresa,
    /// ambientes y bitácora de actividad.
    /// </summary>
    public class Users : CommonDataAccess
    {
        private const string select = @"SELECT u.Id, u.UserName, u.Email, u.Name, u.Rut, u.Phone, u.Observation, u.TeamViewerId,
                                               u.IdUserType, t.Name AS UserTypeName, u.IdEntity, u.IsActive
                                        FROM AspNetUsers u LEFT JOIN UserType t ON t.Id = u.IdUserType ";

        /// <summary>
        /// Usuarios de la empresa $1 cuyo nombre o correo contiene el texto $2 (todos si es vacío).
        /// </summary>
        private const string selectByCompany = select + @"JOIN CompanyUser cu ON cu.IdUser = u.Id
                                    WHERE cu.IdCompany = $1 AND ($2 = '' OR u.Name ILIKE '%' || $2 || '%' OR u.Email ILIKE '%' || $2 || '%')
                                    ORDER BY u.Name";

        #region Cuentas
        /// <summary>
        /// Hash de la contraseña (PBKDF2-SHA256 con sal, "sal:hash" en base 64). Nulo si la contraseña es vacía.
        /// </summary>
        private static string Hash(string password)
        {
            if (string.IsNullOrEmpty(password))
                return null;
            byte[] salt = RandomNumberGenerator.GetBytes(16);
            byte[] hash = Rfc2898DeriveBytes.Pbkdf2(password, salt, 100000, HashAlgorithmName.SHA256, 32);
            return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(hash);
        }

        private void Fail(string message)
        {
            Result = new FluxResult(className, new Exception(message));
        }

        public DataTable SelectTodos()
        {
            return Table(select + "ORDER BY u.Name");
        }

        public DataTable SelectAllActive()
        {
            return Table(select + "WHERE u.IsActive ORDER BY u.Name");
        }

        public DataTable SelectAllFormatExcel()
        {
            return Table(@"SELECT u.UserName AS ""Usuario"", u.Name AS ""Nombre"", u.Rut AS ""RUT"", u.Email AS ""Correo"", u.Phone AS ""Teléfono"",
                                  t.Name AS ""Tipo de usuario"", CASE WHEN u.IsActive THEN 'Sí' ELSE 'No' END AS ""Activo""
                           FROM AspNetUsers u LEFT JOIN UserType t ON t.Id = u.IdUserType ORDER BY u.Name");
        }

        public DataTable SelectOne(string id)
        {
            return Table(select + "WHERE u.Id = $1", id);
        }

        public CoreUsersData SelectOneEntity(string id)
        {
            return Entity<CoreUsersData>("SELECT * FROM AspNetUsers WHERE Id = $1", id);
        }

        public DataTable SelectByEmail(string email)
        {
            return Table(select + "WHERE u.Email = $1", email);
        }

        public DataTable SelectByUserName(string userName)
        {
            return Table(select + "WHERE u.UserName = $1", userName);
        }

        public DataTable SelectByUserType(string idUserType)
        {
            return Table(select + "WHERE u.IdUserType = $1 ORDER BY u.Name", idUserType);
        }

        /// <summary>
        /// Usuarios que pertenecen al grupo de permisos con ese nombre (en alguna empresa).
        /// </summary>
        public DataTable SelectByGroupName(string groupName)
        {
            return Table(select + @"WHERE u.Id IN (SELECT ug.IdUser FROM UserGroup ug JOIN ""Group"" g ON g.Id = ug.IdGroup WHERE g.Name = $1)
                                    ORDER BY u.Name", groupName);
        }

        /// <summary>
        /// El usuario con lo que un documento de compra necesita de él: nombre, RUT, correo y una fila por cada una de sus empresas.
        /// </summary>
        public DataTable SelectToCreateDocument(string id)
        {
            return Table(@"SELECT u.Id, u.Name, u.Rut, u.Email, u.Phone, c.Id AS IdCompany, c.Name AS CompanyName, c.Rut AS CompanyRut
                           FROM AspNetUsers u LEFT JOIN CompanyUser cu ON cu.IdUser = u.Id LEFT JOIN Company c ON c.Id = cu.IdCompany
                           WHERE u.Id = $1 ORDER BY c.Name", id);
        }

        /// <summary>
        /// Crea una cuenta activa.
        /// </summary>
        /// <param name="code">RUT del usuario.</param>
        /// <param name="value">Id del tipo de usuario.</param>
        /// <returns>Mensaje de confirmación. Nulo en caso de error.</returns>
        public string Insert_UserAccount2(string userName, string name, string code, string password, string mail, string value, string phone)
        {
            var entity = new CoreUsersData { UserName = userName, Name = name, Rut = code, Email = mail, IdUserType = value, Phone = phone, IsActive = true };
            return InserOne(entity, password) == null ? null : "Usuario creado correctamente.";
        }

        /// <summary>
        /// Crea la cuenta con un Id nuevo y la contraseña indicada.
        /// </summary>
        /// <returns>La entidad con su Id. Nulo en caso de error.</returns>
        public CoreUsersData InserOne(CoreUsersData entity, string password)
        {
            entity.Id = Guid.NewGuid().ToString();
            Execute(@"INSERT INTO AspNetUsers (Id, UserName, Email, PasswordHash, Name, Rut, Phone, Observation, TeamViewerId, IdUserType, IdEntity, IsActive)
                      VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12)",
                entity.Id, entity.UserName, entity.Email, Hash(password), entity.Name, entity.Rut, entity.Phone, entity.Observation,
                entity.TeamViewerId, entity.IdUserType, entity.IdEntity, entity.IsActive);
            return Result.HasError ? null : entity;
        }

        /// <summary>
        /// Actualiza los datos de la cuenta (no la contraseña).
        /// </summary>
        public bool UpdateOne(CoreUsersData entity)
        {
            return Execute(@"UPDATE AspNetUsers SET UserName = $2, Email = $3, Name = $4, Rut = $5, Phone = $6, Observation = $7, TeamViewerId = $8,
                                    IdUserType = $9, IdEntity = $10, IsActive = $11 WHERE Id = $1",
                entity.Id, entity.UserName, entity.Email, entity.Name, entity.Rut, entity.Phone, entity.Observation, entity.TeamViewerId,
                entity.IdUserType, entity.IdEntity, entity.IsActive) > 0;
        }

        /// <summary>
        /// Actualiza la cuenta con ese nombre de usuario; una contraseña vacía conserva la anterior.
        /// </summary>
        /// <returns>El Id de la cuenta. Nulo si no existe.</returns>
        public string update_UserAccount(string userName, string name, string password, string mail, string observation, string phone)
        {
            return Scalar(@"UPDATE AspNetUsers SET Name = $2, PasswordHash = COALESCE($3, PasswordHash), Email = $4, Observation = $5, Phone = $6
                            WHERE UserName = $1 RETURNING Id", userName, name, Hash(password), mail, observation, phone) as string;
        }

        /// <summary>
        /// Cambia la contraseña de la cuenta con ese correo.
        /// </summary>
        /// <returns>El Id de la cuenta. Nulo, con error en Result, si no existe.</returns>
        public string passwordRecovery(string email, string password)
        {
            string id = Scalar("UPDATE AspNetUsers SET PasswordHash = $2 WHERE Email = $1 RETURNING Id", email, Hash(password)) as string;
            if (!Result.HasError && id == null)
                Fail(string.Format("No existe una cuenta con el correo {0}.", email));
            return id;
        }

        /// <summary>
        /// Activa o desactiva la cuenta.
        /// </summary>
        public bool ChangeStatus(string id, bool isActive)
        {
            return Execute("UPDATE AspNetUsers SET IsActive = $2 WHERE Id = $1", id, isActive) > 0;
        }

        public bool EditAccount(string mail, string password, string confirmPassword, string name, string phone, string observation, string userId, string teamViewerId)
        {
            return EditAccount(mail, password, confirmPassword, name, null, phone, observation, userId, teamViewerId);
        }

        /// <summary>
        /// Edita la cuenta. Una contraseña no vacía debe ser igual a su confirmación; una vacía conserva la anterior. Un RUT nulo conserva el anterior.
        /// </summary>
        public bool EditAccount(string mail, string password, string confirmPassword, string name, string rut, string phone, string observation, string userId, string teamViewerId)
        {
            if (!string.IsNullOrEmpty(password) && password != confirmPassword)
            {
                Fail("La contraseña y su confirmación no coinciden.");
                return false;
            }
            return Execute(@"UPDATE AspNetUsers SET Email = $2, PasswordHash = COALESCE($3, PasswordHash), Name = $4, Rut = COALESCE($5, Rut),
                                    Phone = $6, Observation = $7, TeamViewerId = $8 WHERE Id = $1",
                userId, mail, Hash(password), name, rut, phone, observation, teamViewerId) > 0;
        }

        /// <summary>
        /// Elimina la cuenta, con sus empresas, permisos, grupos y ambientes.
        /// </summary>
        public bool DeleteAccount(string id)
        {
            return Execute("DELETE FROM AspNetUsers WHERE Id = $1", id) > 0;
        }
        #endregion

        #region Empresa
        /// <summary>
        /// Usuarios de la empresa cuyo nombre o correo contiene el texto q.
        /// </summary>
        public DataTable SelectAllFiltered(string q, string idCompany)
        {
            return Table(selectByCompany, idCompany, q ?? "");
        }

        public DataTable SelectByCompanyDataTable(string idCompany)
        {
            return SelectAllFiltered("", idCompany);
        }

        public DataTable SelectUserByCompanyDataTable(string idCompany)
        {
            return SelectAllFiltered("", idCompany);
        }

        public List<AspNetUsers> SelectByCompany(string idCompany)
        {
            return Entities<AspNetUsers>(selectByCompany, idCompany, "");
        }
        #endregion

        #region Permisos
        /// <summary>
        /// Permisos del grupo (columna IdRole).
        /// </summary>
        public DataTable SelectRolesGroupByGroup(string idGroup)
        {
            return Table("SELECT IdRole FROM GroupRole WHERE IdGroup = $1", idGroup);
        }

        /// <summary>
        /// Da un permiso al usuario en la empresa, a través del grupo idGroup ("" si es un permiso propio).
        /// </summary>
        public bool Insert_RolesUsers(string idUser, string idRole, string idGroup, string idCompany)
        {
            return Execute("INSERT INTO AspNetUserRoles (UserId, RoleId, IdGroup, IdCompany) VALUES ($1, $2, NULLIF($3, ''), $4)",
                idUser, idRole, idGroup, idCompany) > 0;
        }

        public bool Insert_UsersGroup(string idUser, string idGroup, DateTime createdAt, string idCompany)
        {
            return Execute("INSERT INTO UserGroup (IdUser, IdGroup, IdCompany, CreatedAt) VALUES ($1, $2, $3, $4)", idUser, idGroup, idCompany, createdAt) > 0;
        }

        /// <summary>
        /// Grupos (Tipo "Grupo") y permisos propios (Tipo "Permiso") del usuario, con la empresa de cada uno.
        /// </summary>
        public DataTable SelectUserPermission(string idUser)
        {
            return Table(@"SELECT g.Id, g.Name, 'Grupo' AS Tipo, ug.IdCompany, c.Name AS CompanyName
                           FROM UserGroup ug JOIN ""Group"" g ON g.Id = ug.IdGroup JOIN Company c ON c.Id = ug.IdCompany WHERE ug.IdUser = $1
                           UNION ALL
                           SELECT r.Id, r.Name, 'Permiso', ur.IdCompany, c.Name
                           FROM AspNetUserRoles ur JOIN AspNetRoles r ON r.Id = ur.RoleId JOIN Company c ON c.Id = ur.IdCompany
                           WHERE ur.UserId = $1 AND ur.IdGroup IS NULL
                           ORDER BY 3, 2", idUser);
        }

        /// <summary>
        /// Permisos (de grupos y propios) del usuario con ese nombre de usuario, por empresa.
        /// </summary>
        public DataTable SelectUserPermissionByUserName(string userName)
        {
            return Table(@"SELECT DISTINCT r.Id, r.Name, ur.IdCompany FROM AspNetUserRoles ur
                           JOIN AspNetRoles r ON r.Id = ur.RoleId JOIN AspNetUsers u ON u.Id = ur.UserId
                           WHERE u.UserName = $1 ORDER BY r.Name", userName);
        }

        /// <summary>
        /// Quita al usuario del grupo en la empresa, con los permisos que el grupo le daba.
        /// </summary>
        public bool DeleteByUserAndGroup(string idGroup, string idUser, string idCompany)
        {
            return Execute(@"WITH membership AS (DELETE FROM UserGroup WHERE IdGroup = $1 AND IdUser = $2 AND IdCompany = $3)
                             DELETE FROM AspNetUserRoles WHERE IdGroup = $1 AND UserId = $2 AND IdCompany = $3", idGroup, idUser, idCompany) > 0;
        }

        /// <summary>
        /// Quita al usuario un permiso propio en la empresa.
        /// </summary>
        public bool DeleteByPermission(string idRole, string idUser, string idCompany)
        {
            return Execute("DELETE FROM AspNetUserRoles WHERE RoleId = $1 AND UserId = $2 AND IdCompany = $3 AND IdGroup IS NULL", idRole, idUser, idCompany) > 0;
        }

        /// <summary>
        /// Quita al usuario todos sus grupos y permisos, en todas las empresas.
        /// </summary>
        public bool DeleteAllPermissionsOnUser(string idUser)
        {
            return Execute(@"WITH memberships AS (DELETE FROM UserGroup WHERE IdUser = $1)
                             DELETE FROM AspNetUserRoles WHERE UserId = $1", idUser) > 0;
        }

        /// <summary>
        /// Quita al usuario todos sus permisos (filas de AspNetUserRoles), en todas las empresas.
        /// </summary>
        public bool DeleteAllPermissionsAspNetUsers(string idUser)
        {
            return Execute("DELETE FROM AspNetUserRoles WHERE UserId = $1", idUser) > 0;
        }
        #endregion

        #region Ambientes
        /// <summary>
        /// Empresas en que trabaja el usuario.
        /// </summary>
        public DataTable SelectUserEnvironment(string idUser)
        {
            return Table(@"SELECT c.Id, c.Rut, c.Name FROM UserEnvironment ue JOIN Company c ON c.Id = ue.IdCompany
                           WHERE ue.IdUser = $1 ORDER BY c.Name", idUser);
        }

        /// <summary>
        /// Empresas que se pueden dar como ambiente a un usuario.
        /// </summary>
        public DataTable SelectEnvironmentsForUser()
        {
            return Table("SELECT Id, Rut, Name FROM Company ORDER BY Name");
        }

        public bool Insert_UserEnvironment(string idUser, string idCompany)
        {
            return Execute("INSERT INTO UserEnvironment (IdUser, IdCompany) VALUES ($1, $2)", idUser, idCompany) > 0;
        }

        public bool DeleteUserEnvironment(string idUser, string idCompany)
        {
            return Execute("DELETE FROM UserEnvironment WHERE IdUser = $1 AND IdCompany = $2", idUser, idCompany) > 0;
        }
        #endregion

        #region Bitácora
        private static readonly string[] logColumns = { "AccessDate", "LogType", "UserName", "Description", "KeyWords", "Params", "Url", "Area", "Controller", "Action" };

        public bool InsertLog(string logType, string keyWords, string description, string paramsLog, string url, DateTime accessDate,
                              string area, string controller, string action, string idUser, string userName, string devicesIds)
        {
            return Execute(@"INSERT INTO UserLog (Id, LogType, KeyWords, Description, Params, Url, AccessDate, Area, Controller, Action, IdUser, UserName, DevicesIds)
                             VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13)",
                Guid.NewGuid().ToString(), logType, keyWords, description, paramsLog, url, accessDate, area, controller, action, idUser, userName, devicesIds) > 0;
        }

        public DataTable SelectAllUserLog()
        {
            return Table("SELECT * FROM UserLog ORDER BY AccessDate DESC");
        }

        /// <summary>
        /// Un registro de la bitácora según su Id.
        /// </summary>
        public DataTable SelectUserLog(string id)
        {
            return Table("SELECT * FROM UserLog WHERE Id = $1", id);
        }

        /// <summary>
        /// Una página de la bitácora para una grilla: filtrada por el texto search, ordenada por orderColumn (una columna de la bitácora;
        /// AccessDate si no lo es) en dirección orderdir ("asc" o "desc"), desde la fila start, de a length filas (todas si es negativo).
        /// Cada fila lleva Draw, RecordsTotal (filas de la bitácora) y RecordsFiltered (filas que cumplen el filtro).
        /// </summary>
        public DataTable SelectAllUserLog_Paginado(int draw, int start, int length, string orderdir, string orderColumn, string search)
        {
            string column = logColumns.FirstOrDefault(c => c.Equals(orderColumn, StringComparison.OrdinalIgnoreCase)) ?? "AccessDate";
            string direction = "asc".Equals(orderdir, StringComparison.OrdinalIgnoreCase) ? "ASC" : "DESC";
            return Table(string.Format(@"SELECT l.*, $1::int AS Draw, (SELECT count(*) FROM UserLog) AS RecordsTotal, count(*) OVER () AS RecordsFiltered
                                         FROM UserLog l
                                         WHERE concat_ws(' ', LogType, UserName, Description, KeyWords, Params, Url, Area, Controller, Action) ILIKE '%' || $2 || '%'
                                         ORDER BY {0} {1}, Id OFFSET $3 LIMIT $4", column, direction),
                draw, search ?? "", start, length < 0 ? (object)null : length);
        }
        #endregion
    }
}
