/*
 * After the inherited client extras, attaches an APS bundle read from the client parameters to the
 * client's preferences. Conflict-only dumps skip it, and a missing filter id key leaves apsBundle
 * null.
 */
using psa9dumpagent;
using psadumpagent;
using psadumpschema;
using psadumpschema.Types;
using psa101dumpagent.Dumpers;

namespace psa101dumpagent
{
    public class PSAClientObject: psa100dumpagent.PSAClientObject
    {
        public PSAClientObject(Psa9DumpAgent dumpAgent, object owner, Client client, string[] domainNames) :
            base(dumpAgent, owner, client, domainNames)
        {
        }

        protected override void dumpClientExtra()
        {
            base.dumpClientExtra();
            if (!DumpEnv.Params.ForConflicts)
            {
                var dumper = new ApsBundleDumper(base.DumpAgent);
                Client.preferences.apsBundle = dumper.dumpApsBundle(clientParams);
            }
        }
    }
}
