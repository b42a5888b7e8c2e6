// Stand-in for the parameter framework and its facade (ParameterFrameworkFacade): see README.md.
using System.Collections.Generic;

namespace ParameterFrameworkFacade
{
    /// <summary>
    /// A criterion with its values, numbered 0, 1, 2... in the order added, and its current value.
    /// </summary>
    public class CriterionDescription
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Criterion name.</param>
        /// <param name="value">Current value.</param>
        public CriterionDescription(string name, uint value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Adds the literal of the next value.
        /// </summary>
        /// <param name="literal">Literal.</param>
        public void AddValue(string literal)
        {
            Literals.Add(literal);
        }

        internal string Name { get; }
        internal uint Value { get; set; }
        internal List<string> Literals { get; } = new List<string>();
    }
}
