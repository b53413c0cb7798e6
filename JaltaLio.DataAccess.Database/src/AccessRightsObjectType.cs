namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// AccessRights.ObjectType: rights of a user are stored with 0, rights of a role with 1.
    /// </summary>
    public enum AccessRightsObjectType
    {
        User = 0
    }
}
