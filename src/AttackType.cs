public enum AttackType
{
    /// <summary>
    /// First member, so it is value zero and the default for unset fields.
    /// </summary>
    none,
    blue,
    orange,
}
