/*
 * Upgrades a project held as a JObject across two version ranges by editing its JSON in place.
 * Each step gathers heat-exchanger entries from the top-level "HeatExchangers" array and from the
 * "HeatExchangers" array of every recovery system, then rewrites fields of each entry's nested
 * "HeatExchanger" object.
 */
using CyreLix;
using KGySoft.Serialization.Binary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Spire.Doc;
using Spire.Doc.Documents;
using System.Collections.Immutable;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace QuareTro
{
	public abstract partial class BaseDataManager
	{
		#region パッチ処理

		[ProjectPatcher(startVersion: "0.1.72.0", endVersion: "0.1.79.0")]
		protected void PatchFrom0_1_72_0To0_1_79_0(JObject projectJson)
		{
			var heatExchangerJsons = projectJson["HeatExchangers"].Concat(projectJson["RecoverySystems"].SelectMany(rs => rs["HeatExchangers"]));
			// Overwrites any existing value, so every entry ends with FrameAssemblyType 1.
			foreach (var heatExchangerJson in heatExchangerJsons)
				heatExchangerJson["HeatExchanger"]["FrameAssemblyType"] = 1;
		}

		[ProjectPatcher(startVersion: "0.1.79.0", endVersion: "0.1.80.0")]
		protected void PatchFrom0_1_79_0To0_1_80_0(JObject projectJson)
		{
			var heatExchangerJsons = projectJson["HeatExchangers"].Concat(projectJson["RecoverySystems"].SelectMany(rs => rs["HeatExchangers"]));
			foreach (var heatExchangerJson in heatExchangerJsons)
			{
				bool hasCoverPlates;
				// Either flag being true is enough: inlet true and outlet false still counts as
				// having cover plates.
				if ((bool)heatExchangerJson["HeatExchanger"]["HasInletSideCoverPlate"] || (bool)heatExchangerJson["HeatExchanger"]["HasOutletSideCoverPlate"])
					hasCoverPlates = true;
				else
					hasCoverPlates = false;

				// With cover plates, the plate stock code is copied; without them, an explicit
				// JSON null is written rather than leaving the property out.
				heatExchangerJson["HeatExchanger"]["CoverPlateStockCode"] = hasCoverPlates ? new JValue((string)heatExchangerJson["HeatExchanger"]["PlatesStockCode"]) : JValue.CreateNull();
			}
		}

		#endregion 
	}
}
