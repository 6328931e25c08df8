namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// Datos de una cuenta de usuario (la contraseña no viaja en la entidad).
    /// </summary>
    public class CoreUsersData
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string Rut { get; set; }
        public string Phone { get; set; }
        public string Observation { get; set; }
        public string TeamViewerId { get; set; }
        public string IdUserType { get; set; }
        public string IdEntity { get; set; }
        public bool IsActive { get; set; }
    }
}
