namespace ELMStart.Model.Messages
{
    /// <summary>
    /// Steps of a message, domain or institution in the order they are reached. A parent shows the
    /// lowest step of its children, so Error comes first: one failed institution marks its domain
    /// and message as failed.
    /// </summary>
    public enum Progress
    {
        Error = -1,
        None,
        Created,
        Sent,
        Status,
        Completion,
        Result
    }
}
