// Stand-in for the Plesk 9 agent (psa9dumpagent): the dump walk over the psa database that calls the overrides of
// the later agents, and the dumpers of templates and custom buttons.
using System.Collections.Generic;
using psadumpagent;
using psadumpschema;

namespace psa9dumpagent
{
    public abstract class Psa9DumpAgent : PsaDumpagent
    {
        private Dumpers.DumpersFactory m_dumpersFactory;

        public Psa9DumpAgent(DumpEnv dumpEnv, FileNameStructureCreator fsCreator) : base(dumpEnv, fsCreator)
        {
        }

        public Dumpers.DumpersFactory DumpersFactory
        {
            get
            {
                if (m_dumpersFactory == null)
                    m_dumpersFactory = getDumpersFactory();
                return m_dumpersFactory;
            }
        }

        public abstract string getDumpVersion();
        protected abstract Dumpers.DumpersFactory getDumpersFactory();
        protected abstract ServerDumpObject getServerDumpObject(Admin admin, Server server);
        protected abstract PSAResellerObject getPSAResellerObject(object owner, Reseller reseller, List<string> clients, List<string> domains);
        protected abstract PSAClientObject getPSAClientObject(object owner, Client client, List<string> domains);
        protected abstract PSADomainObject getPSADomainObject(object owner, Domain domain);

        public Dump dump()
        {
            var result = new Dump();
            result.version = getDumpVersion();
            var admin = new Admin();
            admin.Name = names("SELECT `login` AS `name` FROM `clients` WHERE `type` = 'admin'")[0];
            getServerDumpObject(admin, result.server).dump();

            using (var rs = Db.query("SELECT `id`, `login` FROM `clients` WHERE `type` = 'reseller'"))
            {
                while (rs.next())
                {
                    var reseller = new Reseller();
                    reseller.id = rs["id"];
                    reseller.Name = rs["login"];
                    getPSAResellerObject(admin, reseller,
                                         names("SELECT `login` AS `name` FROM `clients` WHERE `parent_id` = " + rs["id"]),
                                         names("SELECT `name` FROM `domains` WHERE `cl_id` = " + rs["id"])).dump();
                    result.resellers.Add(reseller);
                }
            }
            using (var rs = Db.query("SELECT `id`, `login` FROM `clients` WHERE `type` = 'client'"))
            {
                while (rs.next())
                {
                    var client = new Client();
                    client.id = rs["id"];
                    client.login = rs["login"];
                    getPSAClientObject(admin, client, names("SELECT `name` FROM `domains` WHERE `cl_id` = " + rs["id"])).dump();
                    result.clients.Add(client);
                }
            }
            using (var rs = Db.query("SELECT `id`, `name` FROM `domains` WHERE `webspace_id` = 0"))
            {
                while (rs.next())
                {
                    var domain = new Domain();
                    domain.id = rs["id"];
                    domain.name = rs["name"];
                    getPSADomainObject(admin, domain).dump();
                    result.domains.Add(domain);
                }
            }
            return result;
        }

        private List<string> names(string sql)
        {
            var result = new List<string>();
            using (var rs = Db.query(sql))
            {
                while (rs.next())
                {
                    result.Add(rs["name"]);
                }
            }
            return result;
        }
    }

    public class ServerDumpObject : Dumpers.Dumper
    {
        protected readonly Admin Admin;
        protected readonly Server Server;

        public ServerDumpObject(Psa9DumpAgent dumpAgent, Admin owner, Server server) : base(dumpAgent)
        {
            Admin = owner;
            Server = server;
        }

        protected object Owner
        {
            get { return Admin; }
        }

        public void dump()
        {
            doServerDump();
        }

        protected virtual void doServerDump()
        {
            Server.mailSettings = dumpMailSettings();
            Server.accountTemplates.template = DumpAgent.DumpersFactory.TemplateDumper.dumpTemplates();
            Server.customButtons = DumpAgent.DumpersFactory.CustomButtonDumper.dumpCustomButtons(Owner);
        }

        protected virtual MailSettings dumpMailSettings()
        {
            return new MailSettings();
        }
    }

    public class PSAClientObject : Dumpers.Dumper
    {
        protected readonly object Owner;
        protected readonly Client Client;
        protected IDictionary<string, string> clientParams = new Dictionary<string, string>();

        public PSAClientObject(Psa9DumpAgent dumpAgent, object owner, Client client, string[] domainNames) : base(dumpAgent)
        {
            Owner = owner;
            Client = client;
        }

