/*
 * Extends domain dumping with subscription-level data and the maintenance mode flag. When there is
 * no webspace, it reads the domain's subscription properties once and uses them twice: to collect
 * values for known plan item names and to build the APS bundle. The hosting and subdomain fill
 * overrides run the base fill first, then copy the maintenance_mode column from the same record
 * set row.
 */
using psa9dumpagent;
using psadumpagent;
using psadumpschema;
using psa101dumpagent.Dumpers;
using System.Collections.Generic;
using psadumpschema.Types;

namespace psa101dumpagent
{
    public class PSADomainObject : psa100dumpagent.PSADomainObject
    {
        #region class constructor
        public PSADomainObject(Psa9DumpAgent dumpAgent, object owner, Domain domain) 
            : base(dumpAgent, owner, domain)
        {
        }

        public PSADomainObject(Psa9DumpAgent dumpAgent, object owner, Site site, Domain webspace) 
            : base(dumpAgent, owner, site, webspace)
        {
        }
        #endregion

        #region PSA 10 specific methods

        protected override void dumpDomainExtra()
        {
            base.dumpDomainExtra();

            // Skipped when m_webspace is set, and for conflict-only dumps.
            if (null == m_webspace && !DumpEnv.Params.ForConflicts)
            {
                var propertiesDumper = new SubscriptionProperties(DumpAgent);
                // Keys are property names; an object with no subscription rows gives an empty
                // dictionary, which leads to an empty plan item list and a null bundle.
                var subscrProperties = propertiesDumper.ByObjectId(Domain.id, "domain");

                PlanItemsDumper planItemsDumper = ((DumpersFactory)DumpAgent.DumpersFactory).PlanItemsDumper;
                var templatePlanItems = new List<TemplatePlanItem>();
                foreach (var planItem in planItemsDumper.PlanItemNames)
                {
                    if (subscrProperties.ContainsKey(planItem))
                    {
                        // Unlike the template path, matched keys are not removed, so dumpApsBundle
                        // still sees the full property set.
                        templatePlanItems.Add(new TemplatePlanItem(planItem, subscrProperties[planItem]));
                    }
                }
                Domain.preferences.templatePlanItem = templatePlanItems;

                var dumper = new ApsBundleDumper(base.DumpAgent);
                Domain.preferences.apsBundle = dumper.dumpApsBundle(subscrProperties);
            }
        }

        protected override void fillPhostingGeneralSettings<T>(T phosting, PSASQLRecordSet rs)
        {
            base.fillPhostingGeneralSettings<T>(phosting, rs);
            // Read from the same row the base method used, after it has filled the other settings.
            phosting.maintenanceMode = new CBoolean(rs["maintenance_mode"]);

        }

        protected override void fillSubdomainGeneralSettings(Phosting phosting, Subdomain subdom, PSASQLRecordSet rs)
        {
            base.fillSubdomainGeneralSettings(phosting, subdom, rs);
            subdom.maintenanceMode = new CBoolean(rs["maintenance_mode"]);
        }

        #endregion
    }
}
