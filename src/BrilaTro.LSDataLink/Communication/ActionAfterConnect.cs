namespace BrilaTro.LSDataLink.Communication
{
    /// <summary>
    /// What the main window does once a connection it asked for is up.
    /// </summary>
    public enum ActionAfterConnect
    {
        Nothing,
        AskUserForAction,
        MDataTransfer,
        SDataTransfer
    }
}
