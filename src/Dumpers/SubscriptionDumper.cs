/*
 * Replaces the inherited subscriptions query with one that selects id, locked and synchronized for
 * the non-custom subscriptions of a given object id and type.
 */
using psa9dumpagent;


namespace psa101dumpagent.Dumpers
{
    public class SubscriptionDumper: psa100dumpagent.Dumpers.SubscriptionDumper
    {
        public SubscriptionDumper(Psa9DumpAgent dumpAgent):
            base(dumpAgent)
        {
        }

        protected override string getSubscriptionsSqlSelectQuery(string objectId, string objectType)
        {
            // objectId goes in unquoted and objectType inside quotes, e.g. ("12", "domain") gives
            // object_id=12 AND object_type='domain'.
            return string.Format("SELECT `id`, `locked`, `synchronized` FROM `Subscriptions` "+
                                 "WHERE `custom` = 'false' AND `object_id`={0} AND `object_type`='{1}'",
                                 objectId, objectType);
        }
    }
}
