/*
 * Dump agent whose factory overrides each return this namespace's subclass of the server,
 * reseller, client, domain and site dump objects, and of the dumpers factory. The inherited dump
 * flow therefore picks up plan items, APS bundles, branding, external webmails and maintenance
 * mode. List arguments are turned into arrays because those constructors take string arrays.
 */
using System.Data.Common;
using psa101dumpagent.Dumpers;
using psa100dumpagent;
using psa100dumpagent.Dumpers;
using psa9dumpagent;
using psadumpagent;
using psadumpschema;
using psadumpschema.Types;

namespace psa101dumpagent
{
    public class Psa101DumpAgent : Psa100DumpAgent
    {
        public Psa101DumpAgent(DumpEnv dumpEnv, FileNameStructureCreator fsCreator)
            : base(dumpEnv, fsCreator)
        {
        }

        public override string getDumpVersion()
        {
            // Version string this agent reports for its dumps.
            return "10.1";
        }

        protected override psa9dumpagent.ServerDumpObject getServerDumpObject(Admin admin, Server server)
        {
            return new psa101dumpagent.ServerDumpObject(this, admin, server);
        }

        protected override psa9dumpagent.PSAResellerObject getPSAResellerObject(object owner, Reseller reseller, System.Collections.Generic.List<string> clients, System.Collections.Generic.List<string> domains)
        {
            return new psa101dumpagent.PSAResellerObject(this, owner, reseller, clients.ToArray(), domains.ToArray());
        }

        protected override psa9dumpagent.PSAClientObject getPSAClientObject(object owner, Client client, System.Collections.Generic.List<string> domains)
        {
            return new psa101dumpagent.PSAClientObject(this, owner, client, domains.ToArray());
        }

        protected override psa9dumpagent.PSADomainObject getPSADomainObject(object owner, Domain domain)
        {
            return new psa101dumpagent.PSADomainObject(this, owner, domain);
        }

        protected override psa9dumpagent.Dumpers.DumpersFactory getDumpersFactory()
        {
            // Domain, template and server dumping cast DumpAgent.DumpersFactory to this
            // namespace's DumpersFactory, so this override must keep returning that type or a
            // subclass of it.
            return new psa101dumpagent.Dumpers.DumpersFactory(this);
        }

        public override psa100dumpagent.SiteDumpObject CreateSiteDumpObject(Psa9DumpAgent dumpAgent, object owner, Site site, Domain webspace, psa100dumpagent.SiteAppDumpObject webspaceSiteApps)
        {
            // Built with the dumpAgent argument, not with this.
            return new SiteDumpObject(dumpAgent, owner, site, webspace, webspaceSiteApps);
        }
    }
}
