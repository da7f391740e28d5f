/*
 * Runs the 10.1 agent against a MariaDB server on localhost and checks the returned Dump, the
 * files copied into the output folder and the warnings and errors gathered in DumpEnv. The
 * constructor builds a throwaway Plesk folder with a bin/branding_theme link, an output folder and
 * a temp folder. Each test then passes its extra SQL rows to Dump. Dump loads them into a new
 * database after the schema and the shared Accounts rows, runs the agent and drops the database.
 * Tests read m_env only after Dump has set it.
 */
using System;
using System.IO;
using System.Linq;
using MySqlConnector;
using psadumpagent;
using psadumpschema;
using psadumpschema.Types;
using Xunit;

namespace psa101dumpagent.Tests
{
    // Each test dumps a fresh psa database made from stubs/psa.sql and its own rows, as the example does.
    public class DumpTests
    {
        private const string Connection = "Server=localhost;User ID=psa;Password=psa;";
        /// <summary>
        /// Rows shared by every test, as the tests read them: admin (1), reseller res1 (2),
        /// customer cust1 (3) under res1, customer cust2 (4), and the top-level domains example.com
        /// (10) of cust1 and other.com (20) of cust2, each with 0 in the webspace column.
        /// </summary>
        private const string Accounts =
            "INSERT INTO clients VALUES (1,'admin','admin',NULL),(2,'res1','reseller',1),(3,'cust1','client',2),(4,'cust2','client',1);" +
            "INSERT INTO domains VALUES (10,'example.com',3,0),(20,'other.com',4,0);";
        /// <summary>
        /// Marketplace filter 1 of type white, with the single item WordPress; templates,
        /// subscriptions and cl_param rows point at it through aps_bundle_filter_id = 1.
        /// </summary>
        private const string Filter =
            "INSERT INTO smb_apsBundleFilters VALUES (1,'white'); INSERT INTO smb_apsBundleFilterItems VALUES (1,'name','WordPress');";
        /// <summary>
        /// Plan item 1, mailBoxes, of type additional with guid u1; tests that expect mailBoxes
        /// among template or subscription plan items add this row.
        /// </summary>
        private const string MailBoxes = "INSERT INTO PlanItems VALUES (1,'mailBoxes','additional','u1',1,1,0,1);";
        /// <summary>
        /// Found by walking up from the build output folder to the first ancestor that holds
        /// stubs/psa.sql. If no ancestor does, GetDirectoryName of the root gives null and
        /// Path.Combine throws, so the type initializer fails every test.
        /// </summary>
        private static readonly string Root = FindRoot(AppContext.BaseDirectory);

        private readonly string m_plesk;
        private readonly string m_output;
        private readonly string m_temp;
        private DumpEnv m_env;

        public DumpTests()
        {
            // The variable is process-wide, and an earlier test instance may have left it pointing
            // at its own temp folder; clearing it keeps CreateTempSubdirectory from nesting the
            // new folder inside that one.
            Environment.SetEnvironmentVariable("TMPDIR", null);
            var folder = Directory.CreateTempSubdirectory().FullName;
            m_plesk = Path.Combine(folder, "plesk");
            m_output = Path.Combine(folder, "output");
            m_temp = Directory.CreateDirectory(Path.Combine(folder, "temp")).FullName;
            // From here on, Path.GetTempPath on Unix returns m_temp. Temp files made during the
            // dump land there, so the branding theme tests can assert that none remain.
            Environment.SetEnvironmentVariable("TMPDIR", m_temp);
            Directory.CreateDirectory(Path.Combine(m_plesk, "bin"));
            // Every test starts with branding_theme linked to the script under stubs;
            // FailingBrandingThemeIsReported relinks it.
            Link(Path.Combine(Root, "stubs", "plesk", "bin", "branding_theme"));
        }

        private static string FindRoot(string folder)
        {
            return File.Exists(Path.Combine(folder, "stubs", "psa.sql")) ? folder : FindRoot(Path.GetDirectoryName(folder));
        }

