namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// Usuario del sistema (tabla AspNetUsers), tal como se lista por empresa.
    /// </summary>
    public class AspNetUsers
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string Rut { get; set; }
        public string Phone { get; set; }
        public bool IsActive { get; set; }
    }
}
