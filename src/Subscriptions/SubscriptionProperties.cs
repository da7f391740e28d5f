/*
 * Gathers every subscription property name and value pair for one object. It joins
 * SubscriptionProperties to Subscriptions on subscription id and filters by object id and type,
 * both escaped and quoted.
 */
using psa9dumpagent;
using psa9dumpagent.Dumpers;
using System.Collections.Generic;
using psadumpagent;

namespace psa101dumpagent
{
    public class SubscriptionProperties : Dumper
    {
        public SubscriptionProperties(Psa9DumpAgent dumpAgent) :
            base(dumpAgent)
        {
        }

        public IDictionary<string, string> ByObjectId(string objectId, string objectType)
        {
            IDictionary<string, string> result = new Dictionary<string, string>();

            using (var qRes = Db.query(
                string.Format("SELECT `name`, `value` FROM SubscriptionProperties INNER JOIN Subscriptions ON SubscriptionProperties.subscription_id = Subscriptions.id "+
                              "WHERE Subscriptions.object_id = '{0}' AND Subscriptions.object_type = '{1}'",
                              Db.escape(objectId), 
                              Db.escape(objectType))))
            {

                while (qRes.next())
                {
                    // Dictionary.Add throws ArgumentException on a repeated key, so two rows with
                    // the same name, e.g. from two subscriptions of the same object, end the read;
                    // no rows gives an empty dictionary.
                    result.Add(qRes["name"], qRes["value"]);
                }
            }
            return result;
        }
    }
}
