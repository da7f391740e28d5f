/*
 * Extends the server dump with the plan item catalogue on account templates, the administrator's
 * branding theme, and external webmail entries in the mail settings. Plan items and branding are
 * skipped for conflict-only dumps, while webmails are read in every mode.
 */
using System;
using psa9dumpagent;
using psadumpagent;
using psadumpschema;
using psadumpschema.Types;
using psa101dumpagent.Dumpers;

namespace psa101dumpagent
{
    public class ServerDumpObject : psa100dumpagent.ServerDumpObject
    {
        #region class constructor
        public ServerDumpObject(Psa9DumpAgent dumpAgent, Admin owner, Server server) :
            base(dumpAgent, owner, server)
        {
        }
        #endregion

        protected override void doServerDump()
        {
            base.doServerDump();
            if (!DumpEnv.Params.ForConflicts)
            {
                PlanItemsDumper planItemsDumper = ((DumpersFactory)DumpAgent.DumpersFactory).PlanItemsDumper;
                // Every row of PlanItems is dumped, and custom button icons are attached with
                // Owner as the content owner.
                this.Server.accountTemplates.planItem = planItemsDumper.getPlanItems(Owner);

                dumpSkin();
            }
        }

        protected virtual void dumpSkin()
        {
            var dumper = new BrandingDumper(base.DumpAgent);
            // The admin's name selects the theme vendor, and the file is stored under the server
            // object.
            dumper.dumpBrandingTheme(Admin,Server);
        }

        protected override MailSettings dumpMailSettings()
        {
            MailSettings settings = base.dumpMailSettings();

            //add external webmails
            try
            {
                // The list is built in full before assignment, so a failing query leaves
                // settings.externalWebmails as the base method set it.
                var extWebmails = new System.Collections.Generic.List<ExternalWebmail>();
                using (var qres = Db.query("SELECT `name`, `url`, `enabled` FROM `externalWebmails`"))
                {
                    while (qres.next())
                    {
                        // enabled is true only for the exact string "1".
                        extWebmails.Add(
                            new ExternalWebmail(qres["name"],
                                                qres["url"],
                                                qres["enabled"] == "1"));
                    }
                }
                settings.externalWebmails = extWebmails;
            }
            catch (Exception ex)
            {
                DumpEnv.addWarning("Unable to dump external webmails", ex.Message);
            }

            return settings;
        }
    }
}