        /// <summary>
        /// Connection ends in a semicolon. Passing "" connects with no database, which CREATE and
        /// DROP need; passing "Database=..." selects the test database.
        /// </summary>
        private static void Execute(string connection, string sql)
        {
            using (var db = new MySqlConnection(Connection + connection))
            {
                db.Open();
                new MySqlCommand(sql, db).ExecuteNonQuery();
            }
        }

        private void Link(string brandingTheme)
        {
            // File.Delete does nothing when the link is missing, as on the constructor's call;
            // CreateSymbolicLink would fail if the path still existed.
            File.Delete(Path.Combine(m_plesk, "bin", "branding_theme"));
            File.CreateSymbolicLink(Path.Combine(m_plesk, "bin", "branding_theme"), brandingTheme);
        }

        /// <summary>
        /// Paths are relative to the fake Plesk folder, e.g. themes/admin.zip or
        /// admin/htdocs/images/custom_buttons/help.png, the folder DumpEnv.getCustomButtonFile
        /// combines for icons.
        /// </summary>
        private void WritePleskFile(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(m_plesk, path)));
            File.WriteAllText(Path.Combine(m_plesk, path), text);
        }

        /// <summary>
        /// Content paths are relative to the output folder, as ContentBuilder records them, so the
        /// copy's text can be compared with what WritePleskFile wrote.
        /// </summary>
        private string Output(ContentFile file)
        {
            return File.ReadAllText(Path.Combine(m_output, file.path));
        }

        private Dump Dump(string rows, bool forConflicts = false)
        {
            // The 32 hex digits of a new Guid give each call its own database, so no test sees
            // another's rows.
            var database = "psa_" + Guid.NewGuid().ToString("N");
            Execute("", "CREATE DATABASE " + database);
            try
            {
                // A test's rows may also drop tables, which makes one of the agent's queries fail.
                Execute("Database=" + database, File.ReadAllText(Path.Combine(Root, "stubs", "psa.sql")) + Accounts + rows);
                m_env = new DumpEnv(Connection + "Database=" + database, m_plesk);
                m_env.Params.ForConflicts = forConflicts;
                return new Psa101DumpAgent(m_env, new FileNameStructureCreator(m_output)).dump();
            }
            finally
            {
                // Runs even when loading the rows or the dump throws, so no database is left
                // behind.
                Execute("", "DROP DATABASE " + database);
            }
        }

        [Fact]
        public void DumpHoldsTheServerAndAccountsOfItsRows()
        {
            // cust1 belongs to res1, yet it is still expected in dump.clients next to cust2.
            var dump = Dump("");
            Assert.Equal("10.1", dump.version);
            Assert.NotNull(dump.server.mailSettings);
            Assert.Equal("res1 2", dump.resellers.Single().Name + " " + dump.resellers[0].id);
            Assert.Equal(new[] { "cust1", "cust2" }, dump.clients.Select(c => c.login));
            Assert.Equal(new[] { "example.com", "other.com" }, dump.domains.Select(d => d.name));
        }

        [Fact]
        public void PlanItemsAreDumpedWithTheirIcons()
        {
            WritePleskFile("admin/htdocs/images/custom_buttons/help.png", "icon");
            // help is linked to help.png, written above, by property 2, and that file is expected
            // to be copied as its icon. gone names missing.png, which does not exist, so it is
            // expected to get no content and no warning. bad has the unknown type nosuch and is
            // expected to be dropped with the only warning.
            var dump = Dump(MailBoxes +
                "INSERT INTO PlanItems VALUES (2,'help','customButton','u2',0,0,1,0),(3,'gone','customButton','u3',1,0,0,0),(4,'bad','nosuch','u4',1,0,0,0);" +
                "INSERT INTO PlanItemProperties VALUES (1,'limit','5'),(2,'file','help.png'),(3,'file','missing.png');");
            var items = dump.server.accountTemplates.planItem;
            Assert.Equal(new[] { "mailBoxes", "help", "gone" }, items.Select(i => i.name));
            Assert.Equal("u1", items[0].guid);
            Assert.Equal(PlanItemType.Additional, items[0].type.Value);
            Assert.True(items[0].visible.value);
            Assert.False(items[1].visible.value);
            // mailBoxes is expected to apply to sites but not to email, and to keep its single
            // limit property.
            Assert.NotNull(items[0].applicable.site);
            Assert.Null(items[0].applicable.email);
            Assert.Equal("5", Assert.Single(items[0].properties.planItemProperty).value);
            var icon = Assert.Single(items[1].content);
            Assert.Equal(CidType.CustomButtonIcon, icon.type);
            Assert.Equal("icon", Output(icon));
            Assert.Empty(items[2].content);
            Assert.StartsWith("Unable to backup PlanItem id '4'", Assert.Single(m_env.Warnings));
        }

        [Fact]
        public void BrandingThemeOfTheAdminIsPacked()
        {
            // Only the admin's theme file exists, so the reseller is expected to get no theme
            // content and no error. The empty temp folder shows that any temporary file used for
            // the theme is removed.
            WritePleskFile("themes/admin.zip", "admin theme");
            var dump = Dump("");
            var theme = Assert.Single(dump.server.content);
            Assert.Equal(CidType.BrandingTheme, theme.type);
            Assert.Equal("admin theme", Output(theme));
            Assert.Empty(dump.resellers[0].content);
            Assert.Empty(m_env.Errors);
            Assert.Empty(Directory.GetFiles(m_temp));
        }

        [Fact]
        public void FailingBrandingThemeIsReported()
        {
            // /bin/false exits with code 1, which the stub's execApiCli turns into an
            // ApiCliExecutionException. The dump is expected to record an error, add no content
            // and still leave the temp folder empty.
            Link("/bin/false");
            var dump = Dump("");
            Assert.Empty(dump.server.content);
            Assert.StartsWith("Unable to dump branding theme", m_env.Errors[0]);
            Assert.Empty(Directory.GetFiles(m_temp));
        }

        [Fact]
        public void ExternalWebmailsAreDumped()
        {
            var dump = Dump("INSERT INTO externalWebmails VALUES ('Roundcube','https://rc.example.com',1),('Off','https://off.example.com',0);");
            var webmails = dump.server.mailSettings.externalWebmails;
            // bool prints as True, hence the expected string for the first row's enabled flag.
            Assert.Equal("Roundcube https://rc.example.com True", webmails[0].name + " " + webmails[0].url + " " + webmails[0].enabled);
            Assert.False(webmails[1].enabled);
        }

        [Fact]
        public void FailingExternalWebmailsQueryIsAWarning()
        {
            // Dropping externalWebmails makes that query fail. The dump is expected to turn the
            // failure into a warning and go on to dump the one custom button.
            var dump = Dump("DROP TABLE externalWebmails; INSERT INTO custom_buttons VALUES (1,'Help',NULL);");
            Assert.StartsWith("Unable to dump external webmails", Assert.Single(m_env.Warnings));
            Assert.Single(dump.server.customButtons);
        }

        [Fact]
        public void TemplatesTakeTheirApsBundleAndPlanItems()
        {
            // The domain template points at filter 1 and is expected to get mailBoxes = 10 as a
            // plan item; the reseller template keeps no plan items. In both, the filter and
            // mailBoxes entries leave items, so only quota remains, including the reseller's
            // mailBoxes, which is not kept as a plan item.
            var dump = Dump(Filter + MailBoxes +
                "INSERT INTO Templates VALUES (1,'Domain plan','domain'),(2,'Reseller plan','reseller');" +
                "INSERT INTO TmplData VALUES (1,'aps_bundle_filter_id','1'),(1,'mailBoxes','10'),(1,'quota','100'),(2,'mailBoxes','3'),(2,'quota','5');");
            var templates = dump.server.accountTemplates.template;
            Assert.Equal(ApsBundleFilter.FilterType.white, templates[0].apsBundle.filter.type.value);
            Assert.Equal("WordPress", Assert.Single(templates[0].apsBundle.filter.items).value);
            Assert.Equal("10", Assert.Single(templates[0].templatePlanItem, i => i.name == "mailBoxes").value);
            Assert.Equal("quota", Assert.Single(templates[0].items).Key);
            Assert.Empty(templates[1].templatePlanItem);
            Assert.Equal("quota", Assert.Single(templates[1].items).Key);
            Assert.Empty(m_env.Warnings);
        }

        [Fact]
        public void ApsBundleFilterThatIsMissingOrFailsGivesNoFilter()
        {
            // Template 1 points at filter 99, which does not exist, and template 2 at filter 1,
            // whose items table is dropped. Both are expected to get an ApsBundle with a null
            // filter, but only the failing query gives a warning.
            var dump = Dump(Filter + "DROP TABLE smb_apsBundleFilterItems;" +
                "INSERT INTO Templates VALUES (1,'Unknown filter','domain'),(2,'Broken filter','domain');" +
                "INSERT INTO TmplData VALUES (1,'aps_bundle_filter_id','99'),(2,'aps_bundle_filter_id','1');");
            Assert.All(dump.server.accountTemplates.template, t => Assert.Null(t.apsBundle.filter));
            Assert.StartsWith("Unable to dump Marketplace Catalog Filters", Assert.Single(m_env.Warnings));
        }

        [Fact]
        public void CustomButtonsTakeTheirPlanItem()
        {
            // The third column names the button's plan item. 'help' is expected as a plan item
            // with an empty value, and NULL as no plan item at all.
            var dump = Dump("INSERT INTO custom_buttons VALUES (1,'Help','help'),(2,'Other',NULL);");
            var buttons = dump.server.customButtons;
            Assert.Equal("help", buttons[0].templatePlanItem.name);
            Assert.Equal("", buttons[0].templatePlanItem.value);
            Assert.Null(buttons[1].templatePlanItem);
        }

        [Fact]
        public void DomainTakesPlanItemsAndApsBundleOfItsSubscription()
        {
            // Subscription 1 of domain 10 carries mailBoxes = 5 and filter 1. Subscription 2 of
            // domain 20 has no properties, so that domain is expected to get an empty plan item
            // list and no ApsBundle.
            var dump = Dump(Filter + MailBoxes +
                "INSERT INTO Subscriptions VALUES (1,10,'domain','false','false','false'),(2,20,'domain','false','false','false');" +
                "INSERT INTO SubscriptionProperties VALUES (1,'mailBoxes','5'),(1,'aps_bundle_filter_id','1'),(1,'other','x');");
            Assert.Equal("5", Assert.Single(dump.domains[0].preferences.templatePlanItem, i => i.name == "mailBoxes").value);
            Assert.NotNull(dump.domains[0].preferences.apsBundle.filter);
            Assert.Empty(dump.domains[1].preferences.templatePlanItem);
            Assert.Null(dump.domains[1].preferences.apsBundle);
        }

        [Fact]
        public void MaintenanceModeOfHostingsSubdomainsAndSites()
        {
            // Domain 11 names 10 as its webspace and is expected among example.com's sites. Each
            // hosting row gives its domain's maintenance flag, and each subdomain row its own. The
            // site is expected to take none of subscription 1's plan items or its filter.
            var dump = Dump(MailBoxes + "INSERT INTO domains VALUES (11,'site.example.com',3,10);" +
                "INSERT INTO hosting VALUES (10,'true'),(11,'false'); INSERT INTO subdomains VALUES (1,10,'www','false'),(2,11,'blog','true');" +
                "INSERT INTO Subscriptions VALUES (1,10,'domain','false','false','false'); INSERT INTO SubscriptionProperties VALUES (1,'mailBoxes','5');");
            var domain = dump.domains[0];
            Assert.True(domain.phosting.maintenanceMode.value);
            Assert.False(Assert.Single(domain.phosting.subdomains).maintenanceMode.value);
            var site = Assert.Single(domain.sites);
            Assert.False(site.phosting.maintenanceMode.value);
            Assert.True(Assert.Single(site.phosting.subdomains, s => s.name == "blog").maintenanceMode.value);
            Assert.Null(site.preferences.templatePlanItem);
            Assert.Null(site.preferences.apsBundle);
        }

        [Fact]
        public void CustomSubscriptionIsNotDumped()
        {
            // Subscription 1 has 'true' as its first flag and is expected to be left out. In
            // subscription 2, the 'true' in the second flag is expected to show as locked, with
            // synchronized false.
            var dump = Dump("INSERT INTO Subscriptions VALUES (1,10,'domain','true','false','false'),(2,20,'domain','false','true','false');");
            Assert.Null(dump.domains[0].subscription);
            Assert.True(dump.domains[1].subscription.locked.value);
            Assert.False(dump.domains[1].subscription.synchronized.value);
        }

        [Fact]
        public void ResellerTakesItsApsBundleAndTheme()
        {
            WritePleskFile("themes/res1.zip", "reseller theme");
            // A reseller's subscription uses object type client and the reseller's id, 2; its
            // theme file is themes/res1.zip, after its login, as admin.zip is the admin's.
            var dump = Dump(Filter + "INSERT INTO Subscriptions VALUES (1,2,'client','false','false','false');" +
                "INSERT INTO SubscriptionProperties VALUES (1,'aps_bundle_filter_id','1');");
            var reseller = dump.resellers[0];
            Assert.NotNull(reseller.preferences.apsBundle.filter);
            Assert.Equal("reseller theme", Output(Assert.Single(reseller.content, c => c.type == CidType.BrandingTheme)));
        }

        [Fact]
        public void CustomerTakesTheApsBundleOfItsParams()
        {
            // Customers take the filter from their own cl_param rows. cust1 (3) has
            // aps_bundle_filter_id = 1, while cust2 (4) has only an unrelated parameter and so is
            // expected to get no ApsBundle.
            var dump = Dump(Filter + "INSERT INTO cl_param VALUES (3,'aps_bundle_filter_id','1'),(4,'other','1');");
            Assert.NotNull(dump.clients[0].preferences.apsBundle.filter);
            Assert.Null(dump.clients[1].preferences.apsBundle);
        }

        [Fact]
        public void ForConflictsLeavesOutThe101Additions()
        {
            WritePleskFile("themes/admin.zip", "admin theme");
            WritePleskFile("themes/res1.zip", "reseller theme");
            // Every source the other tests use is present, so the absences below come from the
            // flag alone. Plan items, themes, and the filters and plan items of templates and
            // preferences are expected to be null rather than empty, and template items keep both
            // entries (Count 2). Webmails, the custom button's plan item, maintenance mode and
            // subscriptions still show.
            var dump = Dump(Filter + MailBoxes +
                "INSERT INTO Templates VALUES (1,'Domain plan','domain'); INSERT INTO TmplData VALUES (1,'aps_bundle_filter_id','1'),(1,'mailBoxes','10');" +
                "INSERT INTO custom_buttons VALUES (1,'Help','help'); INSERT INTO externalWebmails VALUES ('Roundcube','https://rc.example.com',1);" +
                "INSERT INTO hosting VALUES (10,'true'); INSERT INTO cl_param VALUES (3,'aps_bundle_filter_id','1');" +
                "INSERT INTO Subscriptions VALUES (1,10,'domain','false','true','false'),(2,2,'client','false','false','false');" +
                "INSERT INTO SubscriptionProperties VALUES (1,'mailBoxes','5'),(1,'aps_bundle_filter_id','1'),(2,'aps_bundle_filter_id','1');",
                forConflicts: true);
            Assert.Null(dump.server.accountTemplates.planItem);
            Assert.Empty(dump.server.content);
            var template = dump.server.accountTemplates.template[0];
            Assert.Null(template.templatePlanItem);
            Assert.Null(template.apsBundle);
            Assert.Equal(2, template.items.Count);
            Assert.Single(dump.server.mailSettings.externalWebmails);
            Assert.Equal("help", dump.server.customButtons[0].templatePlanItem.name);
            Assert.Null(dump.domains[0].preferences.templatePlanItem);
            Assert.Null(dump.domains[0].preferences.apsBundle);
            Assert.True(dump.domains[0].phosting.maintenanceMode.value);
            Assert.True(dump.domains[0].subscription.locked.value);
            Assert.Null(dump.resellers[0].preferences.apsBundle);
            Assert.Empty(dump.resellers[0].content);
            Assert.Null(dump.clients[0].preferences.apsBundle);
        }
    }
}
