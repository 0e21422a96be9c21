namespace RensaRix.Shared
{
    /// <summary>
    /// Modifier of a hot key, with the MOD_* values RegisterHotKey takes.
    /// </summary>
    public enum ModifierKeys
    {
        Ctrl = 2,
        Shift = 4,
    }
}
