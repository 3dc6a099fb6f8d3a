/*
 * Stores per-tenant settings as a data contract: service URLs, PDM paths and names, heater and
 * cooler prefixes and folders, SQL text and company details. It only holds values, and ToString
 * gives a short label.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BradeRio
{
    /// <summary>
    /// Under DataContract only members marked DataMember are serialized, so a new property without
    /// the attribute is left out of saved and loaded settings.
    /// </summary>
    [DataContract]
    public class TenantConfig
    {
        /// <summary>
        /// DataContractSerializer builds objects without running constructors, so an instance it
        /// creates keeps null or false for any member absent from the data instead of these
        /// defaults.
        /// </summary>
        public TenantConfig()
        {
            cfg_loaded = false;
            company_name = "";
            company_address = "";
        }

        /// <summary>
        /// Only set to false here; nothing in this class sets it to true, so its value comes from
        /// the serialized data or from callers.
        /// </summary>
        [DataMember]
        public bool cfg_loaded { get; set; }

        [DataMember]
        public string temp_path { get; set; }

        [DataMember]
        public string download_by_id_url { get; set; }

        [DataMember]
        public string can_download_file_url { get; set; }

        [DataMember]
        public string upload_url { get; set; }

        [DataMember]
        public string get_all_collectors_url { get; set; }

        [DataMember]
        public string get_pdm_data_url { get; set; }

        [DataMember]
        public string get_erp_name_url { get; set; }

        [DataMember]
        public string get_updates_url { get; set; }


        [DataMember]
        public string pdm_user_name { get; set; }

        [DataMember]
        public string pdm_vault_name { get; set; }

        [DataMember]
        public string heater_serial_name { get; set; }

        [DataMember]
        public string cooler_serial_name { get; set; }

        [DataMember]
        public string heater_prefix { get; set; }

        [DataMember]
        public string cooler_prefix { get; set; }

        [DataMember]
        public string heater_folder_prefix { get; set; }

        [DataMember]
        public string cooler_folder_prefix { get; set; }

        [DataMember]
        public string pdm_hdd { get; set; }

        [DataMember]
        public string pdm_path { get; set; }

        [DataMember]
        public string heater_path { get; set; }

        [DataMember]
        public string cooler_path { get; set; }

        [DataMember]
        public string test_path { get; set; }

        [DataMember]
        public string coil_group_WH { get; set; }

        [DataMember]
        public string coil_group_WQ { get; set; }

        [DataMember]
        public string lock_HW_file { get; set; }

        [DataMember]
        public string ratai_file_path { get; set; }

        [DataMember]
        public string sql_part_exists { get; set; }

        [DataMember]
        public string sql_parts_exists { get; set; }

        [DataMember]
        public string sql_folder_first_fileId { get; set; }

        [DataMember]
        public string default_pdm_file_id_for_explore { get; set; }


        [DataMember]
        public string redy_for_production_state { get; set; }

        [DataMember]
        public string collector_path { get; set; }

        [DataMember]
        public string company_name { get; set; }

        [DataMember]
        public string company_address { get; set; }

        [DataMember]
        public bool pdm_enabled { get; set; }

        /// <summary>
        /// The constructor does not create this, so it stays null unless the data or a caller
        /// supplies it.
        /// </summary>
        [DataMember]
        public Dictionary<string, string> user_names { get; set; }

        public override string ToString()
        {
            // Joins the two values with a colon, e.g. "P" and "V" give "P:V". Null values format
            // as empty, so two unset values give ":".
            return string.Format("{0}:{1}", pdm_path, pdm_vault_name);
        }
    }
}
