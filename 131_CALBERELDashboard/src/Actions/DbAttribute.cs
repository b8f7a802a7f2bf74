namespace CALBEREL.Dashboard.Actions
{
    /// <summary>
    /// The database attributes an action string can carry; each one is read into the
    /// <see cref="ActionString"/> property of the same name.
    /// </summary>
    public enum DbAttribute
    {
        DbServer,
        DbNativeId,
        DbParentId,
        DbDatabase,
        DbEntityType,
        DbAppVersion,
        ContactId,
        PhoneNumber,
    }
}
