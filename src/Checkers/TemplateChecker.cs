/*
 * Adds one rule to the inherited template item check: a plan item may only be backed up from a
 * domain template. Every other combination goes on to the base checks.
 */
using psa100dumpagent.Checkers;
using psadumpagent;
using psadumpschema;
using psadumpschema.Types;

namespace psa101dumpagent.Checkers
{
    public class TemplateChecker : psa100dumpagent.Checkers.TemplateChecker
    {
        public override void CheckItemName(TemplateType type, TemplateItemName name)
        {
            // A PlanItem on any template type other than Domain fails here with a SilentException,
            // before the base check runs.
            if ((type != TemplateType.Domain) && (name == TemplateItemName.PlanItem))
            {
                throw new SilentException(
                           string.Format("Template item '{0}' is not allowed to backup for non-domain template", name));
            }
            base.CheckItemName(type, name);
        }
    }
}
