using ELMStart.ELM;

namespace ELMStart.DataProcessing.Base
{
    /// <summary>
    /// Builds the declaration tags of one kind for the current person: the calculator reads the
    /// figures, the totalizer sums them over all persons.
    /// </summary>
    public abstract class AbstractVisitor<TTag, TCalculator, TTotalizer>
    {
        protected AbstractVisitor(TCalculator calculator, TTotalizer totalizer)
        {
            Calculator = calculator;
            Totalizer = totalizer;
        }

        public TCalculator Calculator { get; }

        public TTotalizer Totalizer { get; }

        public abstract TTag[] Visit(FilterData filter);
    }
}