        public virtual void dump()
        {
            using (var rs = Db.query("SELECT `param`, `val` FROM `cl_param` WHERE `cl_id` = " + Client.id))
            {
                while (rs.next())
                {
                    clientParams[rs["param"]] = rs["val"];
                }
            }
            dumpClientExtra();
        }

        protected virtual void dumpClientExtra()
        {
        }
    }

    public class PSAResellerObject : PSAClientObject
    {
        protected readonly Reseller Reseller;

        public PSAResellerObject(Psa9DumpAgent dumpAgent, object owner, Reseller reseller, string[] clientNames, string[] domainNames)
            : base(dumpAgent, owner, new Client(), domainNames)
        {
            Reseller = reseller;
            Client.id = reseller.id;
            Client.login = reseller.Name;
        }

        public override void dump()
        {
            base.dump();
            assignClientToReseller();
        }

        protected virtual void assignClientToReseller()
        {
        }
    }

    public class PSADomainObject : Dumpers.Dumper
    {
        protected readonly object Owner;
        protected readonly Domain Domain;

        public PSADomainObject(Psa9DumpAgent dumpAgent, object owner, Domain domain) : base(dumpAgent)
        {
            Owner = owner;
            Domain = domain;
        }

        public void dump()
        {
            using (var rs = Db.query("SELECT * FROM `hosting` WHERE `dom_id` = " + Domain.id))
            {
                if (rs.next())
                {
                    Domain.phosting = new Phosting();
                    fillPhostingGeneralSettings(Domain.phosting, rs);
                }
            }
            if (Domain.phosting != null)
            {
                using (var rs = Db.query("SELECT * FROM `subdomains` WHERE `dom_id` = " + Domain.id))
                {
                    while (rs.next())
                    {
                        var subdomain = new Subdomain();
                        fillSubdomainGeneralSettings(Domain.phosting, subdomain, rs);
                        Domain.phosting.subdomains.Add(subdomain);
                    }
                }
            }
            dumpDomainExtra();
        }

        protected virtual void fillPhostingGeneralSettings<T>(T phosting, PSASQLRecordSet rs) where T : Phosting
        {
        }

        protected virtual void fillSubdomainGeneralSettings(Phosting phosting, Subdomain subdom, PSASQLRecordSet rs)
        {
            subdom.name = rs["name"];
        }

        protected virtual void dumpDomainExtra()
        {
        }
    }
}

namespace psa9dumpagent.Dumpers
{
    public class Dumper
    {
        protected readonly Psa9DumpAgent DumpAgent;

        public Dumper(Psa9DumpAgent dumpAgent)
        {
            DumpAgent = dumpAgent;
        }

        protected DumpEnv DumpEnv
        {
            get { return DumpAgent.DumpEnv; }
        }

        protected PSADatabase Db
        {
            get { return DumpAgent.Db; }
        }
    }

    public abstract class DumpersFactory
    {
        protected readonly Psa9DumpAgent m_dumpAgent;
        private TemplateDumper m_templateDumper;
        private CustomButtonDumper m_customButtonDumper;

        public DumpersFactory(Psa9DumpAgent dumpAgent)
        {
            m_dumpAgent = dumpAgent;
        }

        public TemplateDumper TemplateDumper
        {
            get
            {
                if (m_templateDumper == null)
                    m_templateDumper = createTemplateDumper();
                return m_templateDumper;
            }
        }

        public CustomButtonDumper CustomButtonDumper
        {
            get
            {
                if (m_customButtonDumper == null)
                    m_customButtonDumper = createCustomButtonDumper();
                return m_customButtonDumper;
            }
        }

        protected abstract TemplateDumper createTemplateDumper();
        protected abstract CustomButtonDumper createCustomButtonDumper();
    }

    public abstract class TemplateDumper : Dumper
    {
        public TemplateDumper(Psa9DumpAgent dumpAgent) : base(dumpAgent)
        {
        }

        public abstract List<Template> dumpTemplates();
    }

    public class CustomButtonDumper : Dumper
    {
        public CustomButtonDumper(Psa9DumpAgent dumpAgent) : base(dumpAgent)
        {
        }

        public List<Custombutton> dumpCustomButtons(object owner)
        {
            var buttons = new List<Custombutton>();
            using (var rs = Db.query("SELECT * FROM `custom_buttons`"))
            {
                while (rs.next())
                {
                    buttons.Add(processCustomButton(owner, rs));
                }
            }
            return buttons;
        }

        protected virtual Custombutton processCustomButton(object Owner, PSASQLRecordSet rs)
        {
            var button = new Custombutton();
            button.text = rs["text"];
            return button;
        }
    }
}
