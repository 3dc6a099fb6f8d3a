/*
 * Builds the exchanger's sign string from its materials, geometry, distributors and header
 * connections, derives sizing figures such as inner volume, stacked sections and minimum overall
 * length, and writes solver output back into the model. ComputeSign counts inlets, outlets and
 * distributors into dictionaries, formats each group, and appends those groups after the material
 * and dimension part. GenerateCircuit packs geometry, type and working position into DBMDAO
 * structures and stores the resulting CircuitData. SetSolverResultData applies a SolverResults,
 * rebuilding headers and gas circuits from the first existing entry unless manual selection is on,
 * then optimizes capillaries. CopySolverResultsFrom instead takes the same kind of results from
 * another exchanger.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using AlvaNix;
using Renneren;

namespace QuareTro
{
    public partial class HeatExchanger : ObservableObject
    {
        #region Sign and Order Code

        /// <summary>
        /// Assembles Sign in this order: materials, geometry and type, then rows, tubes, length and
        /// fin pitch, then circuits, inlets and outlets, with a space between parts.
        /// </summary>
        public void ComputeSign()
        {
            // An unvalidated exchanger gets an empty sign rather than a partial one.
            if (!IsValidated)
            {
                Sign = "";
                return;
            }

            StringBuilder circStr = new StringBuilder(64), inletStr = new StringBuilder(64), outletStr = new StringBuilder(64), finStr = new StringBuilder(128);

            // Key is the distributor; value is (capillary holes of that distributor, number of
            // circuits using it).
            Dictionary<StockDistributor, (int, int)> distribCount = new Dictionary<StockDistributor, (int, int)>();
            // Connections without an end fitting are grouped by header pipe and norm, those with
            // one by header, end and norm, so identical connections collapse into one "NxOD"
            // entry.
            Dictionary<(StockPipe, ProductNorm), int> inletHeaderCount = new Dictionary<(StockPipe, ProductNorm), int>();
            Dictionary<(StockPipe, ProductNorm), int> outletHeaderCount = new Dictionary<(StockPipe, ProductNorm), int>();
            Dictionary<(StockPipe, StockConnectionEnd, ProductNorm), int> inletOnHeaderCount = new Dictionary<(StockPipe, StockConnectionEnd, ProductNorm), int>();
            Dictionary<(StockPipe, StockConnectionEnd, ProductNorm), int> outletOnHeaderCount = new Dictionary<(StockPipe, StockConnectionEnd, ProductNorm), int>();
            var designCode = NormsData.DesignCode;

            // Each inlet adds one to exactly one of the two inlet dictionaries, chosen by whether
            // its connection has an end fitting.
            foreach (var v in InletsData)
            {
                var pair = v.ConnectionData.Connection;
                var header = pair.Item;

                if (v.ConnectionData.HasConnectionEnd)
                {
                    var connectionEnd = v.ConnectionData.ConnectionEnd.Item;
                    var norm = v.ConnectionData.ConnectionEndNorm;
                    if (!inletOnHeaderCount.ContainsKey((header, connectionEnd, norm))) inletOnHeaderCount[(header, connectionEnd, norm)] = 1;
                    else inletOnHeaderCount[(header, connectionEnd, norm)]++;
                }
                else
                {
                    var norm = v.Norm;
                    if (!inletHeaderCount.ContainsKey((header, norm))) inletHeaderCount[(header, norm)] = 1;
                    else inletHeaderCount[(header, norm)]++;
                }
            }

            foreach (var v in OutletsData)
            {
                var pair = v.ConnectionData.Connection;
                var header = pair.Item;

                if (v.ConnectionData.HasConnectionEnd)
                {
                    var connectionEnd = v.ConnectionData.ConnectionEnd.Item;
                    var norm = v.ConnectionData.ConnectionEndNorm;
                    if (!outletOnHeaderCount.ContainsKey((header, connectionEnd, norm))) outletOnHeaderCount[(header, connectionEnd, norm)] = 1;
                    else outletOnHeaderCount[(header, connectionEnd, norm)]++;
                }
                else
                {
                    var norm = v.Norm;
                    if (!outletHeaderCount.ContainsKey((header, norm))) outletHeaderCount[(header, norm)] = 1;
                    else outletHeaderCount[(header, norm)]++;
                }
            }

            foreach (var v in GasCircuitsData)
            {
                // First use seeds a count of 0 that is then incremented, so a distributor shared
                // by three circuits ends as (holes, 3).
                if (!distribCount.ContainsKey(v.Distributor1.Item))
                    distribCount[v.Distributor1.Item] = (v.Distributor1.Item.CapillarHolesCount, 0);
                var value = distribCount[v.Distributor1.Item];
                distribCount[v.Distributor1.Item] = (v.Distributor1.Item.CapillarHolesCount, value.Item2 + 1);

                // The second distributor is counted only for circuits with two distributors.
                if (v.DistributorsCount == 2)
                {
                    if (!distribCount.ContainsKey(v.Distributor2.Item))
                        distribCount[v.Distributor2.Item] = (v.Distributor2.Item.CapillarHolesCount, 0);
                    var value2 = distribCount[v.Distributor2.Item];
                    distribCount[v.Distributor2.Item] = (v.Distributor2.Item.CapillarHolesCount, value2.Item2 + 1);
                }
            }

            // Example: distributor A (6 holes) used twice and B (4 holes) once give "2x6,1x4,",
            // and the trailing comma becomes 'C': "2x6,1x4C". Without distributors the plain count
            // is used, e.g. "12C". Group order follows dictionary enumeration.
            if (distribCount.Count > 0)
            {
                foreach (var kvp in distribCount)
                {
                    var v = kvp.Value;
                    circStr.Append(v.Item2).Append('x').Append(v.Item1).Append(',');
                }
                circStr[circStr.Length - 1] = 'C';
            }
            else
            {
                circStr.Append(CircuitsCount).Append('C');
            }

            // Groups are appended with no separator, e.g. two inlets on a 42.4 mm header give
            // "2x42.4mm". ASME norms switch to the inch OD followed by a double quote.
            if (InletsCount > 0)
            {
                foreach (var kvp in inletHeaderCount)
                {
                    inletStr.Append(kvp.Value).Append('x');
                    if (NormsData.IsAsme)
                    {
                        inletStr.Append(kvp.Key.Item1.ODInch).Append('"');
                    }
                    else
                    {
                        inletStr.Append(kvp.Key.Item1.OD).Append("mm");
                    }
                }

                foreach (var kvp in inletOnHeaderCount)
                {
                    // For IS_PIPE_OD ends the header pipe's OD is shown instead of the end's own
                    // OD.
                    var isPipeOd = kvp.Key.Item2.Type == ConnectionEndType.IS_PIPE_OD;
                    inletStr.Append(kvp.Value).Append('x').Append(Utilities.FormatODWithUOM(kvp.Key.Item2.Type, kvp.Key.Item2.Group, designCode, kvp.Key.Item3, isPipeOd ? kvp.Key.Item1.OD : kvp.Key.Item2.OD));
                }

                // The largest connection count over all inlets; a value above 1 adds a multiplier
                // such as "(x2)".
                int connectionCountInlet = this.InletsData.Max((v) => v.ConnectionData.Count);
                if (connectionCountInlet > 1) inletStr.Append("(x").Append(connectionCountInlet).Append(')');

                // Separates inlets from outlets; the outlet part gets its trailing space at the
                // end of the method.
                inletStr.Append(' ');
            }

            if (OutletsCount > 0)
            {
                foreach (var kvp in outletHeaderCount)
                {
                    outletStr.Append(kvp.Value).Append('x');
                    if (NormsData.IsAsme)
                    {
                        outletStr.Append(kvp.Key.Item1.ODInch).Append('"');
                    }
                    else
                    {
                        outletStr.Append(kvp.Key.Item1.OD).Append("mm");
                    }
                }

                foreach (var kvp in outletOnHeaderCount)
                {
                    var isPipeOd = kvp.Key.Item2.Type == ConnectionEndType.IS_PIPE_OD;
                    outletStr.Append(kvp.Value).Append('x').Append(Utilities.FormatODWithUOM(kvp.Key.Item2.Type, kvp.Key.Item2.Group, designCode, kvp.Key.Item3, isPipeOd ? kvp.Key.Item1.OD : kvp.Key.Item2.OD));
                }

                int connectionCountOutlet = this.OutletsData.Max((v) => v.ConnectionData.Count);
                if (connectionCountOutlet > 1) outletStr.Append("(x").Append(connectionCountOutlet).Append(')');
            }

            // Materials are written with dashes removed and joined by '-'; the fin material is
            // left out for bare tubes.
            finStr.Append(TubesData.Tube.Material.ToString().Replace("-", "")).Append('-');

            if (!FinsData.HasBareTubes)
                finStr.Append(FinsData.Fin.Material.ToString().Replace("-", "")).Append('-');

            finStr.Append(FrameData.Shoulders.Material.ToString().Replace("-", "")).Append(' ');

            // Bare-tube units get "L " between geometry and type.
            finStr.Append(Geometry).Append(FinsData.HasBareTubes ? "L " : "").Append(Type);
            // For type P with circuit data, appends H for high-efficiency or S circuitation, then
            // '-' and S for supply or supply first section, E for exhaust; other purposes leave
            // the '-' at the end.
            if (Type.Code == HeatExchangerCode.P && CircuitData != null)
            {
                if (CircuitData.IsHighEfficiencyCircuitation)
                    finStr.Append('H');
                else
                    finStr.Append('S');
                finStr.Append('-');
                if (Purpose == OperationalPurpose.Supply || Purpose == OperationalPurpose.SupplyFirstSection)
                    finStr.Append('S');
                else if (Purpose == OperationalPurpose.Exhaust)
                    finStr.Append('E');
            }

            finStr.Append(' ');
            // Example: 4 rows, 24 tubes per row and a finned length of 1200.4 give "4R-24T-1200A".
            // Math.Round rounds halves to even, so 1200.5 also becomes 1200.
            finStr.Append(RowsCount).Append("R-");
            finStr.Append(TubesPerRowCount).Append("T-");
            finStr.Append(Math.Round(FinnedLength)).Append("A");

            // The fin pitch suffix is added only when fins exist.
            if (!FinsData.HasBareTubes)
                finStr.Append('-').Append(FinsData.FinPitch).Append("pa");

            finStr.Append(' ');
            finStr.Append(circStr).Append(' ');
            finStr.Append(inletStr);
            finStr.Append(outletStr).Append(' ');

            Sign = finStr.ToString();
        }

        #endregion Sign and Order Code

        #region Geom dependent properties

        public double GetInnerVolume()
        {
            // capilNb totals the capillary holes of both distributors of each gas circuit; a
            // missing distributor counts as 0.
            var capilNb = 0;
            var hdrVolume = 0d;
            foreach (HeaderData val in HeadersData)
            {
                hdrVolume += val.GetInnerVolume();
            }
            foreach (GasCircuitData val2 in GasCircuitsData)
            {
                capilNb += val2.Distributor1.Item?.CapillarHolesCount ?? 0;
                capilNb += val2.Distributor2.Item?.CapillarHolesCount ?? 0;
                hdrVolume += val2.GetInnerVolume();
            }
            // Total is header volumes plus gas circuit volumes plus tube volume for all RowsCount
            // × TubesPerRowCount tubes, which the tube data computes from circuit count, capillary
            // holes and finned length.
            return hdrVolume + TubesData.GetInnerVolume(TubesPerRowCount * RowsCount, CircuitsCount, capilNb, FinnedLength);
        }

        public int GetStackedSectionsCount()
        {
            // A missing leg-to-header joint is treated as JointTechnology.NONE.
            JointTechnology legJointTech = TubesData.LegHeaderJoint == null ? JointTechnology.NONE : TubesData.LegHeaderJoint.Technology;
            int stackedSectionsCount = FrameRules.GetStackedSectionsCount(Type.Group, legJointTech, GasCircuitsCount, InletsCount, OutletsCount);
            // The rule value is capped by what can be split: without distributors, the larger of
            // inlet or outlet count; otherwise the gas circuit count. E.g. rule 3, 2 inlets and 1
            // outlet give 2.
            if (!Type.HasDistributors)
            {
                return Math.Min(stackedSectionsCount, Math.Max(InletsCount, OutletsCount));
            }
            return Math.Min(stackedSectionsCount, GasCircuitsCount);
        }

        public double GetMinOverallHeight()
        {
            return FrameRules.GetOverallHeight(FinnedHeight, FrameData.TopFolderLength, FrameData.BottomFolderLength);
        }

        public double GetMinOverallLength()
        {
            // Both distributors of every circuit are considered and nulls dropped; a null result
            // means no distributors, so an OD of 0 is used.
            StockDistributor largestDistributorOD = GasCircuitsData.SelectMany<GasCircuitData, StockDistributor>((GasCircuitData gc) => new StockDistributor[2] { gc.Distributor1.Item, gc.Distributor2.Item }).Where((StockDistributor d) => d != null).OrderByDescending((StockDistributor d) => d.OD).FirstOrDefault();
            // Headers with no pipe count as OD 0.
            double headerOd = HeadersData.Max((HeaderData v) => v.Header?.OD ?? 0.0);
            double largestDistributorOd = largestDistributorOD?.OD ?? 0.0;
            bool isHighEfficiency = CircuitData?.IsHighEfficiencyCircuitation ?? false;
            bool isOppositeHeaders = WorkingPosition?.HasOppositeHeaders ?? false;
            bool hasCoverPlate = FrameData.HasInletSideCoverPlate || FrameData.HasOutletSideCoverPlate;
            bool hasDripTray = FrameData.DripTrayType != DripTrayType.NONE;
            // Uses the chosen bend if set. Otherwise it takes the cheapest supported bend whose
            // joint matches BendTubeJoint and whose size is similar to the tube pitch, or the
            // geometry's default bend for the tube when that gives no item. Only its StdHeight is
            // used.
            StockBend bend = TubesData.Bend ?? TubesData.Tube.SupportedBends.OrderBy<JointedItem<StockBend>, decimal?>((JointedItem<StockBend> v) => v.Item.Cost).FirstOrDefault<JointedItem<StockBend>>((JointedItem<StockBend> v) => v.Joint == TubesData.BendTubeJoint && AlvaNix.Utils.AreSimilar(Geometry.TubePitch, v.Item.Size)).Item ?? Geometry.DefaultBends[TubesData.Tube];
            // The last flag is true for a single circuit or none.
            return FrameRules.GetOverallLength(FinnedLength, headerOd, largestDistributorOd, hasCoverPlate, FrameData.CoverBoxType != CoverBoxType.NONE, isHighEfficiency, HeadersHeight, isOppositeHeaders, bend.StdHeight, hasDripTray, CircuitsCount <= 1);
        }

        public int GetFedLinesCount()
        {
            // Example: 10 circuits over 4 tubes per row give ceil(2.5) = 3 fed lines; the double
            // division keeps the fraction before rounding up.
            return (int)Math.Ceiling((double)CircuitsCount / TubesPerRowCount);
        }

        #endregion Geom dependent properties

        #region Methods

        /// <summary>
        /// Overwrites TubesPerRowCount unless 0 is passed; the circuit is then built from the
        /// updated count.
        /// </summary>
        public CircuitData GenerateCircuit(bool isHighEffCirc, int tubesPerRowCount)
        {
            HeatExchanger thisHe = this;
            thisHe.TubesPerRowCount = (tubesPerRowCount == 0 ? thisHe.TubesPerRowCount : tubesPerRowCount);
            CircuitData circData = new CircuitData();
            // An undefined working position falls back to a fixed entry of WorkingPositions.
            WorkingPosition iWP = thisHe.WorkingPosition == QuareTro.WorkingPosition.UNDEFINED ? thisHe.WorkingPositions["01110111"] : thisHe.WorkingPosition;
            // Copies geometry fields into the DBMDAO structure; the coefficient set, certification
            // type and tube margin are fixed at zero and the tube list starts empty.
            DBMDAO.Structures.GeometryType geom = new DBMDAO.Structures.GeometryType
            {
                ConfettiODForFins = thisHe.Geometry.ConfettiODForFins,
                StdHeadersHeightWeld = thisHe.Geometry.StdHeadersHeightWeld.GetValueOrDefault(),
                MinHeadersHeight = thisHe.Geometry.MinHeadersHeight,
                StdHeadersHeight = thisHe.Geometry.StdHeadersHeight,
                LouveredFin = thisHe.Geometry.SupportedFinShapes.HasFlag(FinsShapes.LOUVERED),
                WavyFin = thisHe.Geometry.SupportedFinShapes.HasFlag(FinsShapes.WAVE),
                IdHeaderMaterial = (int)thisHe.Geometry.DefaultTube.Material.Type,
                IdFrame = (int)thisHe.Geometry.DefaultTube.DefaultFrameMetalSheet.Material.Type,
                IdFin = (int)thisHe.Geometry.DefaultFin.Material.Type,
                IdTube = (int)thisHe.Geometry.DefaultTube.Material.Type,
                FinsCoeffSet = 0,
                ConfettiODForFrame = thisHe.Geometry.ConfettiODForFrame,
                CertificationType = 0,
                IsLinear = thisHe.Geometry.IsLinear,
                IncrementedTubeMargin = 0.0,
                TubePitch = thisHe.Geometry.TubePitch,
                RowPitch = thisHe.Geometry.RowPitch,
                TubeOD = thisHe.Geometry.TubeOD,
                Name = thisHe.Geometry.Name,
                IdGeometryType = (int)thisHe.Geometry.Code,
                TubesForGeom = new List<DBMDAO.Structures.TubeType>()
            };
            // Reboiler and knock-out pot reboiler groups both set IsED_COND_GROUP; only the
            // water-coil group sets the water-coil working position flag.
            DBMDAO.Structures.HeatExchangerType HeatExchangerType = new DBMDAO.Structures.HeatExchangerType
            {
                TubesMaxPdrop = (int)thisHe.Type.TubesMaxPdrop,
                WpFirstLevelFolder = "",
                IdDefaultIntFluid = (int)thisHe.Type.DefaultIntFluid.Id,
                ConnectionEndTypes = new List<DBMDAO.Structures.ConnectionEndType>(),
                IsED_COND_GROUP = ((thisHe.Type.Group == HeatExchangerGroup.REBOILER) || (thisHe.type.Group == HeatExchangerGroup.KNOCK_OUT_POT_REBOILER)),
                HasInOutHeaders = thisHe.type.HasInletHeaders,
                HasDistributors = thisHe.type.HasDistributors,
                AlsoForCooling = thisHe.Type.IsCoolingCoil,
                FinsPitch = FinsData.FinPitch,
                HasWaterCoilWorkingPosition = (thisHe.Type.Group == HeatExchangerGroup.WATER_COIL),
                AllowDifferentLengths = true,
                Description = thisHe.Type.Description,
                Sign = thisHe.Type.Sign,
                IdHeatExchangerType = (int)thisHe.Type.Code,
                HasDoubleHeaders = thisHe.Type.HasInletHeaders
            };
            // Only straight header orientation clears HasOppositeHeaders; front or straight
            // orientation sets IsInVisibleFromFront.
            DBMDAO.Structures.WorkingPositionTypes WP = new DBMDAO.Structures.WorkingPositionTypes
            {
                IdItem = 0,
                WpFirstLevelFolder = "",
                IdWP = (int)iWP.Type,
                GUIangle = 0.0,
                XAir = iWP.XAir,
                YIN = iWP.YInlet,
                Counterflow = iWP.IsCounterflow,
                StandardInlet = iWP.IsStandardPosition,
                IsInVisibleFromFront = (iWP.HeadersOrientation == AlvaNix.WpHeadersOrientation.FRONT || iWP.HeadersOrientation == AlvaNix.WpHeadersOrientation.STRAIGHT),
                HasOppositeHeaders = !(iWP.HeadersOrientation == AlvaNix.WpHeadersOrientation.STRAIGHT)
            };
            circData.Geometry = geom;
            circData.Type = HeatExchangerType;
            circData.FinnedLength = FinnedLength;
            circData.TubesNumber = TubesPerRowCount;
            // All not-nourished row counts are zero, so every row is fed.
            circData.NotNourishedBottomRowsNumber = 0;
            circData.NotNourishedTopRowsNumber = 0;
            circData.NotNourishedMiddleRowsNumber = 0;
            circData.NotNourishedUntilRowsNumber = 0;
            circData.IncrementedTubeMargin = false;
            circData.InvertRowOrder = false;
            // The largest OD among header pipes and first distributors.
            circData.getODDistrOrHeader = HeadersData.Select(v => v.Header.OD).Concat(GasCircuitsData.Select(v => v.Distributor1.Item.OD)).Max();
            // Frame height is the finned height plus 80, e.g. 1000 gives 1080.
            circData.FrameHeight = FinnedHeight + 80.0;
            circData.FrameShift = 1.0;
            circData.WpType = WP;
            // Runs after all fields above are set; the new circuit then replaces CircuitData.
            circData.SetGeometryForCircuitation(Geometry, RowsCount, TubesPerRowCount, CircuitsCount, isHighEffCirc);
            CircuitData = circData;
            return circData;
        }

        /// <summary>
        /// Takes geometry, sizes and solver outputs from another exchanger, building new nested
        /// data objects from the other's instead of sharing them.
        /// </summary>
        public void CopySolverResultsFrom(HeatExchanger other)
        {
            Geometry = other.Geometry;
            // Copy the relevant solver results
            FinnedLength = other.FinnedLength;
            TubesPerRowCount = other.TubesPerRowCount;
            RowsCount = other.RowsCount;
            CircuitsCount = other.circuitsCount;
            FinsData.FinPitch = other.FinsData.FinPitch;
            StackedSectionsCount = other.stackedSectionsCount;
            CircuitData = new CircuitData(other.CircuitData);
            ThermodynamicData = new ThermodynamicData(other.ThermodynamicData);
            // Headers and gas circuits are rebuilt against this exchanger's own TubesData, not the
            // other's.
            HeadersData = new ObservableCollection<HeaderData>(other.HeadersData.Select(v => new HeaderData(v, TubesData)));
            GasCircuitsData = new ObservableCollection<GasCircuitData>(other.GasCircuitsData.Select(v => new GasCircuitData(v, TubesData)));
            Weight = other.Weight;
            // The initializer reads the current FrameData before the assignment, so this exchanger
            // keeps its own IsFrameFloating.
            FrameData = new FrameData(other.FrameData) { IsFrameFloating = FrameData.IsFrameFloating };
            // A new collection filled from the other's points, so adding or removing entries here
            // leaves the other's list unchanged.
            AdditionalWorkingPoints = new ObservableCollection<WorkingPoint>(other.AdditionalWorkingPoints);
        }

        /// <summary>
        /// Applies a solver result. Headers stay as they are under manual header selection, gas
        /// circuits under a manual circuit count, and length or tube count when the dimensioning
        /// type does not drive them.
        /// </summary>
        public void SetSolverResultData(SolverResults res)
        {
            // HEADER_INLET_DISTRIBUTOR types have inlet headers only when inlets exist; other
            // types follow the type flag.
            bool hasInletHeaders = Type.Code == HeatExchangerCode.HEADER_INLET_DISTRIBUTOR ? InletsCount > 0 : Type.HasInletHeaders;
            ThermodynamicData = res.ThermData;
            RowsCount = res.RowsCount;
            CircuitsCount = res.CircuitsCount;
            this.FinsData.FinPitch = res.FinsPitch;
            // Requires an existing CircuitData.
            CircuitData.IsHighEfficiencyCircuitation = res.IsHighEfficiencyCircuitation;
            // The solver's length and tube count are taken only for dimensions the dimensioning
            // type leaves to it.
            if (this.DimensioningType.HasOverallLength())
            {
                FinnedLength = res.FinnedLength;
            }
            if (this.DimensioningType.HasOverallHeight())
            {
                TubesPerRowCount = res.TubesCount;
                // Folder lengths are recomputed after TubesPerRowCount is updated; side-oriented
                // headers and the largest outlet header OD (0 when there are no outlets) feed the
                // computation.
                var (topFolderLength, bottomFolderLength) = this.FrameData.GetStandardShouldersFoldersLength(this.DimensioningType, OverallHeight, FinnedHeight,
                    FinnedLength, Weight, WorkingPosition.HeadersOrientation == WpHeadersOrientation.SIDE, (OutletsData ?? Enumerable.Empty<HeaderData>()).Select(h => h.Header.OD).DefaultIfEmpty(0).Max());
                FrameData.TopFolderLength = topFolderLength;
                FrameData.BottomFolderLength = bottomFolderLength;
            }

            if (!IsManualHeadersSelection)
            {
                // The first existing inlet and outlet serve as templates; their connection ends
                // are captured before header and connection are replaced, so the old end's type,
                // material and PN guide the new pick.
                var inletHdrData = hasInletHeaders ? InletsData.First() : null;
                var outletHdrData = OutletsData.First();

                var inletConnEndJi = hasInletHeaders ? inletHdrData.ConnectionData.ConnectionEnd : default(JointedItem<StockConnectionEnd>);
                var outletConnEndJi = outletHdrData.ConnectionData.ConnectionEnd;

                if (hasInletHeaders)
                {
                    // Takes the first header matching the solver's material, OD and thickness;
                    // First throws if none matches. Top and bottom caps both get the header's
                    // first supported cap, and the norm is the header's first norm.
                    var hdr = TubesData.FilterHeaders(Type, NormsData, OperatingConditions, res.HeaderInlets.Material, null, CircuitsCount, res.HeaderInlets.OD, res.HeaderInlets.Thickness).First();
                    var cap = hdr.Item.SupportedCaps.FirstOrDefault();
                    inletHdrData.Header = hdr.Item;
                    inletHdrData.Norm = inletHdrData.Header.Norms.FirstOrDefault();
                    inletHdrData.BottomCap = cap;
                    inletHdrData.TopCap = cap;

                    var conn = inletHdrData.FilterConnections(NormsData, OperatingConditions, inletHdrData?.Norm, hdr.Item.OD, hdr.Item.Thickness).First();
                    inletHdrData.ConnectionData.Connection = conn;

                    // Prefers an end of the same type and material with the same PN as before,
                    // otherwise the first of that type and material.
                    if (inletConnEndJi.HasItem)
                    {
                        var conns = inletHdrData.ConnectionData.FilterFinalConnectionEnds(NormsData, OperatingConditions, null, inletConnEndJi.Item.Type, inletConnEndJi.Item.Material, null);
                        var conn2 = conns.FirstOrDefault(v => v.Item.PN == inletConnEndJi.Item.PN);
                        if (!conn2.HasItem)
                            conn2 = conns.FirstOrDefault();
                        inletHdrData.ConnectionData.ConnectionEnd = conn2;
                    }
                }

                {
                    {
                        // The outlet header is always re-selected, in the same way as the inlet.
                        var hdr = TubesData.FilterHeaders(Type, NormsData, OperatingConditions, res.HeaderOutlets.Material, null, CircuitsCount, res.HeaderOutlets.OD, res.HeaderOutlets.Thickness).First();
                        var cap = hdr.Item.SupportedCaps.FirstOrDefault();
                        outletHdrData.Header = hdr.Item;
                        outletHdrData.Norm = outletHdrData.Header.Norms.FirstOrDefault();
                        outletHdrData.BottomCap = cap;
                        outletHdrData.TopCap = cap;

                        var conn = outletHdrData.FilterConnections(NormsData, OperatingConditions, outletHdrData.Norm, hdr.Item.OD, hdr.Item.Thickness).First();
                        outletHdrData.ConnectionData.Connection = conn;

                        if (outletConnEndJi.HasItem)
                        {
                            var conns = outletHdrData.ConnectionData.FilterFinalConnectionEnds(NormsData, OperatingConditions, null, outletConnEndJi.Item.Type, outletConnEndJi.Item.Material, null);
                            var conn2 = conns.FirstOrDefault(v => v.Item.PN == outletConnEndJi.Item.PN);
                            if (!conn2.HasItem)
                                conn2 = conns.FirstOrDefault();
                            outletHdrData.ConnectionData.ConnectionEnd = conn2;
                        }
                    }
                }

                // Replaces all headers with res.InletsCount copies of the inlet template first,
                // then res.OutletsCount copies of the outlet template; 2 and 1 give [in, in, out].
                HeadersData.Clear();
                for (int n = 0; n < res.InletsCount; ++n) HeadersData.Add(new HeaderData(inletHdrData, TubesData));
                for (int n = 0; n < res.OutletsCount; ++n) HeadersData.Add(new HeaderData(outletHdrData, TubesData));
            }

            if (Type.HasDistributors)
            {
                if (!IsManualGasCircuitsCount)
                {
                    // The first existing gas circuit is the template and is read before the list
                    // is cleared.
                    var distr = Type.HasDistributors ? GasCircuitsData.First() : null;

                    GasCircuitsData.Clear();
                    for (int n = 0; n < res.GasCircuitsCount; ++n) GasCircuitsData.Add(new GasCircuitData(distr, TubesData));

                    // Up to 3 gas circuits use one stacked section and more use two, so 4 circuits
                    // give 2.
                    StackedSectionsCount = (res.GasCircuitsCount <= 3 ? 1 : 2);
                }
                // Standard capillaries for the first circuit, as (OD, thickness) candidates for
                // the optimizer.
                var standardCapillars = GasCircuitsData.FirstOrDefault().FilterCapillars(NormsData, OperatingConditions, TubesData.Tube.Material).Select(v => (v.Item.OD, v.Item.Thickness)).ToArray();
                var lengthMax = GasCircuitRules.GetCapillarsLength(GasCircuitsData.FirstOrDefault().Capillar.OD, FinnedHeight, StackedSectionsCount);
                var thd = ThermodynamicData.TubesSide;
                // Pressure drop is passed divided by 100, length is searched from lengthMax to
                // lengthMax + 200, and mass flow is divided by Utils.HOUR_TO_SECOND.
                Renneren.ThermoUtilities.TryOptimizeCapillars(thd.Fluid.Id, thd.EvaporatingPressure, thd.CondensingPressure,
                    thd.PressureDrop / 100, lengthMax, lengthMax + 200, thd.MassFlowRate / Utils.HOUR_TO_SECOND, CircuitsCount, thd.InletVaporQuality,
                    standardCapillars,
                    out double length, out double capOd, out double capThk, out double pdrop);

                // Every gas circuit gets the same optimized length and the first capillary
                // matching the optimized OD and thickness.
                foreach (GasCircuitData item in GasCircuitsData)
                {
                    item.CapillarsLength = length;
                    item.Capillar = TubesData.FilterCapillars(NormsData, OperatingConditions, null, capOd, capThk).First().Item;
                }
                // Multiplied by 100 to mirror the division by 100 on input.
                thd.CapillarsPressureDrop = pdrop * 100;
            }
            // A null reversible point leaves the existing one in place.
            if (res.ReversibleWP != null)
            {
                ReversibleWorkingPoint = res.ReversibleWP;
            }
        }

        #endregion Methods
    }
}
