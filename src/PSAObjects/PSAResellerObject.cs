/*
 * Extends reseller dumping in two ways. The APS bundle comes from the subscription properties
 * stored under the reseller's client id with object type "client", and the reseller's branding
 * theme is dumped as content. When the client is assigned to the reseller, the bundle on the
 * client preferences is copied to the reseller preferences.
 */
using psa9dumpagent;
using psadumpagent;
using psadumpschema;
using psadumpschema.Types;
using psa101dumpagent.Dumpers;

namespace psa101dumpagent
{
    public class PSAResellerObject: psa100dumpagent.PSAResellerObject
    {
        public PSAResellerObject(Psa9DumpAgent dumpAgent, object owner, Reseller reseller, string[] clientNames, string[] domainNames) :
            base(dumpAgent, owner, reseller, clientNames, domainNames)
        {
        }

        protected override void dumpClientExtra()
        {
            base.dumpClientExtra();
            if (!DumpEnv.Params.ForConflicts)
            {
                var propertiesDumper = new SubscriptionProperties(DumpAgent);
                var subscrProperties = propertiesDumper.ByObjectId(Client.id, "client");

                var apsBundleDumper = new ApsBundleDumper(base.DumpAgent);
                Client.preferences.apsBundle = apsBundleDumper.dumpApsBundle(subscrProperties);

                // Virtual hook; here the reseller acts as both theme owner and content owner.
                dumpSkin();
            }
        }

        protected virtual void dumpSkin()
        {
            var dumper = new BrandingDumper(base.DumpAgent);
            dumper.dumpBrandingTheme(Reseller, Reseller);
        }

        protected override void assignClientToReseller()
        {
            base.assignClientToReseller();
            // Copies whatever the client preferences hold when this runs, including null.
            Reseller.preferences.apsBundle = Client.preferences.apsBundle;
        }
    }
}
