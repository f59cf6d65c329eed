namespace Field.Service
{
    /// <summary>
    /// The ParentID of a role at the top of the project's role tree: it has no parent role.
    /// </summary>
    public enum RootRoles
    {
        None = 0,
    }
}
