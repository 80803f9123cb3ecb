using System.Collections.Generic;

namespace ELMStart.Model.Messages.Institutions
{
    /// <summary>
    /// One addressee of a message as the message tree, the completion and the result jobs see it.
    /// </summary>
    public interface IInstitution
    {
        string Name { get; }
        string InstitutionID { get; }
        CompletionInfo Completion { get; }
        CompletionInfo.Status CompletionStatus { get; }
        IEnumerable<Dictionary<string, string>> Details { get; }
        bool ResultPending { get; }
        bool ResultFinished { get; }
        Progress Progress { get; }
        IEnumerable<Dictionary<string, string>> ResultText();
    }
}
