/*
 * Reads plan items from the PlanItems table in two ways: a cached list of names that template and
 * domain dumping use as keys, and full PlanItem objects for the server dump. For each full item it
 * also reads its PlanItemProperties rows. For a custom button whose "file" property names an
 * existing icon file, that file is added to the dump content. Rows that fail to convert are
 * reported as warnings and left out, so one bad item does not stop the rest.
 */
using psa9dumpagent;
using psa9dumpagent.Dumpers;
using System.Collections.Generic;
using psadumpschema;
using psadumpschema.Types;
using System;
using psadumpagent;

namespace psa101dumpagent
{
    public class PlanItemsDumper : Dumper
    {        
        #region members
        /// <summary>
        /// Property name whose value is the icon file name of a custom button plan item.
        /// </summary>
        public const string PLAN_ITEM_CUSTOM_PROPERTY_ICON = "file";

        /// <summary>
        /// Null until PlanItemNames is first read; after that the same list is returned, so later
        /// table changes are not seen.
        /// </summary>
        public List<string> m_planItemNames;
        #endregion

        #region properties
        public List<string> PlanItemNames
        {
            get
            {
                if (m_planItemNames == null)
                    m_planItemNames = getPlanItemNames();
                return m_planItemNames;
            }
        }
        #endregion

        #region init
        public PlanItemsDumper(Psa9DumpAgent dumpAgent) :
            base(dumpAgent)
        {
        }
        #endregion

        #region dump
        private List<string> getPlanItemNames()
        {
            List<string> names = new List<string>();
            // Names come in query order, and repeated names would be kept as separate entries.
            using (var qRes = Db.query("SELECT `name` from PlanItems"))
            {
                while (qRes.next())
                {
                    names.Add(qRes["name"]);
                }
            }
            return names;
        }

        public List<PlanItem> getPlanItems(object owner)
        {
            List<PlanItem> planItems = new List<PlanItem>();
            using (var qRes = Db.query("SELECT * from PlanItems"))
            {
                while (qRes.next())
                {
                    // Read before the try so the warning can name the item; a failure here is
                    // outside the per-row catch.
                    int plan_item_id = qRes.getInt32("id");
                    try
                    {
                        // A classname that does not parse as a PlanItemType throws here and sends
                        // this row to the warning below.
                        PlanItemTypeEntity itemType = new PlanItemTypeEntity(qRes.getEnum<PlanItemType>("classname"));
                        

                        PlanItem item = new PlanItem();
                        item.name = qRes["name"];
                        item.type = itemType;
                        item.guid = qRes["uuid"];
                        // True only for the exact string "1"; any other value, such as "0" or
                        // empty, gives false.
                        item.visible = new CBoolean( qRes["isVisible"] == "1" );
                        Applicable applicable = new Applicable();
                        // Each applicable target is marked by an empty DumpObject, and a flag
                        // other than "1" leaves that target null.
                        if (qRes["applicableToSubscription"] == "1")
                        {
                            applicable.subscription = new DumpObject();
                        }
                        if (qRes["applicableToEmail"] == "1")
                        {
                            applicable.email = new DumpObject();
                        }
                        if (qRes["applicableToSite"] == "1")
                        {
                            applicable.site = new DumpObject();
                        }
                        item.applicable = applicable;

                        item.properties = new PlanItemProperties();
                        item.properties.planItemProperty = new List<PlanItemProperty>();
                        string fileName = null;

                        // plan_item_id is an int, so the query text holds only digits, e.g. id 7
                        // gives plan_item_id='7'.
                        using (var qRes2 = Db.query(string.Format("SELECT name, value FROM PlanItemProperties WHERE plan_item_id='{0}'", plan_item_id)))
                        {
                            while (qRes2.next())
                            {
                                //properties

                                string name = qRes2["name"];
                                string value = qRes2["value"];

                                if (name == PLAN_ITEM_CUSTOM_PROPERTY_ICON)
                                {
                                    // If several "file" rows exist, the last one read wins; every
                                    // row, this one included, is still kept as a property.
                                    fileName = value;
                                }

                                item.properties.planItemProperty.Add( new PlanItemProperty(name, value)); 
                            }
                        }

                        // dump if custom button and has file icon
                        if (item.type.Value == PlanItemType.CustomButton && 
                            !string.IsNullOrEmpty(fileName))
                        {
                            // The file is attached only if it exists on disk, so a missing icon
                            // leaves the item in the dump without content.
                            string iconPath = DumpEnv.getCustomButtonFile(fileName);
                            
                            //dump Custom Button Icon
                            if (System.IO.File.Exists(iconPath))
                            {
                                var cb = DumpAgent.CreateContentBuilder();
                                // The content name carries the id, e.g. item 7 gives
                                // "icon_planitem_7", so icons of different items get different
                                // names.
                                cb.AddFileToContent(item, 
                                                    psadumpschema.Types.CidType.CustomButtonIcon, 
                                                    iconPath, 
                                                    owner, 
                                                    string.Format("icon_planitem_{0}", plan_item_id));
                            }
                        }

                        // Reached only if nothing above threw; the item keeps its properties
                        // whether or not an icon was attached.
                        planItems.Add(item); 
                    }
                    catch (Exception ex)
                    {
                        DumpEnv.addWarning(
                            string.Format("Unable to backup PlanItem id '{0}'",
                            plan_item_id), ex.Message);
                    }
                }
            }
            return planItems;
        }

        #endregion
    }
}
