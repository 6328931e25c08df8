namespace MIROLIX.Flux.Session
{
    /// <summary>
    /// Tipo de registro en la bitácora de actividad de los usuarios.
    /// </summary>
    public enum UserlogType
    {
        Access,
        Login,
        Logout,
        Insert,
        Update,
        Delete,
        Error
    }
}
