/*
 * Summarizes a tax domain's progress as the lowest Progress among its institutions.
 */
using ELMStart.Model.Messages.Institutions;
using System;

namespace ELMStart.Model.Messages
{
    public class TaxDomain : Domain
    {

        /// <summary>
        /// Starts at Result and only ever lowers it, so no value ordered above Result is returned;
        /// an empty institution list gives None.
        /// </summary>
        public override Progress Progress
        {
            get
            {
                var progress = Progress.Result;

                if (Institutions.Count == 0) { return Progress.None; }
                foreach (IInstitution inst in Institutions)
                {
                    var stepProgress = inst.Progress;
                    if (stepProgress < progress)
                    {
                        progress = stepProgress;
                    }
                }
                return progress;
            }
        }
               
    }
}
