/*
 * After the inherited code fills a template from its item data, takes two kinds of entries out of
 * that dictionary. The APS bundle filter id becomes template.apsBundle, and any key matching a
 * known plan item name becomes a TemplatePlanItem. Consumed keys are removed, so they are gone
 * from the dictionary when control returns to the caller. It also plugs in the checker that
 * rejects plan items on non-domain templates.
 */
using psa9dumpagent;
using System.Collections.Generic;
using psadumpschema;
using psadumpagent;
using psa9dumpagent.Dumpers;
using psa100dumpagent.Checkers;

namespace psa101dumpagent.Dumpers
{
    public class TemplateDumper : psa100dumpagent.Dumpers.TemplateDumper
    {

        public TemplateDumper(Psa9DumpAgent dumpAgent) : base(dumpAgent)
        {
        }

        protected override psa100dumpagent.Checkers.TemplateChecker createTemplateChecker()
        {
            return new psa101dumpagent.Checkers.TemplateChecker();
        }

        protected override void fillObjectsByReferencesFromTemplate(Template template,
                                                                  Dictionary<string, string> templateItemsData)
        {
            base.fillObjectsByReferencesFromTemplate(template, templateItemsData);

            // Conflict-only dumps leave apsBundle and templatePlanItem unset.
            if (false == DumpEnv.Params.ForConflicts)
            {
                if (templateItemsData.ContainsKey(ApsBundleDumper.APS_BUNDLE_FILTER_ID))
                {
                    var dumper = new ApsBundleDumper(base.DumpAgent);
                    template.apsBundle = dumper.dumpApsBundle(templateItemsData);
                    templateItemsData.Remove(ApsBundleDumper.APS_BUNDLE_FILTER_ID);
                }

                // The cast holds because Psa101DumpAgent creates this namespace's DumpersFactory.
                PlanItemsDumper planItemsDumper = ((DumpersFactory)DumpAgent.DumpersFactory).PlanItemsDumper;

                var templatePlanItems = new List<TemplatePlanItem>();
                // Names come from the PlanItems table. If the names are A and B and the data holds
                // only B="1", the list gets one item (B, "1") and B is removed.
                foreach (var planItem in planItemsDumper.PlanItemNames)
                {
                    if (templateItemsData.ContainsKey(planItem))
                    {
                        templatePlanItems.Add(new TemplatePlanItem(planItem, templateItemsData[planItem]));
                        templateItemsData.Remove(planItem);
                    }
                }
                // Assigned even when the list is empty.
                template.templatePlanItem = templatePlanItems;
            }
        }
    }
}
