/*
 * Builds the APS bundle part of a dump from a parameter dictionary that may carry a filter id.
 * Without the id key the public method returns null. Otherwise it reads the filter's type row,
 * then its property name and value rows, from two tables. Any failure along the way becomes a
 * warning and a null filter, so callers can get a bundle whose filter is null.
 */
using psa9dumpagent;
using psa9dumpagent.Dumpers;
using psadumpschema;

namespace psa101dumpagent.Dumpers
{
    sealed internal class ApsBundleDumper : Dumper
    {
        /// <summary>
        /// Key looked up in template item data, client parameters and subscription properties
        /// alike; TemplateDumper also removes it from its dictionary after use.
        /// </summary>
        public const string APS_BUNDLE_FILTER_ID = "aps_bundle_filter_id";

        public ApsBundleDumper(Psa9DumpAgent dumpAgent) :
            base(dumpAgent)
        {
        }

        public ApsBundle dumpApsBundle(System.Collections.Generic.IDictionary<string, string> objectParams)
        {
            // A missing key means no bundle at all, which differs from a bundle whose filter is
            // null.
            if (!objectParams.ContainsKey(APS_BUNDLE_FILTER_ID))
            {
                return null;
            }

            ApsBundle apsBundle = new ApsBundle();
            apsBundle.filter = dumpApsBundleFilter(objectParams[APS_BUNDLE_FILTER_ID]);

            return apsBundle;
        }

        private ApsBundleFilter dumpApsBundleFilter(string filterId)
        {
            try
            {
                ApsBundleFilter apsBundleFilter = null;
                using (var qRes = Db.query(string.Format("SELECT `type` FROM `smb_apsBundleFilters` WHERE `id` = {0}", Db.escape(filterId))))
                {
                    // An id with no matching filter row yields null, and the items query never
                    // runs.
                    if (!qRes.next())
                    {
                        return null;
                    }

                    apsBundleFilter = new ApsBundleFilter();
                    apsBundleFilter.type = new ApsBundleFilter.FilterTypeEnry(qRes.getEnum<ApsBundleFilter.FilterType>("type"));
                }

                var items = new System.Collections.Generic.List<ApsBundleFilterItem>();
                using (var qRes = Db.query(
                    string.Format("SELECT `propertyName`, `propertyValue` FROM `smb_apsBundleFilterItems` WHERE `filterId` = {0}", Db.escape(filterId))))
                {
                    while (qRes.next())
                    {
                        items.Add(new ApsBundleFilterItem(qRes["propertyName"], qRes["propertyValue"]));
                    }
                }
                apsBundleFilter.items = items;

                return apsBundleFilter;
            }
            catch (System.Exception ex)
            {
                // Query errors and a type value that fails enum parsing both end here; the warning
                // carries only the exception message.
                DumpEnv.addWarning("Unable to dump Marketplace Catalog Filters", ex.Message);
            }

            return null;

        }
    }
}
