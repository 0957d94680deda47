namespace Automation
{
    /// <summary>
    /// The kinds of record an e-mail can be filed under. The names are used as text
    /// (ToString) for the stored activity type, so they must not be renamed.
    /// </summary>
    public enum ModuleType
    {
        contract,
        corporate,
        legal_matter,
        litigation
    }
}
