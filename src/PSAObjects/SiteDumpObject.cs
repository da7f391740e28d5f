/*
 * Site version of the domain object's fill overrides. After the base fills hosting or subdomain
 * settings, each override reads maintenance_mode from the same record set row and stores it as a
 * CBoolean on that object. Plan item and bundle data are not handled here.
 */
using psa9dumpagent;
using psadumpagent;
using psadumpschema;
using psadumpschema.Types;
using psa101dumpagent.Dumpers;

namespace psa101dumpagent
{
    public class SiteDumpObject : psa100dumpagent.SiteDumpObject
    {
        #region class constructor
        public SiteDumpObject(Psa9DumpAgent dumpAgent, object owner, Site site, Domain webspace, psa100dumpagent.SiteAppDumpObject webspaceSiteApps) :
            base(dumpAgent, owner, site, webspace, webspaceSiteApps)
        {
        }
        #endregion

        #region PSA 10 specific methods

        protected override void fillPhostingGeneralSettings<T>(T phosting, PSASQLRecordSet rs)
        {
            base.fillPhostingGeneralSettings<T>(phosting, rs);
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
