using System.Data;
using MIROLIX.Core.Entities;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Acceso a datos de empresas (tabla Company) y de sus usuarios (tabla CompanyUser).
    /// </summary>
    public class Company : TableDataAccess<CoreCompany, string>
    {
        private const string select = "SELECT c.Id, c.Rut, c.Name FROM Company c ";

        public Company() : base("Company") { }

        /// <summary>
        /// Todas las empresas con el número de usuarios de cada una (UserCount).
        /// </summary>
        public override DataTable SelectAll()
        {
            return Table(@"SELECT c.Id, c.Rut, c.Name, count(cu.IdUser) AS UserCount
                           FROM Company c LEFT JOIN CompanyUser cu ON cu.IdCompany = c.Id GROUP BY c.Id ORDER BY c.Name");
        }

        public DataTable SelectAllFormatExcel()
        {
            return Table(@"SELECT c.Rut AS ""RUT"", c.Name AS ""Nombre"", count(cu.IdUser) AS ""Usuarios""
                           FROM Company c LEFT JOIN CompanyUser cu ON cu.IdCompany = c.Id GROUP BY c.Id ORDER BY c.Name");
        }

        /// <summary>
        /// Empresas cuyo nombre o RUT contiene el texto.
        /// </summary>
        public DataTable SelectByNameOrRut(string text)
        {
            return Table(select + "WHERE c.Name ILIKE '%' || $1 || '%' OR c.Rut ILIKE '%' || $1 || '%' ORDER BY c.Name", text ?? "");
        }

        public DataTable SelectdtOne(string id)
        {
            return Table(select + "WHERE c.Id = $1", id);
        }

        /// <summary>
        /// Empresas del usuario.
        /// </summary>
        public DataTable SelectByUserDataTable(string idUser)
        {
            return Table(select + "JOIN CompanyUser cu ON cu.IdCompany = c.Id WHERE cu.IdUser = $1 ORDER BY c.Name", idUser);
        }

        /// <summary>
        /// Empresas del usuario indicado por su nombre de usuario o su correo.
        /// </summary>
        public DataTable SelectByUserNameDataTable(string userNameOrEmail)
        {
            return Table(select + @"JOIN CompanyUser cu ON cu.IdCompany = c.Id JOIN AspNetUsers u ON u.Id = cu.IdUser
                                    WHERE u.UserName = $1 OR u.Email = $1 ORDER BY c.Name", userNameOrEmail);
        }

        /// <summary>
        /// Empresas cuyo nombre o RUT contiene el texto, en filas id/text para select2.
        /// </summary>
        public DataTable GetSelect2(string term)
        {
            return Table(@"SELECT Id AS id, Rut || ' - ' || Name AS text FROM Company
                           WHERE Name ILIKE '%' || $1 || '%' OR Rut ILIKE '%' || $1 || '%' ORDER BY Name", term ?? "");
        }

        public bool AssociateUser(string idCompany, string idUser)
        {
            return Execute("INSERT INTO CompanyUser (IdCompany, IdUser) VALUES ($1, $2)", idCompany, idUser) > 0;
        }

        public bool DisassociateUser(string idCompany, string idUser)
        {
            return Execute("DELETE FROM CompanyUser WHERE IdCompany = $1 AND IdUser = $2", idCompany, idUser) > 0;
        }

        /// <summary>
        /// Quita todos los usuarios de la empresa.
        /// </summary>
        public bool DisassociateByCompany(string idCompany)
        {
            return Execute("DELETE FROM CompanyUser WHERE IdCompany = $1", idCompany) > 0;
        }
    }
}
