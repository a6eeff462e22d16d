namespace CustomEnums
{
    /// <summary>
    /// Kinds of message shown by the information popup.
    /// </summary>
    public enum InformationTypes
    {
        info,
        warning,
        error
    }
}
