using Newtonsoft.Json.Linq;
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace QuareTro
{
    public abstract partial class BaseDataManager
    {
        [ProjectPatcher("0.3.18.0", "0.4.0.3")]
        protected void PatchFrom0_3_18_0To0_4_0_3(JObject projectJson)
        {
            // Heat exchangers nested in each recovery system are flattened and joined with the
            // top-level ones, so both kinds receive the same defaults.
            var rss = projectJson["RecoverySystems"].SelectMany(rs => rs["HeatExchangers"]);
            var hxs = projectJson["HeatExchangers"].Concat(rss);

            foreach (var hx in hxs)
            {
                // Each assignment overwrites any tolerance already present, not just missing ones.
                hx["HeatExchanger"]["CapacityTolerance"] = new JValue(0.05);
                hx["HeatExchanger"]["TemperatureTolerance"] = new JValue(0.35);
            }
        }

        private static readonly IImmutableSet<ProjectLinePlaceholder> EMPTY_SET =
            ImmutableHashSet<ProjectLinePlaceholder>.Empty;

        /// <summary>
        /// The folder name ends with a separator, so the paths below can append file names by plain
        /// string concatenation.
        /// </summary>
        private static readonly string ELTERIA_TEMP_PATH =
            Path.Combine(Path.GetTempPath() + "\\", "9222B68E-D2B0-4A80-A6FC-3EC016F8E267\\");

        private static readonly string DB_CACHE_PATH = ELTERIA_TEMP_PATH + "db.cache";

        private static readonly string CURRENCIES_CACHE_PATH = ELTERIA_TEMP_PATH + "currencies.cache";

        private static readonly string IMPORTER_PLUGINS_FOLDER = "ImporterPlugins";

        /// <summary>
        /// CodeBase is a URI, so its path is unescaped to turn escaped characters such as %20 back
        /// into real ones before taking the directory.
        /// </summary>
        private static readonly string EXE_LOCATION =
            Path.GetDirectoryName(
                Uri.UnescapeDataString(new UriBuilder(Assembly.GetExecutingAssembly().CodeBase).Path));

        public static readonly string LAST_PROJECT_AUTO_SAVE_PATH = ELTERIA_TEMP_PATH + "LastProjectAutoSave.t1k";

        /// <summary>
        /// Debug mode defaults to on when a debugger is attached at the time the type is
        /// initialized.
        /// </summary>
        private static bool defaultEnableDebugMode = Debugger.IsAttached;
    }
}
