using System;
using System.Collections.Generic;

namespace ELMStart.Model.Messages
{
    /// <summary>
    /// An archived message as the message tree, the ribbon and the PDF and send jobs see it.
    /// </summary>
    public interface IMessageInfos
    {
        string RequestID { get; }
        DateTime TransmissionDate { get; }
        bool TestCase { get; }
        bool JobFinished { get; }
        string JobKey { get; }
        string Filename { get; }
        bool IsSent { get; }
        DeclareSalaryRequest Request { get; }
        string Name { get; }
        Progress Progress { get; }
        IEnumerable<Dictionary<string, string>> Details { get; }
        IList<Domain> Domains { get; }
    }
}
