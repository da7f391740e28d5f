// Stand-in for the Plesk 10.0 agent (psa100dumpagent): webspaces with their subscription and sites, the template
// walk with its checker, and the subscription dumper.
using System.Collections.Generic;
using psa9dumpagent;
using psadumpagent;
using psadumpschema;
using psadumpschema.Types;

namespace psa100dumpagent
{
    public abstract class Psa100DumpAgent : Psa9DumpAgent
    {
        public Psa100DumpAgent(DumpEnv dumpEnv, FileNameStructureCreator fsCreator) : base(dumpEnv, fsCreator)
        {
        }

        public abstract SiteDumpObject CreateSiteDumpObject(Psa9DumpAgent dumpAgent, object owner, Site site, Domain webspace, SiteAppDumpObject webspaceSiteApps);
    }

    public class ServerDumpObject : psa9dumpagent.ServerDumpObject
    {
        public ServerDumpObject(Psa9DumpAgent dumpAgent, Admin owner, Server server) : base(dumpAgent, owner, server)
        {
        }
    }

    public class PSAClientObject : psa9dumpagent.PSAClientObject
    {
        public PSAClientObject(Psa9DumpAgent dumpAgent, object owner, Client client, string[] domainNames)
            : base(dumpAgent, owner, client, domainNames)
        {
        }
    }

    public class PSAResellerObject : psa9dumpagent.PSAResellerObject
    {
        public PSAResellerObject(Psa9DumpAgent dumpAgent, object owner, Reseller reseller, string[] clientNames, string[] domainNames)
            : base(dumpAgent, owner, reseller, clientNames, domainNames)
        {
        }
    }

    public class PSADomainObject : psa9dumpagent.PSADomainObject
    {
        protected readonly Domain m_webspace;

        public PSADomainObject(Psa9DumpAgent dumpAgent, object owner, Domain domain) : base(dumpAgent, owner, domain)
        {
        }

        public PSADomainObject(Psa9DumpAgent dumpAgent, object owner, Site site, Domain webspace) : base(dumpAgent, owner, site)
        {
            m_webspace = webspace;
        }

        protected override void dumpDomainExtra()
        {
            if (m_webspace != null)
            {
                return;
            }
            var factory = (Dumpers.DumpersFactory)DumpAgent.DumpersFactory;
            Domain.subscription = factory.SubscriptionDumper.dumpSubscription(Domain.id, "domain");
            using (var rs = Db.query("SELECT `id`, `name` FROM `domains` WHERE `webspace_id` = " + Domain.id))
            {
                while (rs.next())
                {
                    var site = new Site();
                    site.id = rs["id"];
                    site.name = rs["name"];
                    ((Psa100DumpAgent)DumpAgent).CreateSiteDumpObject(DumpAgent, Owner, site, Domain, null).dump();
                    Domain.sites.Add(site);
                }
            }
        }
    }

    public class SiteDumpObject : PSADomainObject
    {
        public SiteDumpObject(Psa9DumpAgent dumpAgent, object owner, Site site, Domain webspace, SiteAppDumpObject webspaceSiteApps)
            : base(dumpAgent, owner, site, webspace)
        {
        }
    }

    public class SiteAppDumpObject
    {
    }
}

namespace psa100dumpagent.Checkers
{
    public class TemplateChecker
    {
        public virtual void CheckItemName(TemplateType type, TemplateItemName name)
        {
        }
    }
}

namespace psa100dumpagent.Dumpers
{
    public abstract class DumpersFactory : psa9dumpagent.Dumpers.DumpersFactory
    {
        private SubscriptionDumper m_subscriptionDumper;

        public DumpersFactory(Psa9DumpAgent dumpAgent) : base(dumpAgent)
        {
        }

        public SubscriptionDumper SubscriptionDumper
        {
            get
            {
                if (m_subscriptionDumper == null)
                    m_subscriptionDumper = createSubscriptionDumper();
                return m_subscriptionDumper;
            }
        }

        protected abstract SubscriptionDumper createSubscriptionDumper();
    }

    public abstract class SubscriptionDumper : psa9dumpagent.Dumpers.Dumper
    {
        public SubscriptionDumper(Psa9DumpAgent dumpAgent) : base(dumpAgent)
        {
        }

        public Subscription dumpSubscription(string objectId, string objectType)
        {
            using (var rs = Db.query(getSubscriptionsSqlSelectQuery(objectId, objectType)))
            {
                if (!rs.next())
                {
                    return null;
                }
                var subscription = new Subscription();
                subscription.locked = new CBoolean(rs["locked"]);
                subscription.synchronized = new CBoolean(rs["synchronized"]);
                return subscription;
            }
        }

        protected abstract string getSubscriptionsSqlSelectQuery(string objectId, string objectType);
    }

    public class TemplateDumper : psa9dumpagent.Dumpers.TemplateDumper
    {
        public TemplateDumper(Psa9DumpAgent dumpAgent) : base(dumpAgent)
        {
        }

        public override List<Template> dumpTemplates()
        {
            var templates = new List<Template>();
            using (var rs = Db.query("SELECT `id`, `name`, `type` FROM `Templates`"))
            {
                while (rs.next())
                {
                    var template = new Template();
                    template.name = rs["name"];
                    template.type = rs.getEnum<TemplateType>("type");
                    var data = new Dictionary<string, string>();
                    using (var items = Db.query("SELECT `element`, `value` FROM `TmplData` WHERE `tmpl_id` = " + rs["id"]))
                    {
                        while (items.next())
                        {
                            data[items["element"]] = items["value"];
                        }
                    }
                    fillObjectsByReferencesFromTemplate(template, data);
                    template.items = data;
                    if (template.templatePlanItem != null)
                    {
                        var checker = createTemplateChecker();
                        template.templatePlanItem.RemoveAll(item => !isAllowed(checker, template.type));
                    }
                    templates.Add(template);
                }
            }
            return templates;
        }

        private static bool isAllowed(Checkers.TemplateChecker checker, TemplateType type)
        {
            try
            {
                checker.CheckItemName(type, TemplateItemName.PlanItem);
                return true;
            }
            catch (SilentException)
            {
                return false;
            }
        }

        protected virtual Checkers.TemplateChecker createTemplateChecker()
        {
            return new Checkers.TemplateChecker();
        }

        protected virtual void fillObjectsByReferencesFromTemplate(Template template, Dictionary<string, string> templateItemsData)
        {
        }
    }
}
