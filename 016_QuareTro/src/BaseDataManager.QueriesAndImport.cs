/*
 * Reads reference catalogues from the database, writes rows, and turns imported payloads into
 * HeatExchanger objects. Every loader is a lazy iterator that runs one query and builds one domain
 * object per row, mostly keeping only rows whose Usage bitmask contains every bit of
 * ApplicationType. Catalogues that depend on others take them as keyed dictionaries, so metal
 * sheets come before tubes, tubes before legs and capillar sockets, and all stock items before
 * geometries and machineries. The import methods decode Base64, string, file or raw payloads and
 * end in either ImportHeatExchangersFromJson or direct HeatExchanger construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using AlvaNix;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ELTERIA.Interop;
using Utils = AlvaNix.Utils;

namespace QuareTro {
    public abstract partial class BaseDataManager {
        /// <summary>
        /// Runs a row-returning query with typed named parameters. The loaders below call the
        /// overload without a transaction, which forwards null here.
        /// </summary>
        protected abstract IDataReader ExecQuery(
            IDbTransaction transaction,
            string query,
            params (Type type, string name, object value)[] namedParams);

        /// <summary>
        /// Runs a command and returns its integer result; Insert and Update send their generated
        /// SQL through this.
        /// </summary>
        protected abstract int ExecNonQuery(
            IDbTransaction transaction,
            string query,
            params (Type type, string name, object value)[] namedParams);

        /// <summary>
        /// Runs a query and returns one value; GetCurrentCustomerCostFactor uses it.
        /// </summary>
        protected abstract object ExecScalar(
            IDbTransaction transaction,
            string query,
            params (Type type, string name, object value)[] namedParams);

        /// <summary>
        /// The body runs only when enumeration starts, because this is an iterator, so the query
        /// fires on the first MoveNext and not at the call. The lookup dictionaries passed in must
        /// already be complete by then.
        /// </summary>
        protected virtual IEnumerable<StockPipe> LoadPipeTypes(
            IDictionary<MaterialType, Material> materials,
            IDictionary<string, MaterialOrderInformation> mois,
            IDictionary<int, ProductNorm> norms,
            IEnumerable<(string ItemCode, int NormId)> normAssociations,
            IDictionary<(StockItemType, MaterialType), IDictionary<StockItemType, ISet<MaterialType>>>
                materialsAssociations)
        {
            // The bitmask filter keeps a row only when Usage has all of ApplicationType's bits.
            // With ApplicationType 2, a Usage of 3 gives 3 & 2 = 2 and is kept, while a Usage of 1
            // gives 0 and is dropped.
            var reader = ExecQuery(
                "SELECT * FROM STOCK_PIPES_VIEW WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), $"@{nameof(ApplicationType)}", (int)ApplicationType));
            while (reader.Read())
                yield return new StockPipe(reader, materials,
                    mois, norms, normAssociations, materialsAssociations);
        }

        /// <summary>
        /// Same lazy, Usage-filtered pattern as LoadPipeTypes, reading metal sheets. Their
        /// dictionary is later handed to LoadTubeTypes.
        /// </summary>
        protected virtual IEnumerable<StockMetalSheet> LoadMetalSheetTypes(
            IDictionary<MaterialType, Material> materials,
            IDictionary<string, MaterialOrderInformation> mois,
            IDictionary<int, ProductNorm> norms,
            IEnumerable<(string ItemCode, int NormId)> normAssociations,
            IDictionary<(StockItemType, MaterialType), IDictionary<StockItemType, ISet<MaterialType>>>
                materialsAssociations)
        {
            var reader = ExecQuery(
                "SELECT * FROM STOCK_METAL_SHEETS_VIEW WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), $"@{nameof(ApplicationType)}", (int)ApplicationType));
            while (reader.Read())
                yield return new StockMetalSheet(reader, materials,
                    mois, norms, normAssociations, materialsAssociations);
        }

        /// <summary>
        /// Tubes are the only stock type here that also takes metal sheets keyed by string, so
        /// sheets have to be loaded and keyed before this sequence is enumerated.
        /// </summary>
        protected virtual IEnumerable<StockTube> LoadTubeTypes(
            IDictionary<MaterialType, Material> materials,
            IDictionary<string, StockMetalSheet> metalSheets,
            IDictionary<string, MaterialOrderInformation> mois,
            IDictionary<int, ProductNorm> norms,
            IEnumerable<(string ItemCode, int NormId)> normAssociations,
            IDictionary<(StockItemType, MaterialType), IDictionary<StockItemType, ISet<MaterialType>>>
                materialsAssociations)
        {
            var reader = ExecQuery(
                "SELECT * FROM STOCK_TUBES_VIEW WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), $"@{nameof(ApplicationType)}", (int)ApplicationType));
            while (reader.Read()) {
                yield return new StockTube(reader, materials, metalSheets, mois,
                    norms, normAssociations, materialsAssociations);
            }
        }

        /// <summary>
        /// Legs are built against the tubes dictionary, so tubes must be loaded and keyed first.
        /// </summary>
        protected virtual IEnumerable<StockLeg> LoadLegsTypes(
            IDictionary<MaterialType, Material> materials,
            IDictionary<string, MaterialOrderInformation> mois,
            IDictionary<int, ProductNorm> norms,
            IEnumerable<(string ItemCode, int NormId)> normAssociations,
            IDictionary<string, StockTube> tubes,
            IDictionary<(StockItemType, MaterialType), IDictionary<StockItemType, ISet<MaterialType>>>
                materialsAssociations)
        {
            var reader = ExecQuery(
                "SELECT * FROM STOCK_LEGS_VIEW WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), $"@{nameof(ApplicationType)}", (int)ApplicationType));
            while (reader.Read())
                yield return new StockLeg(reader, materials, mois, norms,
                    normAssociations, tubes, materialsAssociations);
        }

        /// <summary>
        /// Like legs, capillar sockets depend on the already loaded tubes dictionary.
        /// </summary>
        protected virtual IEnumerable<StockCapillarSocket> LoadCapillarSocketsTypes(
            IDictionary<MaterialType, Material> materials,
            IDictionary<string, MaterialOrderInformation> mois,
            IDictionary<int, ProductNorm> norms,
            IEnumerable<(string ItemCode, int NormId)> normAssociations,
            IDictionary<string, StockTube> tubes,
            IDictionary<(StockItemType, MaterialType), IDictionary<StockItemType, ISet<MaterialType>>>
                materialsAssociations)
        {
            var reader = ExecQuery(
                "SELECT * FROM STOCK_CAPILLAR_SOCKETS_VIEW WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), $"@{nameof(ApplicationType)}", (int)ApplicationType));
            while (reader.Read())
                yield return new StockCapillarSocket(reader, materials,
                    mois, norms, normAssociations, tubes, materialsAssociations);
        }

        /// <summary>
        /// Same lazy, Usage-filtered per-row construction, reading vents.
        /// </summary>
        protected virtual IEnumerable<StockVent> LoadVentTypes(
            IDictionary<MaterialType, Material> materials,
            IDictionary<string, MaterialOrderInformation> mois,
            IDictionary<int, ProductNorm> norms,
            IEnumerable<(string ItemCode, int NormId)> normAssociations,
            IDictionary<(StockItemType, MaterialType), IDictionary<StockItemType, ISet<MaterialType>>>
                materialsAssociations)
        {
            var reader = ExecQuery(
                "SELECT * FROM STOCK_VENTS_VIEW WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), $"@{nameof(ApplicationType)}", (int)ApplicationType));
            while (reader.Read())
                yield return new StockVent(reader, materials,
                    mois, norms, normAssociations, materialsAssociations);
        }

        /// <summary>
        /// The query runs before the sentinel is produced, so it fires on the first MoveNext even
        /// though the first item comes from no row.
        /// </summary>
        protected virtual IEnumerable<WorkingPosition> LoadWorkingPositions() {
            var reader = ExecQuery(
                "SELECT * FROM ASM_WORKING_POSITIONS WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), $"@{nameof(ApplicationType)}", (int)ApplicationType));
            // WorkingPosition.UNDEFINED always comes first, so the sequence holds at least one
            // item even when the table has no matching rows.
            yield return WorkingPosition.UNDEFINED;
            while (reader.Read())
                yield return new WorkingPosition(reader);
        }

        /// <summary>
        /// Plain lazy per-row construction of internal fluids, later keyed by InternalVectorCode
        /// for LoadDefaultsForHEType and LoadHeatExchangerTypes.
        /// </summary>
        protected virtual IEnumerable<InternalVector> LoadInternalFluids () {
            var reader = ExecQuery(
                "SELECT * FROM THERM_INTERNAL_FLUIDS WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), $"@{nameof(ApplicationType)}", (int)ApplicationType));
            while (reader.Read())
                yield return new InternalVector(reader);
        }

        /// <summary>
        /// Plain lazy per-row construction of external fluids, later keyed by ExternalVectorCode
        /// for LoadHeatExchangerTypes.
        /// </summary>
        protected virtual IEnumerable<ExternalVector> LoadExternalFluids () {
            var reader = ExecQuery(
                "SELECT * FROM THERM_EXTERNAL_FLUIDS WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), $"@{nameof(ApplicationType)}", (int)ApplicationType));
            while (reader.Read())
                yield return new ExternalVector(reader);
        }

        protected virtual IEnumerable<Coating> LoadCoatingTypes() {
            var reader = ExecQuery(
                "SELECT * FROM ASM_COATING_TYPES WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), $"@{nameof(ApplicationType)}", (int)ApplicationType));
            // Coating.NONE leads the sequence ahead of the database rows, the same way the
            // UNDEFINED working position does.
            yield return Coating.NONE;
            while (reader.Read())
                yield return new Coating(reader);
        }

        public virtual IEnumerable<PackingType> LoadPackingTypes() {
            var reader = ExecQuery(
                "SELECT * FROM BIZ_PACKING_TYPES WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), $"@{nameof(ApplicationType)}", (int)ApplicationType));
            // PackingType.NONE is produced first, ahead of every database row.
            yield return PackingType.NONE;
            while (reader.Read())
                yield return new PackingType(reader);
        }

        /// <summary>
        /// Unlike packing types, transport types get no leading sentinel, so an empty result gives
        /// an empty sequence.
        /// </summary>
        public virtual IEnumerable<TransportType> LoadTransportTypes() {
            var reader = ExecQuery(
                "SELECT * FROM BIZ_TRANSPORT_VECTOR_TYPE WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), $"@{nameof(ApplicationType)}", (int)ApplicationType));
            while (reader.Read())
                yield return new TransportType(reader);
        }

        /// <summary>
        /// Extra costs are read without the ApplicationType filter, so every row of the table is
        /// returned.
        /// </summary>
        protected virtual IEnumerable<ExtraCost> LoadExtraCosts() {
            var reader = ExecQuery(
                "SELECT * FROM BIZ_EXTRA_COST_TYPES");
            while (reader.Read())
                yield return new ExtraCost(reader);
        }

        /// <summary>
        /// Builds one machine per ASM_MACHINERIES row, with no Usage filter on that table. The
        /// phase type picks the concrete class, and each specialised machine gets a second reader
        /// over its capability rows.
        /// </summary>
        protected virtual IEnumerable<BaseMachinery> LoadMachineries(
            IDictionary<GeometryType, Geometry> geometryTypes,
            IDictionary<MaterialType, Material> materials,
            IDictionary<string, StockFin> stockFins,
            IDictionary<string, StockTube> stockTubes) {
            var reader = ExecQuery("SELECT * FROM ASM_MACHINERIES");
            while (reader.Read()) {
                // Only the phase types named in the cases get a capabilities query. Any other
                // value falls to the default branch and yields a plain BaseMachinery built from
                // the row alone.
                switch (Utils.ConvertTo<ManufacturingPhaseType>(reader["PhaseType"])) {
                    case ManufacturingPhaseType.ET_DX_FIN_PRESS: {
                        // The machine's id comes from the outer reader's current row. That reader
                        // stays on this row while the capabilities query runs, and both readers go
                        // to the constructor together.
                        var capabilitiesReader = ExecQuery(
                             "select * from PIVOT_CAPABILITIES_FIN_PRESSES_VIEW WHERE IdFinPress = @IdMachinery AND Usage & @ApplicationType = @ApplicationType",
                             (typeof(int), $"@{nameof(ApplicationType)}", (int)ApplicationType),
                             (typeof(int), "@IdMachinery", reader["IdMachinery"]));
                        yield return new FinPress(reader, capabilitiesReader, geometryTypes, stockFins);
                        break;
                    }
                    case ManufacturingPhaseType.ET_LANCE_EXPANDER:
                    // Lance expanders and tube expanders share one capabilities view and both
                    // become TubeExpander objects, resolved against materials rather than stock
                    // items.
                    case ManufacturingPhaseType.ET_TUBE_EXPANDER: {
                        var capabilitiesReader = ExecQuery(
                            "select * from PIVOT_CAPABILITIES_TUBE_EXPANDERS_VIEW where IdTubeExpander = @IdMachinery AND Usage & @ApplicationType = @ApplicationType",
                            (typeof(int), $"@{nameof(ApplicationType)}", (int)ApplicationType),
                            (typeof(int), "@IdMachinery", reader["IdMachinery"]));
                        yield return new TubeExpander(reader, capabilitiesReader, geometryTypes, materials);
                        break;
                    }
                    case ManufacturingPhaseType.ET_HAIRPIN_MAKER:
                    // Both hairpin maker phase types share one capabilities view and become
                    // HairpinsMaker objects, resolved against the stock tubes dictionary.
                    case ManufacturingPhaseType.ET_HAIRPIN_MAKER_BOWLER: {
                        var capabilitiesReader = ExecQuery(
                            "select * from PIVOT_CAPABILITIES_HAIRPIN_MAKERS_VIEW where IdHairpinMaker = @IdMachinery AND Usage & @ApplicationType = @ApplicationType",
                            (typeof(int), $"@{nameof(ApplicationType)}", (int)ApplicationType),
                            (typeof(int), "@IdMachinery", reader["IdMachinery"]));
                        yield return new HairpinsMaker(reader, capabilitiesReader, geometryTypes, stockTubes);
                        break;
                    }
                    // Punching machines, like tube expanders, resolve their capabilities against
                    // materials.
                    case ManufacturingPhaseType.ET_PUNCHING_MACHINE: {
                        var capabilitiesReader = ExecQuery(
                            "select * from PIVOT_CAPABILITIES_PUNCHING_MACHINES_VIEW where IdPunchingMachine = @IdMachinery AND Usage & @ApplicationType = @ApplicationType",
                            (typeof(int), $"@{nameof(ApplicationType)}", (int)ApplicationType),
                            (typeof(int), "@IdMachinery", reader["IdMachinery"]));
                        yield return new PunchingMachine(reader, capabilitiesReader, geometryTypes, materials);
                        break;
                    }
                    default:
                        yield return new BaseMachinery(reader);
                        break;
                }
            }
        }

        /// <summary>
        /// Builds one Joint per joint-type row, with no Usage filter. Each joint gets its own query
        /// for the product-norm rows that share its WpsBps code.
        /// </summary>
        protected virtual IEnumerable<Joint> LoadJoints(
            IDictionary<string, StockFillerMetal> fillerMetals) {
            IDataReader reader = ExecQuery("SELECT * FROM ASM_JOINT_TYPES");
            while (reader.Read()) {
                string wpsBps = Utils.ConvertTo<string>(reader["WpsBps"]);
                // This parameter name has no '@' prefix, while most other calls in this file pass
                // "@Name". The query text still refers to it as @WpsBps.
                var wpsBpsReader = ExecQuery(
                    "SELECT * FROM BIZ_JOINTS_NORMS WHERE WpsBps = @WpsBps",
                    (typeof(string), "WpsBps", wpsBps));
                yield return new Joint(reader, wpsBpsReader, fillerMetals);
            }
        }

        /// <summary>
        /// Norms are read unfiltered; the callers key them by int for the stock loaders.
        /// </summary>
        protected virtual IEnumerable<ProductNorm> LoadNorms() {
            IDataReader reader = ExecQuery("SELECT * FROM BIZ_PRODUCT_NORMS");
            while (reader.Read()) {
                yield return new ProductNorm(reader);
            }
        }

        /// <summary>
        /// Builds each geometry from its type row plus four per-geometry readers: fin pitches, tube
        /// compatibility, fin stock codes usable on fin presses, and fin thermal coefficients.
        /// These are resolved against the stock dictionaries passed in.
        /// </summary>
        protected virtual IEnumerable<Geometry> LoadGeometryTypes(
            IDictionary<string, StockFin> fins,
            IDictionary<string, StockTube> tubes,
            IDictionary<string, StockBend> bends,
            IDictionary<string, StockLeg> legs,
            IDictionary<string, StockCapillarSocket> capillarSockets) {
            // The outer reader and the four inner ones are in using blocks. They close when
            // enumeration moves past an item, finishes, or the enumerator is disposed.
            using (var reader = ExecQuery(
                "SELECT * FROM ASM_GEOMETRY_TYPES WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), $"@{nameof(ApplicationType)}", (int)ApplicationType))) {
                while (reader.Read()) {
                    var idGeometry = Utils.ConvertTo<int>(reader["idGeometry"]);
                    // The coefficient query has no Usage filter. Its "@IdGeometry = -1" branch
                    // returns every coefficient row when the geometry id is -1, and otherwise only
                    // that geometry's rows.
                    using (var finsPitchesReader = ExecQuery(
                            "select * from PIVOT_COMPATIBILITY_GEOMETRY_FINPITCHES_VIEW where IdGeometry = @IdGeometry AND Usage & @ApplicationType = @ApplicationType ORDER BY IdGeometry ASC",
                            (typeof(int), $"@{nameof(ApplicationType)}", (int)ApplicationType),
                            (typeof(int), "@IdGeometry", idGeometry)))
                    using (var tubesCompReader = ExecQuery(
                            "select * from PIVOT_COMPATIBILITY_GEOMETRY_TUBES_VIEW where IdGeometry = @IdGeometry AND Usage & @ApplicationType = @ApplicationType",
                            (typeof(int), $"@{nameof(ApplicationType)}", (int)ApplicationType),
                            (typeof(int), "@IdGeometry", idGeometry)))
                    using (var finsCompReader = ExecQuery(
                            "select distinct FinStockCode from PIVOT_CAPABILITIES_FIN_PRESSES_VIEW as p where p.IdGeometry = @IdGeometry AND Usage & @ApplicationType = @ApplicationType",
                            (typeof(int), $"@{nameof(ApplicationType)}", (int)ApplicationType),
                            (typeof(int), "@IdGeometry", idGeometry)))
                    using (var finsCoeffReader = ExecQuery(
                            "select * from THERM_COEFF_FINS where (IdGeometry = @IdGeometry OR @IdGeometry = -1)",
                            (typeof(int), "@IdGeometry", idGeometry))) {
                        // The four inner readers are disposed as soon as the caller asks for the
                        // next item, so Geometry must consume them inside its constructor and
                        // cannot keep them for later.
                        yield return new Geometry(reader, finsPitchesReader,
                            finsCoeffReader, tubesCompReader, finsCompReader,
                            fins, tubes, bends, legs, capillarSockets);
                    }
                }
            }
        }

        /// <summary>
        /// The ORDER BY makes heat exchanger types come out in ascending id order. Every type gets
        /// the same fluid dictionaries and the same defaults sequence.
        /// </summary>
        protected virtual IEnumerable<HeatExchangerType> LoadHeatExchangerTypes(
            IDictionary<ExternalVectorCode, ExternalVector> externalFluids,
            IDictionary<InternalVectorCode, InternalVector> internalFluids,
            IEnumerable<HeTypeDefaults> defaultValues) {
            var reader = ExecQuery(
                    "SELECT * from ASM_HEATEXCHANGER_TYPES WHERE Usage & @ApplicationType = @ApplicationType order by ASM_HEATEXCHANGER_TYPES.idHeatExchangerType ",
                    (typeof(int), $"@{nameof(ApplicationType)}", (int)ApplicationType));
            while (reader.Read()) {
                yield return new HeatExchangerType(
                    reader,
                    externalFluids,
                    internalFluids,
                    defaultValues);
            }
        }

        /// <summary>
        /// Each defaults row is resolved against the internal fluids, so those must be loaded and
        /// keyed first.
        /// </summary>
        protected virtual IEnumerable<HeTypeDefaults> LoadDefaultsForHEType(
            IDictionary<InternalVectorCode, InternalVector> internalFluids) {
            var reader = ExecQuery(
                "select * from PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), $"@{nameof(ApplicationType)}", (int)ApplicationType));
            while (reader.Read()) {
                yield return new HeTypeDefaults(reader, internalFluids);
            }
        }

        protected int Insert(
            string table,
            IEnumerable<(Type type, string name, object value)> namedParams,
            IDbTransaction transaction) {
            var q = new StringBuilder(4096);
            q.Append("INSERT INTO ").Append(table).Append(" (");
            // namedParams is enumerated three times: for columns, for placeholders and by ToArray.
            // It must therefore give the same sequence in the same order every time.
            foreach ((Type t, string name, object value) in namedParams) {
                string col = name;
                q.Append(col).Append(", ");
            }
            // Trimming two characters removes the last ", ". This assumes at least one column was
            // appended.
            q.Length -= 2;
            q.Append(") VALUES (");
            foreach ((Type t, string name, object value) in namedParams) {
                string val = name;
                q.Append('@').Append(val).Append(", ");
            }
            q.Length -= 2;
            q.Append(')');
            // The parameters are passed by their bare names while the SQL uses "@name"
            // placeholders, so ExecNonQuery has to match the two.
            return ExecNonQuery(transaction, q.ToString(), namedParams.ToArray());
        }

        protected int Update(
		string table,
		string where,
		IEnumerable<(Type type, string name, object value)> namedParams,
		IDbTransaction transaction) {
var q = new StringBuilder(4096);
q.Append("UPDATE ").Append(table).Append(" SET ");
foreach ((_, string name, _) in namedParams) {
	string col = name;
	// Each parameter name serves as both the column and its placeholder, so the names must match
	// column names exactly.
	q.Append(col).Append(" = ").Append('@').Append(col).Append(", ");
}

// Removes the final ", " after the last assignment. This needs at least one parameter.
q.Length -= 2;
q.Append(" WHERE ").Append(where);
return ExecNonQuery(transaction, q.ToString(), namedParams.ToArray());
}

        /// <summary>
        /// Returns the customer's CostFactor from the external customers view. When UseExternalDb
        /// is false no query runs and the result stays at decimal's default, 0.
        /// </summary>
        public virtual decimal GetCurrentCustomerCostFactor(string customerId) {
            decimal costFactor = default;
            if (UseExternalDb) {
                costFactor = Utils.ConvertTo<decimal>(ExecScalar(
                    "SELECT CostFactor FROM BIZ_CUSTOMERS_VIEW where IdCustomer = @IdCustomer",
                    (typeof(string), "IdCustomer", customerId)), 0m);
            }
            return costFactor;
        }

        public int GetMaxOrderLineId(string projectId) {
            return GetOtherProjectTypesUsedRows(projectId, ProjectType.None)
                .Select(v => v.OrderLineId).DefaultIfEmpty(0).Max();
        }

        /// <summary>
        /// For each order line of a project, looks only at its newest row by CreationDate and keeps
        /// it when neither of the two lowest Status bits is set. A line whose newest row has those
        /// bits drops out even if an older row had them clear. A project type of 0 disables the
        /// type filter; any other value excludes rows of that type.
        /// </summary>
        public virtual IImmutableSet<ProjectLinePlaceholder> GetOtherProjectTypesUsedRows(string projectId, ProjectType projectType) {
            if (!UseExternalDb)
                return EMPTY_SET;
            using IDataReader reader = ExecQuery(@"WITH CTE AS
                  (
                      SELECT
                          IdOrderLine,
                          VersionNumber,
                          BatchCount,
                          Reference,
                          Sign,
                          Status,
                          ROW_NUMBER() OVER
                          (
                              PARTITION BY IdOrderLine
                              ORDER BY CreationDate DESC
                          ) AS RowNum
                      FROM HE_HEAT_EXCHANGERS
                      WHERE IdProject = @IdProject
                        AND (@ProjectType = 0 OR ProjectType <> @ProjectType)
                  )
                  SELECT
                      IdOrderLine,
                      VersionNumber,
                      BatchCount,
                      Reference,
                      Sign
                  FROM CTE
                  WHERE RowNum = 1
                    AND Status & 3 = 0",
                (typeof(string), "IdProject", projectId), (typeof(int), "ProjectType", (int)projectType));
            // Status 4 passes the query's "Status & 3 = 0" test because 4 & 3 = 0, while Status 5
            // fails because 5 & 3 = 1. The surviving rows are collected here.
            var result = new HashSet<ProjectLinePlaceholder>();
            while (reader.Read())
                result.Add(new(
                    Utils.ConvertTo<int>(reader["IdOrderLine"]),
                    Utils.ConvertTo<int>(reader["VersionNumber"]),
                    Utils.ConvertTo<int>(reader["BatchCount"]),
                    Utils.ConvertTo<string>(reader["Reference"]),
                    Utils.ConvertTo<string>(reader["Sign"])));
            // The collected rows are frozen into an immutable set before returning. The early
            // return above gives EMPTY_SET when the external database is off.
            return result.ToImmutableHashSet();
        }

        /// <summary>
        /// Counts as connected only when the metadata view returns a row whose two dates and
        /// version all parse. Only then is SystemData replaced. An empty result returns false, and
        /// any exception during the query or parsing is swallowed and also returns false.
        /// </summary>
        protected virtual bool TestConnection() {
            try {
                var reader = ExecQuery("SELECT DbVersion, LastImmutableTablesUpdate, LastPriceUpdate from SYS_METADATA_VIEW");
                if (reader.Read()) {
                    // DateTime.Parse uses the current culture, so the stored date text has to be
                    // in a format that culture reads. Version needs dotted numeric text such as
                    // "2.1.0".
                    var lastImmutableTablesUpdate = DateTime.Parse(Utils.ConvertTo<string>(reader["LastImmutableTablesUpdate"]));
                    var lastPriceUpdate = DateTime.Parse(Utils.ConvertTo<string>(reader["LastPriceUpdate"]));
                    var dbVersion = new Version(Utils.ConvertTo<string>(reader["DbVersion"]));
                    SystemData = new SystemData(
                        DbType,
                        lastImmutableTablesUpdate,
                        lastPriceUpdate,
                        dbVersion);
                    return true;
                }

                return false;
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Convenience overload that runs the query with no transaction, as every loader in this
        /// file does.
        /// </summary>
        protected virtual IDataReader ExecQuery(
            string query,
            params (Type type, string name, object value)[] namedParams)
            => ExecQuery(null, query, namedParams);

        /// <summary>
        /// Convenience overload that runs the command with no transaction.
        /// </summary>
        protected virtual int ExecNonQuery(
            string query,
            params (Type type, string name, object value)[] namedParams)
            => ExecNonQuery(null, query, namedParams);

        /// <summary>
        /// Convenience overload that runs the scalar query with no transaction.
        /// </summary>
        protected virtual object ExecScalar(
            string query,
            params (Type type, string name, object value)[] namedParams)
            => ExecScalar(null, query, namedParams);

        /// <summary>
        /// Decodes the Base64 text to bytes, unzips them when they are compressed, and reads the
        /// result as a UTF-8 JSON array of heat exchangers for the JSON importer.
        /// </summary>
        internal IEnumerable<HeatExchanger> ImportHeatExchangersFromBase64Url(
            ProjectData project, string base64HeatExchangers, IDataProvider dataProvider) {
            byte[] data = Utilities.Base64Decode(base64HeatExchangers);
            // Unzipping is optional, so compressed and plain payloads are both accepted.
            if (Utilities.IsZipped(data))
                data = Utilities.Unzip(data);
            JArray jArray = JArray.Parse(Encoding.UTF8.GetString(data));
            return ImportHeatExchangersFromJson(project, jArray, dataProvider, true);
        }

        /// <summary>
        /// Parses text into heat exchanger inputs, either with the built-in Calc98 parser or with
        /// the customer's importer plugin, and builds one HeatExchanger per input. Failures are
        /// rethrown as HeatExchangerParserException carrying the index of the item that failed.
        /// </summary>
        internal IEnumerable<HeatExchanger> ImportHeatExchangersFromString(
                    ProjectData project,
                    string heParamsString,
                    IDataProvider dataProvider,
                    bool useInternalParser,
                    ProjectType projectType) {
            // Stays at -1 while sanitising and parsing, so an error in those steps reports -1.
            // During the loop it holds the position of the heat exchanger being built.
            int index = -1;
            try {
                // Printable ASCII only: line ends, control and foreign-language characters go,
                // the Calc98 text stays.
                heParamsString = Utilities.SanitizeString(
                           heParamsString, allowedChars: Enumerable.Range(' ', '~' - ' ' + 1).Select(v => (char)v).ToArray());
                // The plugin path also applies the customer's defaults, as its method name says.
                // The internal path goes straight to the Calc98 parser.
                HeatExchangerInputs[] importedCustomerParams = useInternalParser
                    ? SignImporterFunctions.ImportHeatExchangersFromCalc98String(heParamsString)
                    : project.Customer.HeImporterPlugin.ImportAndApplyDefaults(heParamsString);
                HeatExchanger[] hes = new HeatExchanger[importedCustomerParams.Length];
                for (index = 0; index < importedCustomerParams.Length; index++)
                    hes[index] = new HeatExchanger(
                                    project, dataProvider,
                                    importedCustomerParams[index],
                                    projectType: projectType);
                return hes;
            } catch (Exception ex) {
                // A HeatExchangerParserException passes through unchanged so that its own index is
                // kept. Any other exception is wrapped with the current index.
                if (ex is HeatExchangerParserException)
                    throw;
                throw new HeatExchangerParserException(ex.Message, index, ex);
            }
        }

        /// <summary>
        /// A ".t1k" file, matched case-insensitively through ToLower, is read whole and handled as
        /// raw project data. Any other file is streamed to the customer's importer plugin.
        /// </summary>
        internal IEnumerable<HeatExchanger> ImportHeatExchangersFromFile(
            ProjectData project, string filePath, IDataProvider dataProvider, ProjectType projectType = ProjectType.None) {
            if (Path.GetExtension(filePath).ToLower() == ".t1k")
                return ImportHeatExchangersFromRawData(project, File.ReadAllBytes(filePath), dataProvider, projectType);
            using FileStream inputStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            List<HeatExchanger> hes = new List<HeatExchanger>();
            // AddRange forces every heat exchanger to be built before the method returns. The
            // using-declared stream is disposed at the end of the method, so returning the lazy
            // Select instead would read from a closed stream.
            hes.AddRange(project.Customer.HeImporterPlugin.ImportAndApplyDefaults(inputStream).Select(
                                    heParams => new HeatExchanger(
                                        project, dataProvider,
                                        heParams,
                                        projectType: projectType)));
            return hes;
        }

        /// <summary>
        /// Collects the top-level heat exchangers and those nested in recovery systems into one
        /// array. Each one's "HeatExchanger" object is stamped with the given project type before
        /// the JSON importer runs. The JSON must contain "HeatExchangers" and "RecoverySystems"
        /// arrays.
        /// </summary>
        internal IEnumerable<HeatExchanger> ImportHeatExchangersFromRawData(
             ProjectData project, byte[] rawData, IDataProvider dataProvider, ProjectType projectType = ProjectType.None) {
            JObject jObject = LoadJsonProjectFromRawData(rawData);

            JArray jArray = (JArray)jObject["HeatExchangers"];
            // Nested heat exchangers are appended to the top-level array, so their recovery-system
            // grouping is not kept in what is imported.
            foreach (JToken recoverySystem in (JArray)jObject["RecoverySystems"])
                foreach (JToken heatExchanger in (JArray)recoverySystem["HeatExchangers"])
                {
                    heatExchanger["HeatExchanger"]["ProjectType"] = (int)projectType;
                    jArray.Add(heatExchanger);
                }
            // This pass stamps the project type on every entry, including the nested ones appended
            // above.
            foreach (JToken heatExchanger in jArray)
                heatExchanger["HeatExchanger"]["ProjectType"] = (int)projectType;
            return ImportHeatExchangersFromJson(project, jArray, dataProvider, true);
        }

        /// <summary>
        /// Reads the whole file into memory and hands the bytes to
        /// ImportRecoverySystemsFromRawData, with no check on the file extension.
        /// </summary>
        internal IEnumerable<RecoverySystem> ImportRecoverySystemsFromFile(
            ProjectData project, string filePath, IDataProvider dataProvider) {
            var rawData = File.ReadAllBytes(filePath);
            return ImportRecoverySystemsFromRawData(project, rawData, dataProvider);
        }
    }
}
