/*
 * Adds a plan item link to each custom button the inherited dumper builds. When the row's
 * plan_item_name is non-empty, the button gets a TemplatePlanItem with that name and an empty
 * value; otherwise it is returned as the base made it.
 */
using psa9dumpagent;
using psa9dumpagent.Dumpers;
using psadumpagent;
using psadumpschema;
using psadumpschema.Types;


namespace psa101dumpagent.Dumpers
{
    public class CustomButtonDumper: psa9dumpagent.Dumpers.CustomButtonDumper
    {
        public CustomButtonDumper(Psa9DumpAgent dumpAgent) 
            : base(dumpAgent) 
        { 
        }

        protected override Custombutton processCustomButton(object Owner,PSASQLRecordSet rs)
        {

            Custombutton customButton = base.processCustomButton(Owner, rs);

            string planItemName = rs.getItemByName("plan_item_name");
            if (!string.IsNullOrEmpty(planItemName))
                customButton.templatePlanItem = new TemplatePlanItem(planItemName, "");
            return customButton;
        }
    }
}
