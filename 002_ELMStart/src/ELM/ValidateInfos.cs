/*
 * Groups a file name, request ID, job key, message, request context and job into one record with
 * no behaviour.
 */
using Swissdec.Elm;
using Swissdec.Validation;

namespace ELMStart.ELM
{
    public class ValidateInfos
    {
        public string FileName { get; set; }
        public string RequestID { get; set; }
        public string JobKey { get; set; }
        public string Message { get; set; }
        public RequestContextType Context { get; set; }
        public JobType Job { get; set; }
    }

    
}
