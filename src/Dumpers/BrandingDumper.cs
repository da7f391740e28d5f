/*
 * Exports a branding theme by running the branding_theme API command in pack mode for a named
 * vendor into a temporary file. It then adds that file to the dump content of the given owner.
 * Conflict-only dumps skip it. Every error except the tolerated exit code is passed to
 * DumpEnv.onError instead of leaving the method.
 */
using psa9dumpagent;
using psa9dumpagent.Dumpers;
using System.Collections.Generic;
using psabackupcommon;
using psadumpagent;
using psadumpschema;

namespace psa101dumpagent.Dumpers
{
    internal sealed class BrandingDumper : Dumper
    {
        public BrandingDumper(Psa9DumpAgent dumpAgent) : base(dumpAgent)
        {

        }

        public void dumpBrandingTheme(INamedDumpObject themeOwner, IContentOwner contentOwner)
        {
            if (DumpEnv.Params.ForConflicts)
            {
                return;
            }

            try
            {
                var atts = new Dictionary<string, string>();
                // Flag with no value; the vendor is the theme owner's name, and the theme owner
                // may differ from the content owner.
                atts.Add("--pack", null);

                atts.Add("-vendor", themeOwner.Name);

                var dstPath = CommonEnv.GetTempFileName();
                atts.Add("-destination", dstPath);

                try
                {
                    // The command writes the packed theme to dstPath, which is then attached under
                    // CID type BrandingTheme with the name "branding".
                    DumpEnv.execApiCli("branding_theme", atts);

                    var cb = DumpAgent.CreateContentBuilder();
                    cb.AddFileToContent(contentOwner, psadumpschema.Types.CidType.BrandingTheme, dstPath, contentOwner, "branding");
                }
                catch (ApiCliExecutionException ex)
                {
                    //There is no sense to continue, because there is no theme to backup
                    if (ex.ExecutionResult.ExitCode != 13)
                    {
                        throw;
                    }
                }
                finally
                {
                    // Runs after AddFileToContent has returned, and equally on the tolerated exit
                    // code or a rethrow, so no temporary file is left behind.
                    FileUtils.DeleteFile(dstPath);
                }
            }
            catch (System.Exception ex)
            {
                DumpEnv.onError("Unable to dump branding theme", ex);
            }
        }
    }
}
