// Stand-in for the parameter framework and its facade (ParameterFrameworkFacade): see README.md.
// It loads the configuration file and keeps the criteria; where the real framework applies its
// configurations on a criterion change, it only logs the new value.
using System;
using System.Collections.Generic;
using System.Xml;

namespace ParameterFrameworkFacade
{
    /// <summary>
    /// Parameter framework started with a configuration file and criteria.
    /// </summary>
    public class ParameterManager : IDisposable
    {
        /// <summary>
        /// Constructor: loads the configuration file.
        /// </summary>
        /// <param name="configurationFile">Configuration file path.</param>
        /// <param name="criteria">Criteria.</param>
        /// <param name="logger">Logger (can be null).</param>
        public ParameterManager(string configurationFile, List<CriterionDescription> criteria, ILogger logger)
        {
            mLogger = logger;
            try
            {
                new XmlDocument().Load(configurationFile);
            }
            catch (Exception e)
            {
                throw new PfwException("Cannot load configuration file '" + configurationFile + "'", e);
            }

            foreach (CriterionDescription criterion in criteria)
            {
                mCriteria.Add(criterion.Name, criterion);
                log(false, "Criterion " + describe(criterion));
            }
        }

        /// <summary>
        /// Sets a criterion value.
        /// </summary>
        /// <param name="name">Criterion name.</param>
        /// <param name="value">Value.</param>
        public void SetCriterionValue(string name, uint value)
        {
            CriterionDescription criterion;
            if (!mCriteria.TryGetValue(name, out criterion))
            {
                log(true, "Unknown criterion " + name);
            }
            else if (value >= criterion.Literals.Count)
            {
                log(true, "Criterion " + name + " has no value " + value);
            }
            else
            {
                criterion.Value = value;
                log(false, describe(criterion));
            }
        }

        /// <summary>
        /// Stops the parameter framework.
        /// </summary>
        public void Dispose()
        {
            log(false, "Parameter framework stopped");
        }

        private static string describe(CriterionDescription criterion)
        {
            string literal = criterion.Value < criterion.Literals.Count ? criterion.Literals[(int)criterion.Value] : "";
            return criterion.Name + " = " + literal;
        }

        private void log(bool isWarning, string entry)
        {
            if (mLogger != null)
            {
                mLogger.Log(isWarning, entry);
            }
        }

        // attributes

        private ILogger mLogger;
        private Dictionary<string, CriterionDescription> mCriteria = new Dictionary<string, CriterionDescription>();
    }
}
