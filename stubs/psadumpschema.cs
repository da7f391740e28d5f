// Stand-in for the agent's dump schema (psadumpschema, psadumpschema.Types): plain data classes holding what the
// 10.1 layer reads and sets; the host writes them out as dump.json.
using System.Collections.Generic;
using psadumpschema.Types;

namespace psadumpschema.Types
{
    public enum CidType
    {
        BrandingTheme,
        CustomButtonIcon
    }

    public enum TemplateType
    {
        Domain,
        Reseller
    }

    public enum TemplateItemName
    {
        PlanItem
    }

    public enum PlanItemType
    {
        CustomButton,
        Additional
    }

    public class CBoolean
    {
        public bool value;

        public CBoolean(bool value)
        {
            this.value = value;
        }

        public CBoolean(string value) : this(bool.Parse(value))
        {
        }
    }
}

namespace psadumpschema
{
    public interface INamedDumpObject
    {
        string Name { get; }
    }

    public interface IContentOwner
    {
        List<ContentFile> content { get; }
    }

    public class ContentFile
    {
        public CidType type;
        public string path;
    }

    public class DumpObject
    {
    }

    public class Dump
    {
        public string version;
        public Server server = new Server();
        public List<Reseller> resellers = new List<Reseller>();
        public List<Client> clients = new List<Client>();
        public List<Domain> domains = new List<Domain>();
    }

    public class Admin : INamedDumpObject
    {
        public string Name { get; set; }
    }

    public class Server : IContentOwner
    {
        public AccountTemplates accountTemplates = new AccountTemplates();
        public MailSettings mailSettings;
        public List<Custombutton> customButtons;
        public List<ContentFile> content { get; } = new List<ContentFile>();
    }

    public class AccountTemplates
    {
        public List<Template> template;
        public List<PlanItem> planItem;
    }

    public class MailSettings
    {
        public List<ExternalWebmail> externalWebmails;
    }

    public class ExternalWebmail
    {
        public string name;
        public string url;
        public bool enabled;

        public ExternalWebmail(string name, string url, bool enabled)
        {
            this.name = name;
            this.url = url;
            this.enabled = enabled;
        }
    }

    public class Preferences
    {
        public ApsBundle apsBundle;
        public List<TemplatePlanItem> templatePlanItem;
    }

    public class Client
    {
        public string id;
        public string login;
        public Preferences preferences = new Preferences();
    }

    public class Reseller : INamedDumpObject, IContentOwner
    {
        public string id;
        public string Name { get; set; }
        public Preferences preferences = new Preferences();
        public List<ContentFile> content { get; } = new List<ContentFile>();
    }

    public class Domain
    {
        public string id;
        public string name;
        public Preferences preferences = new Preferences();
        public Phosting phosting;
        public Subscription subscription;
        public List<Site> sites = new List<Site>();
    }

    public class Site : Domain
    {
    }

    public class Phosting
    {
        public CBoolean maintenanceMode;
        public List<Subdomain> subdomains = new List<Subdomain>();
    }

    public class Subdomain
    {
        public string name;
        public CBoolean maintenanceMode;
    }

    public class Subscription
    {
        public CBoolean locked;
        public CBoolean synchronized;
    }

    public class ApsBundle
    {
        public ApsBundleFilter filter;
    }

    public class ApsBundleFilter
    {
        public enum FilterType
        {
            white,
            black
        }

        public class FilterTypeEnry
        {
            public FilterType value;

            public FilterTypeEnry(FilterType value)
            {
                this.value = value;
            }
        }

        public FilterTypeEnry type;
        public List<ApsBundleFilterItem> items;
    }

    public class ApsBundleFilterItem
    {
        public string name;
        public string value;

        public ApsBundleFilterItem(string name, string value)
        {
            this.name = name;
            this.value = value;
        }
    }

    public class TemplatePlanItem
    {
        public string name;
        public string value;

        public TemplatePlanItem(string name, string value)
        {
            this.name = name;
            this.value = value;
        }
    }

    public class Template
    {
        public string name;
        public TemplateType type;
        public ApsBundle apsBundle;
        public List<TemplatePlanItem> templatePlanItem;
        public Dictionary<string, string> items;
    }

    public class Custombutton
    {
        public string text;
        public TemplatePlanItem templatePlanItem;
    }

    public class PlanItem : IContentOwner
    {
        public string name;
        public PlanItemTypeEntity type;
        public string guid;
        public CBoolean visible;
        public Applicable applicable;
        public PlanItemProperties properties;
        public List<ContentFile> content { get; } = new List<ContentFile>();
    }

    public class PlanItemTypeEntity
    {
        public PlanItemType Value;

        public PlanItemTypeEntity(PlanItemType value)
        {
            Value = value;
        }
    }

    public class Applicable
    {
        public DumpObject subscription;
        public DumpObject email;
        public DumpObject site;
    }

    public class PlanItemProperties
    {
        public List<PlanItemProperty> planItemProperty;
    }

    public class PlanItemProperty
    {
        public string name;
        public string value;

        public PlanItemProperty(string name, string value)
        {
            this.name = name;
            this.value = value;
        }
    }
}
