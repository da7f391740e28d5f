/*
 * Swaps in this layer's template, custom button and subscription dumpers through the inherited
 * factory hooks. It also adds a lazily created PlanItemsDumper, which template, domain and server
 * dumping reach by casting the agent's factory to this type.
 */
using psa9dumpagent;
using psa9dumpagent.Dumpers;
using psa101dumpagent;
using psa100dumpagent.Dumpers;
using psa101dumpagent.Checkers;

namespace psa101dumpagent.Dumpers
{
    public class DumpersFactory: psa100dumpagent.Dumpers.DumpersFactory
    {
        #region properties

        #region "PlanItemsDumper" related properties
        /// <summary>
        /// Created on first access and then reused, so the plan item names it caches are queried
        /// once per factory.
        /// </summary>
        private PlanItemsDumper m_planItemsDumper = null;
        #endregion
        #endregion properties

        #region class constructor
        public DumpersFactory(Psa9DumpAgent dumpAgent):
            base(dumpAgent)
        { 
        }
        #endregion

        protected override psa9dumpagent.Dumpers.TemplateDumper createTemplateDumper()
        {
            return new psa101dumpagent.Dumpers.TemplateDumper(m_dumpAgent);
        }

        protected override psa9dumpagent.Dumpers.CustomButtonDumper createCustomButtonDumper()
        {
            return new psa101dumpagent.Dumpers.CustomButtonDumper(m_dumpAgent);
        }

        public PlanItemsDumper PlanItemsDumper
        {
            get
            {
                // Null only until the first get; after that createPlanItemsDumper is not called
                // again.
                if (m_planItemsDumper == null)
                    m_planItemsDumper = createPlanItemsDumper();
                return m_planItemsDumper;
            }
        }

        /// <summary>
        /// Virtual, so a derived factory can supply its own PlanItemsDumper subclass.
        /// </summary>
        protected virtual PlanItemsDumper createPlanItemsDumper()
        {
            return new PlanItemsDumper(m_dumpAgent);
        }

        protected override psa100dumpagent.Dumpers.SubscriptionDumper createSubscriptionDumper()
        {
            return new SubscriptionDumper(m_dumpAgent);
        }
    }
}
