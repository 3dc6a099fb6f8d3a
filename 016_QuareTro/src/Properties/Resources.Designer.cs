namespace QuareTro.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal Resources() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("QuareTro.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        public static string _NewsText {
            get {
                return ResourceManager.GetString("_NewsText", resourceCulture);
            }
        }
        public static string _NewsTitle {
            get {
                return ResourceManager.GetString("_NewsTitle", resourceCulture);
            }
        }
        public static string Ac {
            get {
                return ResourceManager.GetString("Ac", resourceCulture);
            }
        }
        public static string Accept {
            get {
                return ResourceManager.GetString("Accept", resourceCulture);
            }
        }
        public static string AcceptAndClear {
            get {
                return ResourceManager.GetString("AcceptAndClear", resourceCulture);
            }
        }
        public static string AcceptAndClearTooltip {
            get {
                return ResourceManager.GetString("AcceptAndClearTooltip", resourceCulture);
            }
        }
        public static string AcceptOptimizationWizard {
            get {
                return ResourceManager.GetString("AcceptOptimizationWizard", resourceCulture);
            }
        }
        public static string Accessories {
            get {
                return ResourceManager.GetString("Accessories", resourceCulture);
            }
        }
        public static string AccessoriesTitle {
            get {
                return ResourceManager.GetString("AccessoriesTitle", resourceCulture);
            }
        }
        public static string ActualVelocity {
            get {
                return ResourceManager.GetString("ActualVelocity", resourceCulture);
            }
        }
        public static string Adaptor {
            get {
                return ResourceManager.GetString("Adaptor", resourceCulture);
            }
        }
        public static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }
        public static string AdditionalInfo {
            get {
                return ResourceManager.GetString("AdditionalInfo", resourceCulture);
            }
        }
        public static string AdditionalPerfomancesAnalysis {
            get {
                return ResourceManager.GetString("AdditionalPerfomancesAnalysis", resourceCulture);
            }
        }
        public static string AdditionalWorkingPoint {
            get {
                return ResourceManager.GetString("AdditionalWorkingPoint", resourceCulture);
            }
        }
        public static string AdditionalWorkingPoints {
            get {
                return ResourceManager.GetString("AdditionalWorkingPoints", resourceCulture);
            }
        }
        public static string AddParallelCoil {
            get {
                return ResourceManager.GetString("AddParallelCoil", resourceCulture);
            }
        }
        public static string AdvancedMode {
            get {
                return ResourceManager.GetString("AdvancedMode", resourceCulture);
            }
        }
        public static string AHRI410Certification {
            get {
                return ResourceManager.GetString("AHRI410Certification", resourceCulture);
            }
        }
        public static string Air {
            get {
                return ResourceManager.GetString("Air", resourceCulture);
            }
        }
        public static string AirCondensate {
            get {
                return ResourceManager.GetString("AirCondensate", resourceCulture);
            }
        }
        public static string AirInletFlowRate {
            get {
                return ResourceManager.GetString("AirInletFlowRate", resourceCulture);
            }
        }
        public static string AirInletHumidity {
            get {
                return ResourceManager.GetString("AirInletHumidity", resourceCulture);
            }
        }
        public static string AirInletSide {
            get {
                return ResourceManager.GetString("AirInletSide", resourceCulture);
            }
        }
        public static string AirInletTemp {
            get {
                return ResourceManager.GetString("AirInletTemp", resourceCulture);
            }
        }
        public static string AirOutletHumidity {
            get {
                return ResourceManager.GetString("AirOutletHumidity", resourceCulture);
            }
        }
        public static string AirOutletSide {
            get {
                return ResourceManager.GetString("AirOutletSide", resourceCulture);
            }
        }
        public static string AirtightSealed {
            get {
                return ResourceManager.GetString("AirtightSealed", resourceCulture);
            }
        }
        public static string AirtightWelded {
            get {
                return ResourceManager.GetString("AirtightWelded", resourceCulture);
            }
        }
        public static string Amount {
            get {
                return ResourceManager.GetString("Amount", resourceCulture);
            }
        }
        public static string AntifreezeText2 {
            get {
                return ResourceManager.GetString("AntifreezeText2", resourceCulture);
            }
        }
        public static string AntifreezingPoint {
            get {
                return ResourceManager.GetString("AntifreezingPoint", resourceCulture);
            }
        }
        public static string AntifreezText {
            get {
                return ResourceManager.GetString("AntifreezText", resourceCulture);
            }
        }
        public static string ApplicationError {
            get {
                return ResourceManager.GetString("ApplicationError", resourceCulture);
            }
        }
        public static string AppliedOn {
            get {
                return ResourceManager.GetString("AppliedOn", resourceCulture);
            }
        }
        public static string ApplySettings {
            get {
                return ResourceManager.GetString("ApplySettings", resourceCulture);
            }
        }
        public static string ApplyToSelectedRows {
            get {
                return ResourceManager.GetString("ApplyToSelectedRows", resourceCulture);
            }
        }
        public static string Ar {
            get {
                return ResourceManager.GetString("Ar", resourceCulture);
            }
        }
        public static string AreYouSure {
            get {
                return ResourceManager.GetString("AreYouSure", resourceCulture);
            }
        }
        public static string Art4_3 {
            get {
                return ResourceManager.GetString("Art4_3", resourceCulture);
            }
        }
        public static string As {
            get {
                return ResourceManager.GetString("As", resourceCulture);
            }
        }
        public static string ASign {
            get {
                return ResourceManager.GetString("ASign", resourceCulture);
            }
        }
        public static string AsmeUStamp {
            get {
                return ResourceManager.GetString("AsmeUStamp", resourceCulture);
            }
        }
        public static string AsmeVIIIDiv1 {
            get {
                return ResourceManager.GetString("AsmeVIIIDiv1", resourceCulture);
            }
        }
        public static string AsmeVIIIDiv1_PedAnnex1 {
            get {
                return ResourceManager.GetString("AsmeVIIIDiv1_PedAnnex1", resourceCulture);
            }
        }
        public static string Assembly {
            get {
                return ResourceManager.GetString("Assembly", resourceCulture);
            }
        }
        public static string AssemblyType {
            get {
                return ResourceManager.GetString("AssemblyType", resourceCulture);
            }
        }
        public static string AsUsual {
            get {
                return ResourceManager.GetString("AsUsual", resourceCulture);
            }
        }
        public static string atm {
            get {
                return ResourceManager.GetString("atm", resourceCulture);
            }
        }
        public static string Auto {
            get {
                return ResourceManager.GetString("Auto", resourceCulture);
            }
        }
        public static string AutoDepth {
            get {
                return ResourceManager.GetString("AutoDepth", resourceCulture);
            }
        }
        public static string AutoFinsPitch {
            get {
                return ResourceManager.GetString("AutoFinsPitch", resourceCulture);
            }
        }
        public static string AutoOpCond {
            get {
                return ResourceManager.GetString("AutoOpCond", resourceCulture);
            }
        }
        public static string AutoSaveFolder {
            get {
                return ResourceManager.GetString("AutoSaveFolder", resourceCulture);
            }
        }
        public static string AutoThickness {
            get {
                return ResourceManager.GetString("AutoThickness", resourceCulture);
            }
        }
        public static string AvailableCompanies {
            get {
                return ResourceManager.GetString("AvailableCompanies", resourceCulture);
            }
        }
        public static string bar {
            get {
                return ResourceManager.GetString("bar", resourceCulture);
            }
        }
        public static string barA {
            get {
                return ResourceManager.GetString("barA", resourceCulture);
            }
        }
        public static string BareTubes {
            get {
                return ResourceManager.GetString("BareTubes", resourceCulture);
            }
        }
        public static string BarG {
            get {
                return ResourceManager.GetString("BarG", resourceCulture);
            }
        }
        public static string BatchCount {
            get {
                return ResourceManager.GetString("BatchCount", resourceCulture);
            }
        }
        public static string BatchCountExtended {
            get {
                return ResourceManager.GetString("BatchCountExtended", resourceCulture);
            }
        }
        public static string BatchOperations {
            get {
                return ResourceManager.GetString("BatchOperations", resourceCulture);
            }
        }
        public static string BatchOperationsApplied {
            get {
                return ResourceManager.GetString("BatchOperationsApplied", resourceCulture);
            }
        }
        public static string Bath {
            get {
                return ResourceManager.GetString("Bath", resourceCulture);
            }
        }
        public static string BathInternal {
            get {
                return ResourceManager.GetString("BathInternal", resourceCulture);
            }
        }
        public static string Bends {
            get {
                return ResourceManager.GetString("Bends", resourceCulture);
            }
        }
        public static string BillOfMaterials {
            get {
                return ResourceManager.GetString("BillOfMaterials", resourceCulture);
            }
        }
        public static string Blades {
            get {
                return ResourceManager.GetString("Blades", resourceCulture);
            }
        }
        public static string BladesMaterial {
            get {
                return ResourceManager.GetString("BladesMaterial", resourceCulture);
            }
        }
        public static string BlindFlange {
            get {
                return ResourceManager.GetString("BlindFlange", resourceCulture);
            }
        }
        public static string Blygold {
            get {
                return ResourceManager.GetString("Blygold", resourceCulture);
            }
        }
        public static string BlygoldBiocides {
            get {
                return ResourceManager.GetString("BlygoldBiocides", resourceCulture);
            }
        }
        public static string BlygoldWarning1 {
            get {
                return ResourceManager.GetString("BlygoldWarning1", resourceCulture);
            }
        }
        public static string Bolted {
            get {
                return ResourceManager.GetString("Bolted", resourceCulture);
            }
        }
        public static string Bolts {
            get {
                return ResourceManager.GetString("Bolts", resourceCulture);
            }
        }
        public static string BomError {
            get {
                return ResourceManager.GetString("BomError", resourceCulture);
            }
        }
        public static string BOMTsvExported {
            get {
                return ResourceManager.GetString("BOMTsvExported", resourceCulture);
            }
        }
        public static string BottomShoulderFolderLength {
            get {
                return ResourceManager.GetString("BottomShoulderFolderLength", resourceCulture);
            }
        }
        public static string BottomTray {
            get {
                return ResourceManager.GetString("BottomTray", resourceCulture);
            }
        }
        public static string Box {
            get {
                return ResourceManager.GetString("Box", resourceCulture);
            }
        }
        public static string BranchHeaderConn {
            get {
                return ResourceManager.GetString("BranchHeaderConn", resourceCulture);
            }
        }
        public static string BrazingTitle {
            get {
                return ResourceManager.GetString("BrazingTitle", resourceCulture);
            }
        }
        public static string BringBackFin {
            get {
                return ResourceManager.GetString("BringBackFin", resourceCulture);
            }
        }
        public static string BSign {
            get {
                return ResourceManager.GetString("BSign", resourceCulture);
            }
        }
        public static string BTUHourSign {
            get {
                return ResourceManager.GetString("BTUHourSign", resourceCulture);
            }
        }
        public static string ButtWeldFemale {
            get {
                return ResourceManager.GetString("ButtWeldFemale", resourceCulture);
            }
        }
        public static string ButtWeldMale {
            get {
                return ResourceManager.GetString("ButtWeldMale", resourceCulture);
            }
        }
        public static string ButtWeldPlainEnd {
            get {
                return ResourceManager.GetString("ButtWeldPlainEnd", resourceCulture);
            }
        }
        public static string ByMass {
            get {
                return ResourceManager.GetString("ByMass", resourceCulture);
            }
        }
        public static string ByVolume {
            get {
                return ResourceManager.GetString("ByVolume", resourceCulture);
            }
        }
        public static string Calculate {
            get {
                return ResourceManager.GetString("Calculate", resourceCulture);
            }
        }
        public static string CalculationStatus {
            get {
                return ResourceManager.GetString("CalculationStatus", resourceCulture);
            }
        }
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        public static string Cap {
            get {
                return ResourceManager.GetString("Cap", resourceCulture);
            }
        }
        public static string Capacity {
            get {
                return ResourceManager.GetString("Capacity", resourceCulture);
            }
        }
        public static string CapacityGraphXLabel {
            get {
                return ResourceManager.GetString("CapacityGraphXLabel", resourceCulture);
            }
        }
        public static string CapacityGraphYLabel {
            get {
                return ResourceManager.GetString("CapacityGraphYLabel", resourceCulture);
            }
        }
        public static string CapacityShort {
            get {
                return ResourceManager.GetString("CapacityShort", resourceCulture);
            }
        }
        public static string CapacityTemperatureTolerance {
            get {
                return ResourceManager.GetString("CapacityTemperatureTolerance", resourceCulture);
            }
        }
        public static string CapacityTolerance {
            get {
                return ResourceManager.GetString("CapacityTolerance", resourceCulture);
            }
        }
        public static string CapacityToleranceOutOfRange {
            get {
                return ResourceManager.GetString("CapacityToleranceOutOfRange", resourceCulture);
            }
        }
        public static string CapillarAdaptorTubeConn {
            get {
                return ResourceManager.GetString("CapillarAdaptorTubeConn", resourceCulture);
            }
        }
        public static string CapillarDistribConn {
            get {
                return ResourceManager.GetString("CapillarDistribConn", resourceCulture);
            }
        }
        public static string Capillars {
            get {
                return ResourceManager.GetString("Capillars", resourceCulture);
            }
        }
        public static string CapillarsLength {
            get {
                return ResourceManager.GetString("CapillarsLength", resourceCulture);
            }
        }
        public static string CapillarSockets {
            get {
                return ResourceManager.GetString("CapillarSockets", resourceCulture);
            }
        }
        public static string CapillarsOD {
            get {
                return ResourceManager.GetString("CapillarsOD", resourceCulture);
            }
        }
        public static string CapillarsPressureDrop {
            get {
                return ResourceManager.GetString("CapillarsPressureDrop", resourceCulture);
            }
        }
        public static string CapillarsTooLong {
            get {
                return ResourceManager.GetString("CapillarsTooLong", resourceCulture);
            }
        }
        public static string CapillarsTooShort {
            get {
                return ResourceManager.GetString("CapillarsTooShort", resourceCulture);
            }
        }
        public static string Caps {
            get {
                return ResourceManager.GetString("Caps", resourceCulture);
            }
        }
        public static string CarbonSteel {
            get {
                return ResourceManager.GetString("CarbonSteel", resourceCulture);
            }
        }
        public static string Cataphoresis {
            get {
                return ResourceManager.GetString("Cataphoresis", resourceCulture);
            }
        }
        public static string CelsiusSign {
            get {
                return ResourceManager.GetString("CelsiusSign", resourceCulture);
            }
        }
        public static string Certified {
            get {
                return ResourceManager.GetString("Certified", resourceCulture);
            }
        }
        public static string Cfm {
            get {
                return ResourceManager.GetString("Cfm", resourceCulture);
            }
        }
        public static string Charts {
            get {
                return ResourceManager.GetString("Charts", resourceCulture);
            }
        }
        public static string Chevron {
            get {
                return ResourceManager.GetString("Chevron", resourceCulture);
            }
        }
        public static string Circs {
            get {
                return ResourceManager.GetString("Circs", resourceCulture);
            }
        }
        public static string CircuitPressureDrop {
            get {
                return ResourceManager.GetString("CircuitPressureDrop", resourceCulture);
            }
        }
        public static string Circuits {
            get {
                return ResourceManager.GetString("Circuits", resourceCulture);
            }
        }
        public static string CircuitsSign {
            get {
                return ResourceManager.GetString("CircuitsSign", resourceCulture);
            }
        }
        public static string CirculationsCount {
            get {
                return ResourceManager.GetString("CirculationsCount", resourceCulture);
            }
        }
        public static string CircumHeaderConn {
            get {
                return ResourceManager.GetString("CircumHeaderConn", resourceCulture);
            }
        }
        public static string CircumTubeLegOrBendConn {
            get {
                return ResourceManager.GetString("CircumTubeLegOrBendConn", resourceCulture);
            }
        }
        public static string ClassI {
            get {
                return ResourceManager.GetString("ClassI", resourceCulture);
            }
        }
        public static string ClassII {
            get {
                return ResourceManager.GetString("ClassII", resourceCulture);
            }
        }
        public static string ClassIII {
            get {
                return ResourceManager.GetString("ClassIII", resourceCulture);
            }
        }
        public static string ClassIV {
            get {
                return ResourceManager.GetString("ClassIV", resourceCulture);
            }
        }
        public static string ClearFields {
            get {
                return ResourceManager.GetString("ClearFields", resourceCulture);
            }
        }
        public static string ClearWizard {
            get {
                return ResourceManager.GetString("ClearWizard", resourceCulture);
            }
        }
        public static string Clone {
            get {
                return ResourceManager.GetString("Clone", resourceCulture);
            }
        }
        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        public static string CO2 {
            get {
                return ResourceManager.GetString("CO2", resourceCulture);
            }
        }
        public static string Coating {
            get {
                return ResourceManager.GetString("Coating", resourceCulture);
            }
        }
        public static string CoatingError1 {
            get {
                return ResourceManager.GetString("CoatingError1", resourceCulture);
            }
        }
        public static string CoatingInfoPurchaseStage {
            get {
                return ResourceManager.GetString("CoatingInfoPurchaseStage", resourceCulture);
            }
        }
        public static string Code {
            get {
                return ResourceManager.GetString("Code", resourceCulture);
            }
        }
        public static string Coil {
            get {
                return ResourceManager.GetString("Coil", resourceCulture);
            }
        }
        public static string CoilConfiguration {
            get {
                return ResourceManager.GetString("CoilConfiguration", resourceCulture);
            }
        }
        public static string CoilDivided {
            get {
                return ResourceManager.GetString("CoilDivided", resourceCulture);
            }
        }
        public static string CoilInputs {
            get {
                return ResourceManager.GetString("CoilInputs", resourceCulture);
            }
        }
        public static string CoilRemakeFound {
            get {
                return ResourceManager.GetString("CoilRemakeFound", resourceCulture);
            }
        }
        public static string CoilRemakeFoundTitle {
            get {
                return ResourceManager.GetString("CoilRemakeFoundTitle", resourceCulture);
            }
        }
        public static string CoilRemakeNotFound {
            get {
                return ResourceManager.GetString("CoilRemakeNotFound", resourceCulture);
            }
        }
        public static string CoilRemakeNotFoundTitle {
            get {
                return ResourceManager.GetString("CoilRemakeNotFoundTitle", resourceCulture);
            }
        }
        public static string CoilsConfiguration {
            get {
                return ResourceManager.GetString("CoilsConfiguration", resourceCulture);
            }
        }
        public static string CoilSectionId {
            get {
                return ResourceManager.GetString("CoilSectionId", resourceCulture);
            }
        }
        public static string CoilSectionsCount {
            get {
                return ResourceManager.GetString("CoilSectionsCount", resourceCulture);
            }
        }
        public static string CoilSectionsCountMismatch {
            get {
                return ResourceManager.GetString("CoilSectionsCountMismatch", resourceCulture);
            }
        }
        public static string CoilsPositions {
            get {
                return ResourceManager.GetString("CoilsPositions", resourceCulture);
            }
        }
        public static string CoilToBeDivided {
            get {
                return ResourceManager.GetString("CoilToBeDivided", resourceCulture);
            }
        }
        public static string CombinedSections {
            get {
                return ResourceManager.GetString("CombinedSections", resourceCulture);
            }
        }
        public static string CompanyAddress {
            get {
                return ResourceManager.GetString("CompanyAddress", resourceCulture);
            }
        }
        public static string CompanyContacts {
            get {
                return ResourceManager.GetString("CompanyContacts", resourceCulture);
            }
        }
        public static string CompanyLogo {
            get {
                return ResourceManager.GetString("CompanyLogo", resourceCulture);
            }
        }
        public static string CompanyName {
            get {
                return ResourceManager.GetString("CompanyName", resourceCulture);
            }
        }
        public static string Compliances {
            get {
                return ResourceManager.GetString("Compliances", resourceCulture);
            }
        }
        public static string ComputedPed {
            get {
                return ResourceManager.GetString("ComputedPed", resourceCulture);
            }
        }
        public static string Cond {
            get {
                return ResourceManager.GetString("Cond", resourceCulture);
            }
        }
        public static string CondLiquidVelocityOutOfRange {
            get {
                return ResourceManager.GetString("CondLiquidVelocityOutOfRange", resourceCulture);
            }
        }
        public static string CondMode {
            get {
                return ResourceManager.GetString("CondMode", resourceCulture);
            }
        }
        public static string CondPressShort {
            get {
                return ResourceManager.GetString("CondPressShort", resourceCulture);
            }
        }
        public static string CondPressure {
            get {
                return ResourceManager.GetString("CondPressure", resourceCulture);
            }
        }
        public static string CondTemperature {
            get {
                return ResourceManager.GetString("CondTemperature", resourceCulture);
            }
        }
        public static string CondTempPressOutOfRange {
            get {
                return ResourceManager.GetString("CondTempPressOutOfRange", resourceCulture);
            }
        }
        public static string CondTempShort {
            get {
                return ResourceManager.GetString("CondTempShort", resourceCulture);
            }
        }
        public static string Conductivity {
            get {
                return ResourceManager.GetString("Conductivity", resourceCulture);
            }
        }
        public static string ConfirmLoadNewProjectWarning {
            get {
                return ResourceManager.GetString("ConfirmLoadNewProjectWarning", resourceCulture);
            }
        }
        public static string ConfirmOverwriteDeliveryDates {
            get {
                return ResourceManager.GetString("ConfirmOverwriteDeliveryDates", resourceCulture);
            }
        }
        public static string ConfirmSettingsRestart {
            get {
                return ResourceManager.GetString("ConfirmSettingsRestart", resourceCulture);
            }
        }
        public static string ConfirmSplitCoil {
            get {
                return ResourceManager.GetString("ConfirmSplitCoil", resourceCulture);
            }
        }
        public static string Connection {
            get {
                return ResourceManager.GetString("Connection", resourceCulture);
            }
        }
        public static string ConnectionEnds {
            get {
                return ResourceManager.GetString("ConnectionEnds", resourceCulture);
            }
        }
        public static string ConnectionEndsType {
            get {
                return ResourceManager.GetString("ConnectionEndsType", resourceCulture);
            }
        }
        public static string Connections {
            get {
                return ResourceManager.GetString("Connections", resourceCulture);
            }
        }
        public static string ConnectionsDiameterSign {
            get {
                return ResourceManager.GetString("ConnectionsDiameterSign", resourceCulture);
            }
        }
        public static string ConnectionsEnd {
            get {
                return ResourceManager.GetString("ConnectionsEnd", resourceCulture);
            }
        }
        public static string ConnectionsLength {
            get {
                return ResourceManager.GetString("ConnectionsLength", resourceCulture);
            }
        }
        public static string ConnectionsNumberSign {
            get {
                return ResourceManager.GetString("ConnectionsNumberSign", resourceCulture);
            }
        }
        public static string ConnectionsThickness {
            get {
                return ResourceManager.GetString("ConnectionsThickness", resourceCulture);
            }
        }
        public static string ConstructionAsPerSample {
            get {
                return ResourceManager.GetString("ConstructionAsPerSample", resourceCulture);
            }
        }
        public static string Contact {
            get {
                return ResourceManager.GetString("Contact", resourceCulture);
            }
        }
        public static string ContinousFin {
            get {
                return ResourceManager.GetString("ContinousFin", resourceCulture);
            }
        }
        public static string ContinousFinNotFound {
            get {
                return ResourceManager.GetString("ContinousFinNotFound", resourceCulture);
            }
        }
        public static string ContinuousFin {
            get {
                return ResourceManager.GetString("ContinuousFin", resourceCulture);
            }
        }
        public static string ContinuousWelded {
            get {
                return ResourceManager.GetString("ContinuousWelded", resourceCulture);
            }
        }
        public static string ConvexClosure {
            get {
                return ResourceManager.GetString("ConvexClosure", resourceCulture);
            }
        }
        public static string ConvexHeaderEndConn {
            get {
                return ResourceManager.GetString("ConvexHeaderEndConn", resourceCulture);
            }
        }
        public static string CornerSupports {
            get {
                return ResourceManager.GetString("CornerSupports", resourceCulture);
            }
        }
        public static string Cost {
            get {
                return ResourceManager.GetString("Cost", resourceCulture);
            }
        }
        public static string CostPacking {
            get {
                return ResourceManager.GetString("CostPacking", resourceCulture);
            }
        }
        public static string CostTransport {
            get {
                return ResourceManager.GetString("CostTransport", resourceCulture);
            }
        }
        public static string Count {
            get {
                return ResourceManager.GetString("Count", resourceCulture);
            }
        }
        public static string CounterFlanges {
            get {
                return ResourceManager.GetString("CounterFlanges", resourceCulture);
            }
        }
        public static string Counterflow {
            get {
                return ResourceManager.GetString("Counterflow", resourceCulture);
            }
        }
        public static string CoverBoxes {
            get {
                return ResourceManager.GetString("CoverBoxes", resourceCulture);
            }
        }
        public static string CoverPlates {
            get {
                return ResourceManager.GetString("CoverPlates", resourceCulture);
            }
        }
        public static string CreationDate {
            get {
                return ResourceManager.GetString("CreationDate", resourceCulture);
            }
        }
        public static string CubeDecimeterPerHour {
            get {
                return ResourceManager.GetString("CubeDecimeterPerHour", resourceCulture);
            }
        }
        public static string CubeDecimeterPerSec {
            get {
                return ResourceManager.GetString("CubeDecimeterPerSec", resourceCulture);
            }
        }
        public static string CubeDecimeterSign {
            get {
                return ResourceManager.GetString("CubeDecimeterSign", resourceCulture);
            }
        }
        public static string CubeFeetPerHour {
            get {
                return ResourceManager.GetString("CubeFeetPerHour", resourceCulture);
            }
        }
        public static string CubeFeetPerMin {
            get {
                return ResourceManager.GetString("CubeFeetPerMin", resourceCulture);
            }
        }
        public static string CubeFeetPerSec {
            get {
                return ResourceManager.GetString("CubeFeetPerSec", resourceCulture);
            }
        }
        public static string CubeMeterPerHour {
            get {
                return ResourceManager.GetString("CubeMeterPerHour", resourceCulture);
            }
        }
        public static string CubeMeterPerMin {
            get {
                return ResourceManager.GetString("CubeMeterPerMin", resourceCulture);
            }
        }
        public static string CubeMeterPerSec {
            get {
                return ResourceManager.GetString("CubeMeterPerSec", resourceCulture);
            }
        }
        public static string Custom {
            get {
                return ResourceManager.GetString("Custom", resourceCulture);
            }
        }
        public static string CustomConnectionEndNotPriced {
            get {
                return ResourceManager.GetString("CustomConnectionEndNotPriced", resourceCulture);
            }
        }
        public static string Customer {
            get {
                return ResourceManager.GetString("Customer", resourceCulture);
            }
        }
        public static string CustomerCostFactor {
            get {
                return ResourceManager.GetString("CustomerCostFactor", resourceCulture);
            }
        }
        public static string CustomerCostFactorChanged {
            get {
                return ResourceManager.GetString("CustomerCostFactorChanged", resourceCulture);
            }
        }
        public static string CustomerCostFactorSign {
            get {
                return ResourceManager.GetString("CustomerCostFactorSign", resourceCulture);
            }
        }
        public static string CustomerCostReduction {
            get {
                return ResourceManager.GetString("CustomerCostReduction", resourceCulture);
            }
        }
        public static string CustomerInfo {
            get {
                return ResourceManager.GetString("CustomerInfo", resourceCulture);
            }
        }
        public static string CustomerNotes {
            get {
                return ResourceManager.GetString("CustomerNotes", resourceCulture);
            }
        }
        public static string CustomersImported {
            get {
                return ResourceManager.GetString("CustomersImported", resourceCulture);
            }
        }
        public static string CustomerValidityExpired {
            get {
                return ResourceManager.GetString("CustomerValidityExpired", resourceCulture);
            }
        }
        public static string CustomerValidityExpiredError {
            get {
                return ResourceManager.GetString("CustomerValidityExpiredError", resourceCulture);
            }
        }
        public static string CustomFluidProperties {
            get {
                return ResourceManager.GetString("CustomFluidProperties", resourceCulture);
            }
        }
        public static string CustomLabel {
            get {
                return ResourceManager.GetString("CustomLabel", resourceCulture);
            }
        }
        public static string CustomStainlessSteelLabel {
            get {
                return ResourceManager.GetString("CustomStainlessSteelLabel", resourceCulture);
            }
        }
        public static string Database {
            get {
                return ResourceManager.GetString("Database", resourceCulture);
            }
        }
        public static string DataBaseSwitchNotSupportedError {
            get {
                return ResourceManager.GetString("DataBaseSwitchNotSupportedError", resourceCulture);
            }
        }
        public static string DataLossWarning {
            get {
                return ResourceManager.GetString("DataLossWarning", resourceCulture);
            }
        }
        public static string Days {
            get {
                return ResourceManager.GetString("Days", resourceCulture);
            }
        }
        public static string DefaultCoolingCoilFinPitch {
            get {
                return ResourceManager.GetString("DefaultCoolingCoilFinPitch", resourceCulture);
            }
        }
        public static string DefrostResistors {
            get {
                return ResourceManager.GetString("DefrostResistors", resourceCulture);
            }
        }
        public static string DefrostResistorsPairs {
            get {
                return ResourceManager.GetString("DefrostResistorsPairs", resourceCulture);
            }
        }
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        public static string DeleteRecoverySystem {
            get {
                return ResourceManager.GetString("DeleteRecoverySystem", resourceCulture);
            }
        }
        public static string Delivery {
            get {
                return ResourceManager.GetString("Delivery", resourceCulture);
            }
        }
        public static string DeliveryDate {
            get {
                return ResourceManager.GetString("DeliveryDate", resourceCulture);
            }
        }
        public static string DeliveryDateSetToNull {
            get {
                return ResourceManager.GetString("DeliveryDateSetToNull", resourceCulture);
            }
        }
        public static string Density {
            get {
                return ResourceManager.GetString("Density", resourceCulture);
            }
        }
        public static string Depth {
            get {
                return ResourceManager.GetString("Depth", resourceCulture);
            }
        }
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        public static string Description2 {
            get {
                return ResourceManager.GetString("Description2", resourceCulture);
            }
        }
        public static string Design {
            get {
                return ResourceManager.GetString("Design", resourceCulture);
            }
        }
        public static string DesignCode {
            get {
                return ResourceManager.GetString("DesignCode", resourceCulture);
            }
        }
        public static string DesignCond {
            get {
                return ResourceManager.GetString("DesignCond", resourceCulture);
            }
        }
        public static string DesignConditions {
            get {
                return ResourceManager.GetString("DesignConditions", resourceCulture);
            }
        }
        public static string DetailedReport {
            get {
                return ResourceManager.GetString("DetailedReport", resourceCulture);
            }
        }
        public static string Details {
            get {
                return ResourceManager.GetString("Details", resourceCulture);
            }
        }
        public static string DewPointTemp {
            get {
                return ResourceManager.GetString("DewPointTemp", resourceCulture);
            }
        }
        public static string Diameter {
            get {
                return ResourceManager.GetString("Diameter", resourceCulture);
            }
        }
        public static string DiameterSign {
            get {
                return ResourceManager.GetString("DiameterSign", resourceCulture);
            }
        }
        public static string Dimensioning {
            get {
                return ResourceManager.GetString("Dimensioning", resourceCulture);
            }
        }
        public static string Dimensions {
            get {
                return ResourceManager.GetString("Dimensions", resourceCulture);
            }
        }
        public static string Discard {
            get {
                return ResourceManager.GetString("Discard", resourceCulture);
            }
        }
        public static string DistributorOD {
            get {
                return ResourceManager.GetString("DistributorOD", resourceCulture);
            }
        }
        public static string Distributors {
            get {
                return ResourceManager.GetString("Distributors", resourceCulture);
            }
        }
        public static string DistributorsNumberSign {
            get {
                return ResourceManager.GetString("DistributorsNumberSign", resourceCulture);
            }
        }
        public static string DistributorsOD {
            get {
                return ResourceManager.GetString("DistributorsOD", resourceCulture);
            }
        }
        public static string DLL {
            get {
                return ResourceManager.GetString("DLL", resourceCulture);
            }
        }
        public static string Dm3Sign {
            get {
                return ResourceManager.GetString("Dm3Sign", resourceCulture);
            }
        }
        public static string DnSign {
            get {
                return ResourceManager.GetString("DnSign", resourceCulture);
            }
        }
        public static string Documentation {
            get {
                return ResourceManager.GetString("Documentation", resourceCulture);
            }
        }
        public static string Documents {
            get {
                return ResourceManager.GetString("Documents", resourceCulture);
            }
        }
        public static string DP {
            get {
                return ResourceManager.GetString("DP", resourceCulture);
            }
        }
        public static string DraftDrawing {
            get {
                return ResourceManager.GetString("DraftDrawing", resourceCulture);
            }
        }
        public static string Drawing2D {
            get {
                return ResourceManager.GetString("Drawing2D", resourceCulture);
            }
        }
        public static string Drawing3D {
            get {
                return ResourceManager.GetString("Drawing3D", resourceCulture);
            }
        }
        public static string DripTray {
            get {
                return ResourceManager.GetString("DripTray", resourceCulture);
            }
        }
        public static string DripTrays {
            get {
                return ResourceManager.GetString("DripTrays", resourceCulture);
            }
        }
        public static string DropEliminators {
            get {
                return ResourceManager.GetString("DropEliminators", resourceCulture);
            }
        }
        public static string DSign {
            get {
                return ResourceManager.GetString("DSign", resourceCulture);
            }
        }
        public static string DuctExecAirtight {
            get {
                return ResourceManager.GetString("DuctExecAirtight", resourceCulture);
            }
        }
        public static string DuctExecNotAirtight {
            get {
                return ResourceManager.GetString("DuctExecNotAirtight", resourceCulture);
            }
        }
        public static string DuctExecution {
            get {
                return ResourceManager.GetString("DuctExecution", resourceCulture);
            }
        }
        public static string DuplicatedCoilSections {
            get {
                return ResourceManager.GetString("DuplicatedCoilSections", resourceCulture);
            }
        }
        public static string DuplicatedRowLineId {
            get {
                return ResourceManager.GetString("DuplicatedRowLineId", resourceCulture);
            }
        }
        public static string Ed {
            get {
                return ResourceManager.GetString("Ed", resourceCulture);
            }
        }
        public static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        public static string EditAll {
            get {
                return ResourceManager.GetString("EditAll", resourceCulture);
            }
        }
        public static string Eff {
            get {
                return ResourceManager.GetString("Eff", resourceCulture);
            }
        }
        public static string EffDesShort {
            get {
                return ResourceManager.GetString("EffDesShort", resourceCulture);
            }
        }
        public static string Effective {
            get {
                return ResourceManager.GetString("Effective", resourceCulture);
            }
        }
        public static string EffectiveMeterPerSecond {
            get {
                return ResourceManager.GetString("EffectiveMeterPerSecond", resourceCulture);
            }
        }
        public static string EffERPShort {
            get {
                return ResourceManager.GetString("EffERPShort", resourceCulture);
            }
        }
        public static string EffERPUnbShort {
            get {
                return ResourceManager.GetString("EffERPUnbShort", resourceCulture);
            }
        }
        public static string Efficiencies {
            get {
                return ResourceManager.GetString("Efficiencies", resourceCulture);
            }
        }
        public static string Efficiency {
            get {
                return ResourceManager.GetString("Efficiency", resourceCulture);
            }
        }
        public static string EffShort {
            get {
                return ResourceManager.GetString("EffShort", resourceCulture);
            }
        }
        public static string ElectroFin {
            get {
                return ResourceManager.GetString("ElectroFin", resourceCulture);
            }
        }
        public static string Email {
            get {
                return ResourceManager.GetString("Email", resourceCulture);
            }
        }
        public static string EmptyNotesWarning {
            get {
                return ResourceManager.GetString("EmptyNotesWarning", resourceCulture);
            }
        }
        public static string EmptyTubes {
            get {
                return ResourceManager.GetString("EmptyTubes", resourceCulture);
            }
        }
        public static string EmptyWeight {
            get {
                return ResourceManager.GetString("EmptyWeight", resourceCulture);
            }
        }
        public static string EN13053 {
            get {
                return ResourceManager.GetString("EN13053", resourceCulture);
            }
        }
        public static string En13445 {
            get {
                return ResourceManager.GetString("En13445", resourceCulture);
            }
        }
        public static string Enable {
            get {
                return ResourceManager.GetString("Enable", resourceCulture);
            }
        }
        public static string EnableSaveOnPrintout {
            get {
                return ResourceManager.GetString("EnableSaveOnPrintout", resourceCulture);
            }
        }
        public static string ERP {
            get {
                return ResourceManager.GetString("ERP", resourceCulture);
            }
        }
        public static string ERP_EN13053 {
            get {
                return ResourceManager.GetString("ERP_EN13053", resourceCulture);
            }
        }
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        public static string ErrorItemDeprecation {
            get {
                return ResourceManager.GetString("ErrorItemDeprecation", resourceCulture);
            }
        }
        public static string Essotherm500 {
            get {
                return ResourceManager.GetString("Essotherm500", resourceCulture);
            }
        }
        public static string ETAM {
            get {
                return ResourceManager.GetString("ETAM", resourceCulture);
            }
        }
        public static string EtamOnNonCuCoil {
            get {
                return ResourceManager.GetString("EtamOnNonCuCoil", resourceCulture);
            }
        }
        public static string EtamWeightTooHigh {
            get {
                return ResourceManager.GetString("EtamWeightTooHigh", resourceCulture);
            }
        }
        public static string EtamWithDoublePhase {
            get {
                return ResourceManager.GetString("EtamWithDoublePhase", resourceCulture);
            }
        }
        public static string EuroEach {
            get {
                return ResourceManager.GetString("EuroEach", resourceCulture);
            }
        }
        public static string EuroSign {
            get {
                return ResourceManager.GetString("EuroSign", resourceCulture);
            }
        }
        public static string EuroTotal {
            get {
                return ResourceManager.GetString("EuroTotal", resourceCulture);
            }
        }
        public static string EvapMode {
            get {
                return ResourceManager.GetString("EvapMode", resourceCulture);
            }
        }
        public static string EvapPressShort {
            get {
                return ResourceManager.GetString("EvapPressShort", resourceCulture);
            }
        }
        public static string EvapPressure {
            get {
                return ResourceManager.GetString("EvapPressure", resourceCulture);
            }
        }
        public static string EvapTemperature {
            get {
                return ResourceManager.GetString("EvapTemperature", resourceCulture);
            }
        }
        public static string EvapTemperatureDropOutOfRange {
            get {
                return ResourceManager.GetString("EvapTemperatureDropOutOfRange", resourceCulture);
            }
        }
        public static string EvapTempPressOutOfRange {
            get {
                return ResourceManager.GetString("EvapTempPressOutOfRange", resourceCulture);
            }
        }
        public static string EvapTempShort {
            get {
                return ResourceManager.GetString("EvapTempShort", resourceCulture);
            }
        }
        public static string ExchSurface {
            get {
                return ResourceManager.GetString("ExchSurface", resourceCulture);
            }
        }
        public static string ExecutionNotes {
            get {
                return ResourceManager.GetString("ExecutionNotes", resourceCulture);
            }
        }
        public static string ExpiredStockItemsWarning {
            get {
                return ResourceManager.GetString("ExpiredStockItemsWarning", resourceCulture);
            }
        }
        public static string ExportAsTsv {
            get {
                return ResourceManager.GetString("ExportAsTsv", resourceCulture);
            }
        }
        public static string ExportedRows {
            get {
                return ResourceManager.GetString("ExportedRows", resourceCulture);
            }
        }
        public static string ExportProjectToFile {
            get {
                return ResourceManager.GetString("ExportProjectToFile", resourceCulture);
            }
        }
        public static string ExportReportAs {
            get {
                return ResourceManager.GetString("ExportReportAs", resourceCulture);
            }
        }
        public static string ExportSingleRow {
            get {
                return ResourceManager.GetString("ExportSingleRow", resourceCulture);
            }
        }
        public static string ExportSingleRsReportAs {
            get {
                return ResourceManager.GetString("ExportSingleRsReportAs", resourceCulture);
            }
        }
        public static string ExpressedIn {
            get {
                return ResourceManager.GetString("ExpressedIn", resourceCulture);
            }
        }
        public static string ExternalFluid {
            get {
                return ResourceManager.GetString("ExternalFluid", resourceCulture);
            }
        }
        public static string ExternalPlates {
            get {
                return ResourceManager.GetString("ExternalPlates", resourceCulture);
            }
        }
        public static string ExternalTempLabel {
            get {
                return ResourceManager.GetString("ExternalTempLabel", resourceCulture);
            }
        }
        public static string ExtFluidWorkPressure {
            get {
                return ResourceManager.GetString("ExtFluidWorkPressure", resourceCulture);
            }
        }
        public static string Extra {
            get {
                return ResourceManager.GetString("Extra", resourceCulture);
            }
        }
        public static string ExtraComponents {
            get {
                return ResourceManager.GetString("ExtraComponents", resourceCulture);
            }
        }
        public static string ExtraCost {
            get {
                return ResourceManager.GetString("ExtraCost", resourceCulture);
            }
        }
        public static string ExtraLength {
            get {
                return ResourceManager.GetString("ExtraLength", resourceCulture);
            }
        }
        public static string Extras {
            get {
                return ResourceManager.GetString("Extras", resourceCulture);
            }
        }
        public static string ExtraTempLabel {
            get {
                return ResourceManager.GetString("ExtraTempLabel", resourceCulture);
            }
        }
        public static string FaceAirVelocityOutOfRange {
            get {
                return ResourceManager.GetString("FaceAirVelocityOutOfRange", resourceCulture);
            }
        }
        public static string FAO {
            get {
                return ResourceManager.GetString("FAO", resourceCulture);
            }
        }
        public static string FarenheitSign {
            get {
                return ResourceManager.GetString("FarenheitSign", resourceCulture);
            }
        }
        public static string FedCircuitsMismatch {
            get {
                return ResourceManager.GetString("FedCircuitsMismatch", resourceCulture);
            }
        }
        public static string FedLines {
            get {
                return ResourceManager.GetString("FedLines", resourceCulture);
            }
        }
        public static string FileLoadDisabledInfo {
            get {
                return ResourceManager.GetString("FileLoadDisabledInfo", resourceCulture);
            }
        }
        public static string FileName {
            get {
                return ResourceManager.GetString("FileName", resourceCulture);
            }
        }
        public static string FileNotFound {
            get {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }
        public static string FileNotFoundError {
            get {
                return ResourceManager.GetString("FileNotFoundError", resourceCulture);
            }
        }
        public static string FilePath {
            get {
                return ResourceManager.GetString("FilePath", resourceCulture);
            }
        }
        public static string FileProjectEmptyWarning {
            get {
                return ResourceManager.GetString("FileProjectEmptyWarning", resourceCulture);
            }
        }
        public static string Fillet {
            get {
                return ResourceManager.GetString("Fillet", resourceCulture);
            }
        }
        public static string FinalSettings {
            get {
                return ResourceManager.GetString("FinalSettings", resourceCulture);
            }
        }
        public static string FinBlockTinning {
            get {
                return ResourceManager.GetString("FinBlockTinning", resourceCulture);
            }
        }
        public static string FinBlockTinningOnNonCuCoil {
            get {
                return ResourceManager.GetString("FinBlockTinningOnNonCuCoil", resourceCulture);
            }
        }
        public static string FinnedDepth {
            get {
                return ResourceManager.GetString("FinnedDepth", resourceCulture);
            }
        }
        public static string FinnedHeight {
            get {
                return ResourceManager.GetString("FinnedHeight", resourceCulture);
            }
        }
        public static string FinnedLength {
            get {
                return ResourceManager.GetString("FinnedLength", resourceCulture);
            }
        }
        public static string FinnedLengthHeight {
            get {
                return ResourceManager.GetString("FinnedLengthHeight", resourceCulture);
            }
        }
        public static string FinnedLengthShort {
            get {
                return ResourceManager.GetString("FinnedLengthShort", resourceCulture);
            }
        }
        public static string Fins {
            get {
                return ResourceManager.GetString("Fins", resourceCulture);
            }
        }
        public static string FinsBlock {
            get {
                return ResourceManager.GetString("FinsBlock", resourceCulture);
            }
        }
        public static string FinShape {
            get {
                return ResourceManager.GetString("FinShape", resourceCulture);
            }
        }
        public static string FinsPitch {
            get {
                return ResourceManager.GetString("FinsPitch", resourceCulture);
            }
        }
        public static string FinsPitchSign {
            get {
                return ResourceManager.GetString("FinsPitchSign", resourceCulture);
            }
        }
        public static string FinsSide {
            get {
                return ResourceManager.GetString("FinsSide", resourceCulture);
            }
        }
        public static string FinsThickness {
            get {
                return ResourceManager.GetString("FinsThickness", resourceCulture);
            }
        }
        public static string FinsTinning {
            get {
                return ResourceManager.GetString("FinsTinning", resourceCulture);
            }
        }
        public static string FinTinningOnNonCuCoil {
            get {
                return ResourceManager.GetString("FinTinningOnNonCuCoil", resourceCulture);
            }
        }
        public static string FirstName {
            get {
                return ResourceManager.GetString("FirstName", resourceCulture);
            }
        }
        public static string FirstSectionFeature {
            get {
                return ResourceManager.GetString("FirstSectionFeature", resourceCulture);
            }
        }
        public static string FlangePN16Pressure {
            get {
                return ResourceManager.GetString("FlangePN16Pressure", resourceCulture);
            }
        }
        public static string Flanges {
            get {
                return ResourceManager.GetString("Flanges", resourceCulture);
            }
        }
        public static string Flat {
            get {
                return ResourceManager.GetString("Flat", resourceCulture);
            }
        }
        public static string Flat_Cap___Header__dettaglio_VSR_ {
            get {
                return ResourceManager.GetString("Flat Cap / Header (dettaglio VSR)", resourceCulture);
            }
        }
        public static string FlatOrEllHeaderEndConn {
            get {
                return ResourceManager.GetString("FlatOrEllHeaderEndConn", resourceCulture);
            }
        }
        public static string FloatingExecution {
            get {
                return ResourceManager.GetString("FloatingExecution", resourceCulture);
            }
        }
        public static string FloatingFrame {
            get {
                return ResourceManager.GetString("FloatingFrame", resourceCulture);
            }
        }
        public static string FlowConfiguration {
            get {
                return ResourceManager.GetString("FlowConfiguration", resourceCulture);
            }
        }
        public static string FlowRate {
            get {
                return ResourceManager.GetString("FlowRate", resourceCulture);
            }
        }
        public static string FlowRateLiquid {
            get {
                return ResourceManager.GetString("FlowRateLiquid", resourceCulture);
            }
        }
        public static string FlowRateMass {
            get {
                return ResourceManager.GetString("FlowRateMass", resourceCulture);
            }
        }
        public static string FlowRateShort {
            get {
                return ResourceManager.GetString("FlowRateShort", resourceCulture);
            }
        }
        public static string FlowRateVol {
            get {
                return ResourceManager.GetString("FlowRateVol", resourceCulture);
            }
        }
        public static string FlowType {
            get {
                return ResourceManager.GetString("FlowType", resourceCulture);
            }
        }
        public static string Fluid {
            get {
                return ResourceManager.GetString("Fluid", resourceCulture);
            }
        }
        public static string FluidName {
            get {
                return ResourceManager.GetString("FluidName", resourceCulture);
            }
        }
        public static string FluidProperties {
            get {
                return ResourceManager.GetString("FluidProperties", resourceCulture);
            }
        }
        public static string FluidTempBelowFreezingPoint {
            get {
                return ResourceManager.GetString("FluidTempBelowFreezingPoint", resourceCulture);
            }
        }
        public static string Folders {
            get {
                return ResourceManager.GetString("Folders", resourceCulture);
            }
        }
        public static string ForDucts {
            get {
                return ResourceManager.GetString("ForDucts", resourceCulture);
            }
        }
        public static string ForProtection {
            get {
                return ResourceManager.GetString("ForProtection", resourceCulture);
            }
        }
        public static string FoulingFactor {
            get {
                return ResourceManager.GetString("FoulingFactor", resourceCulture);
            }
        }
        public static string FoulingFactorFins {
            get {
                return ResourceManager.GetString("FoulingFactorFins", resourceCulture);
            }
        }
        public static string FoulingFactorTubes {
            get {
                return ResourceManager.GetString("FoulingFactorTubes", resourceCulture);
            }
        }
        public static string Fpm {
            get {
                return ResourceManager.GetString("Fpm", resourceCulture);
            }
        }
        public static string Frame {
            get {
                return ResourceManager.GetString("Frame", resourceCulture);
            }
        }
        public static string FrameMaterial {
            get {
                return ResourceManager.GetString("FrameMaterial", resourceCulture);
            }
        }
        public static string FrameThickness {
            get {
                return ResourceManager.GetString("FrameThickness", resourceCulture);
            }
        }
        public static string FrameThicknessTooSmallAuto {
            get {
                return ResourceManager.GetString("FrameThicknessTooSmallAuto", resourceCulture);
            }
        }
        public static string FrameThicknessTooSmallManual {
            get {
                return ResourceManager.GetString("FrameThicknessTooSmallManual", resourceCulture);
            }
        }
        public static string FreezingPoint {
            get {
                return ResourceManager.GetString("FreezingPoint", resourceCulture);
            }
        }
        public static string FreonCond {
            get {
                return ResourceManager.GetString("FreonCond", resourceCulture);
            }
        }
        public static string FreonEvap {
            get {
                return ResourceManager.GetString("FreonEvap", resourceCulture);
            }
        }
        public static string FreonPressureDrop {
            get {
                return ResourceManager.GetString("FreonPressureDrop", resourceCulture);
            }
        }
        public static string FreonRev {
            get {
                return ResourceManager.GetString("FreonRev", resourceCulture);
            }
        }
        public static string FTASign {
            get {
                return ResourceManager.GetString("FTASign", resourceCulture);
            }
        }
        public static string FTBSign {
            get {
                return ResourceManager.GetString("FTBSign", resourceCulture);
            }
        }
        public static string FTCSign {
            get {
                return ResourceManager.GetString("FTCSign", resourceCulture);
            }
        }
        public static string Full_penetration_butt_weld {
            get {
                return ResourceManager.GetString("Full penetration butt weld", resourceCulture);
            }
        }
        public static string FullPenetration {
            get {
                return ResourceManager.GetString("FullPenetration", resourceCulture);
            }
        }
        public static string GallonPerHour {
            get {
                return ResourceManager.GetString("GallonPerHour", resourceCulture);
            }
        }
        public static string GallonPerMin {
            get {
                return ResourceManager.GetString("GallonPerMin", resourceCulture);
            }
        }
        public static string GalvanizationOnFloatingFrame {
            get {
                return ResourceManager.GetString("GalvanizationOnFloatingFrame", resourceCulture);
            }
        }
        public static string GalvanizationOnNonCsCoil {
            get {
                return ResourceManager.GetString("GalvanizationOnNonCsCoil", resourceCulture);
            }
        }
        public static string GalvanizedSteel {
            get {
                return ResourceManager.GetString("GalvanizedSteel", resourceCulture);
            }
        }
        public static string Galvanizing {
            get {
                return ResourceManager.GetString("Galvanizing", resourceCulture);
            }
        }
        public static string GasCircuits {
            get {
                return ResourceManager.GetString("GasCircuits", resourceCulture);
            }
        }
        public static string Gaskets {
            get {
                return ResourceManager.GetString("Gaskets", resourceCulture);
            }
        }
        public static string GeneralSupplyConditionsNote {
            get {
                return ResourceManager.GetString("GeneralSupplyConditionsNote", resourceCulture);
            }
        }
        public static string Geometry {
            get {
                return ResourceManager.GetString("Geometry", resourceCulture);
            }
        }
        public static string GlobalDeliveryDateChange {
            get {
                return ResourceManager.GetString("GlobalDeliveryDateChange", resourceCulture);
            }
        }
        public static string Glycol {
            get {
                return ResourceManager.GetString("Glycol", resourceCulture);
            }
        }
        public static string Gmaw {
            get {
                return ResourceManager.GetString("Gmaw", resourceCulture);
            }
        }
        public static string GoodsRendered {
            get {
                return ResourceManager.GetString("GoodsRendered", resourceCulture);
            }
        }
        public static string GoverningLaws {
            get {
                return ResourceManager.GetString("GoverningLaws", resourceCulture);
            }
        }
        public static string GR112 {
            get {
                return ResourceManager.GetString("GR112", resourceCulture);
            }
        }
        public static string GR113 {
            get {
                return ResourceManager.GetString("GR113", resourceCulture);
            }
        }
        public static string GR114 {
            get {
                return ResourceManager.GetString("GR114", resourceCulture);
            }
        }
        public static string GR115 {
            get {
                return ResourceManager.GetString("GR115", resourceCulture);
            }
        }
        public static string GR116 {
            get {
                return ResourceManager.GetString("GR116", resourceCulture);
            }
        }
        public static string GR117 {
            get {
                return ResourceManager.GetString("GR117", resourceCulture);
            }
        }
        public static string GR118 {
            get {
                return ResourceManager.GetString("GR118", resourceCulture);
            }
        }
        public static string GR119 {
            get {
                return ResourceManager.GetString("GR119", resourceCulture);
            }
        }
        public static string GR120 {
            get {
                return ResourceManager.GetString("GR120", resourceCulture);
            }
        }
        public static string GR121 {
            get {
                return ResourceManager.GetString("GR121", resourceCulture);
            }
        }
        public static string GR122 {
            get {
                return ResourceManager.GetString("GR122", resourceCulture);
            }
        }
        public static string GR123 {
            get {
                return ResourceManager.GetString("GR123", resourceCulture);
            }
        }
        public static string GR124 {
            get {
                return ResourceManager.GetString("GR124", resourceCulture);
            }
        }
        public static string GR125 {
            get {
                return ResourceManager.GetString("GR125", resourceCulture);
            }
        }
        public static string GR126 {
            get {
                return ResourceManager.GetString("GR126", resourceCulture);
            }
        }
        public static string GR127 {
            get {
                return ResourceManager.GetString("GR127", resourceCulture);
            }
        }
        public static string GR128 {
            get {
                return ResourceManager.GetString("GR128", resourceCulture);
            }
        }
        public static string GR129 {
            get {
                return ResourceManager.GetString("GR129", resourceCulture);
            }
        }
        public static string GR130 {
            get {
                return ResourceManager.GetString("GR130", resourceCulture);
            }
        }
        public static string Graphs {
            get {
                return ResourceManager.GetString("Graphs", resourceCulture);
            }
        }
        public static string GroovedConnectionEnd {
            get {
                return ResourceManager.GetString("GroovedConnectionEnd", resourceCulture);
            }
        }
        public static string Group {
            get {
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }
        public static string Gtaw {
            get {
                return ResourceManager.GetString("Gtaw", resourceCulture);
            }
        }
        public static string GTAW_between_metal_sheets {
            get {
                return ResourceManager.GetString("GTAW between metal sheets", resourceCulture);
            }
        }
        public static string HeadBendFrame {
            get {
                return ResourceManager.GetString("HeadBendFrame", resourceCulture);
            }
        }
        public static string HeaderLegConn {
            get {
                return ResourceManager.GetString("HeaderLegConn", resourceCulture);
            }
        }
        public static string HeaderPedCategoryOutOfRange {
            get {
                return ResourceManager.GetString("HeaderPedCategoryOutOfRange", resourceCulture);
            }
        }
        public static string Headers {
            get {
                return ResourceManager.GetString("Headers", resourceCulture);
            }
        }
        public static string HeadersBends {
            get {
                return ResourceManager.GetString("HeadersBends", resourceCulture);
            }
        }
        public static string HeadersHeight {
            get {
                return ResourceManager.GetString("HeadersHeight", resourceCulture);
            }
        }
        public static string HeadersParts {
            get {
                return ResourceManager.GetString("HeadersParts", resourceCulture);
            }
        }
        public static string HeadersPlateFolderLength {
            get {
                return ResourceManager.GetString("HeadersPlateFolderLength", resourceCulture);
            }
        }
        public static string HeatExchangers {
            get {
                return ResourceManager.GetString("HeatExchangers", resourceCulture);
            }
        }
        public static string HeatTreatedWoodenBox {
            get {
                return ResourceManager.GetString("HeatTreatedWoodenBox", resourceCulture);
            }
        }
        public static string HeatTreatedWoodenCrate {
            get {
                return ResourceManager.GetString("HeatTreatedWoodenCrate", resourceCulture);
            }
        }
        public static string Height {
            get {
                return ResourceManager.GetString("Height", resourceCulture);
            }
        }
        public static string Heresite {
            get {
                return ResourceManager.GetString("Heresite", resourceCulture);
            }
        }
        public static string HeresiteUV {
            get {
                return ResourceManager.GetString("HeresiteUV", resourceCulture);
            }
        }
        public static string HesImported {
            get {
                return ResourceManager.GetString("HesImported", resourceCulture);
            }
        }
        public static string HeWithSameOrderLineId {
            get {
                return ResourceManager.GetString("HeWithSameOrderLineId", resourceCulture);
            }
        }
        public static string HighEffCirc {
            get {
                return ResourceManager.GetString("HighEffCirc", resourceCulture);
            }
        }
        public static string HighPressureEvaporator {
            get {
                return ResourceManager.GetString("HighPressureEvaporator", resourceCulture);
            }
        }
        public static string Horizontal {
            get {
                return ResourceManager.GetString("Horizontal", resourceCulture);
            }
        }
        public static string HorizontalSupports {
            get {
                return ResourceManager.GetString("HorizontalSupports", resourceCulture);
            }
        }
        public static string HumidityRatio {
            get {
                return ResourceManager.GetString("HumidityRatio", resourceCulture);
            }
        }
        public static string HVACorRefr {
            get {
                return ResourceManager.GetString("HVACorRefr", resourceCulture);
            }
        }
        public static string Hydraulic {
            get {
                return ResourceManager.GetString("Hydraulic", resourceCulture);
            }
        }
        public static string HydraulicTestOnExpCond {
            get {
                return ResourceManager.GetString("HydraulicTestOnExpCond", resourceCulture);
            }
        }
        public static string ID {
            get {
                return ResourceManager.GetString("ID", resourceCulture);
            }
        }
        public static string IdElement {
            get {
                return ResourceManager.GetString("IdElement", resourceCulture);
            }
        }
        public static string ImmersionTestSizeExceededWarning {
            get {
                return ResourceManager.GetString("ImmersionTestSizeExceededWarning", resourceCulture);
            }
        }
        public static string ImmersionTestSizeWarning {
            get {
                return ResourceManager.GetString("ImmersionTestSizeWarning", resourceCulture);
            }
        }
        public static string Imperial {
            get {
                return ResourceManager.GetString("Imperial", resourceCulture);
            }
        }
        public static string ImportAsCustomerSign {
            get {
                return ResourceManager.GetString("ImportAsCustomerSign", resourceCulture);
            }
        }
        public static string ImportAsZALRIROSign {
            get {
                return ResourceManager.GetString("ImportAsZALRIROSign", resourceCulture);
            }
        }
        public static string ImportAsTemplate {
            get {
                return ResourceManager.GetString("ImportAsTemplate", resourceCulture);
            }
        }
        public static string ImportCustomers {
            get {
                return ResourceManager.GetString("ImportCustomers", resourceCulture);
            }
        }
        public static string ImportFromOCR {
            get {
                return ResourceManager.GetString("ImportFromOCR", resourceCulture);
            }
        }
        public static string ImportFromReferences {
            get {
                return ResourceManager.GetString("ImportFromReferences", resourceCulture);
            }
        }
        public static string ImportHeatExchangersFromFile {
            get {
                return ResourceManager.GetString("ImportHeatExchangersFromFile", resourceCulture);
            }
        }
        public static string ImportHeatExchangersFromText {
            get {
                return ResourceManager.GetString("ImportHeatExchangersFromText", resourceCulture);
            }
        }
        public static string ImportRecoverySystemsFromFile {
            get {
                return ResourceManager.GetString("ImportRecoverySystemsFromFile", resourceCulture);
            }
        }
        public static string In {
            get {
                return ResourceManager.GetString("In", resourceCulture);
            }
        }
        public static string InchesSign {
            get {
                return ResourceManager.GetString("InchesSign", resourceCulture);
            }
        }
        public static string Inclined {
            get {
                return ResourceManager.GetString("Inclined", resourceCulture);
            }
        }
        public static string Included {
            get {
                return ResourceManager.GetString("Included", resourceCulture);
            }
        }
        public static string Industrial {
            get {
                return ResourceManager.GetString("Industrial", resourceCulture);
            }
        }
        public static string Info {
            get {
                return ResourceManager.GetString("Info", resourceCulture);
            }
        }
        public static string Inlet {
            get {
                return ResourceManager.GetString("Inlet", resourceCulture);
            }
        }
        public static string InletHumidity {
            get {
                return ResourceManager.GetString("InletHumidity", resourceCulture);
            }
        }
        public static string Inlets {
            get {
                return ResourceManager.GetString("Inlets", resourceCulture);
            }
        }
        public static string InletTemp {
            get {
                return ResourceManager.GetString("InletTemp", resourceCulture);
            }
        }
        public static string InletTemperature {
            get {
                return ResourceManager.GetString("InletTemperature", resourceCulture);
            }
        }
        public static string InletTitle {
            get {
                return ResourceManager.GetString("InletTitle", resourceCulture);
            }
        }
        public static string InnerVol {
            get {
                return ResourceManager.GetString("InnerVol", resourceCulture);
            }
        }
        public static string InnerVolume {
            get {
                return ResourceManager.GetString("InnerVolume", resourceCulture);
            }
        }
        public static string InOutletCountNotConsistent {
            get {
                return ResourceManager.GetString("InOutletCountNotConsistent", resourceCulture);
            }
        }
        public static string InoxPickling {
            get {
                return ResourceManager.GetString("InoxPickling", resourceCulture);
            }
        }
        public static string Inputs {
            get {
                return ResourceManager.GetString("Inputs", resourceCulture);
            }
        }
        public static string InsertOrderLines {
            get {
                return ResourceManager.GetString("InsertOrderLines", resourceCulture);
            }
        }
        public static string InspectionDays {
            get {
                return ResourceManager.GetString("InspectionDays", resourceCulture);
            }
        }
        public static string InspectionSocket {
            get {
                return ResourceManager.GetString("InspectionSocket", resourceCulture);
            }
        }
        public static string IntermediateSupports {
            get {
                return ResourceManager.GetString("IntermediateSupports", resourceCulture);
            }
        }
        public static string IntermediateTrays {
            get {
                return ResourceManager.GetString("IntermediateTrays", resourceCulture);
            }
        }
        public static string InternalFluid {
            get {
                return ResourceManager.GetString("InternalFluid", resourceCulture);
            }
        }
        public static string InternalLaminarFlow {
            get {
                return ResourceManager.GetString("InternalLaminarFlow", resourceCulture);
            }
        }
        public static string InternalNotes {
            get {
                return ResourceManager.GetString("InternalNotes", resourceCulture);
            }
        }
        public static string InternalOnly {
            get {
                return ResourceManager.GetString("InternalOnly", resourceCulture);
            }
        }
        public static string InternalTempLabel {
            get {
                return ResourceManager.GetString("InternalTempLabel", resourceCulture);
            }
        }
        public static string InvalidCondTempPress {
            get {
                return ResourceManager.GetString("InvalidCondTempPress", resourceCulture);
            }
        }
        public static string InvalidCustomerCertificate {
            get {
                return ResourceManager.GetString("InvalidCustomerCertificate", resourceCulture);
            }
        }
        public static string InvalidDeliveryDate {
            get {
                return ResourceManager.GetString("InvalidDeliveryDate", resourceCulture);
            }
        }
        public static string InvalidEvapCondTempPress {
            get {
                return ResourceManager.GetString("InvalidEvapCondTempPress", resourceCulture);
            }
        }
        public static string InvalidEvapTempPress {
            get {
                return ResourceManager.GetString("InvalidEvapTempPress", resourceCulture);
            }
        }
        public static string InvalidFirstInputType {
            get {
                return ResourceManager.GetString("InvalidFirstInputType", resourceCulture);
            }
        }
        public static string InvalidHeFormat {
            get {
                return ResourceManager.GetString("InvalidHeFormat", resourceCulture);
            }
        }
        public static string InvalidHeFormatMessage {
            get {
                return ResourceManager.GetString("InvalidHeFormatMessage", resourceCulture);
            }
        }
        public static string InvalidLogoFile {
            get {
                return ResourceManager.GetString("InvalidLogoFile", resourceCulture);
            }
        }
        public static string InvalidRowIds {
            get {
                return ResourceManager.GetString("InvalidRowIds", resourceCulture);
            }
        }
        public static string InvalidSecondInputType {
            get {
                return ResourceManager.GetString("InvalidSecondInputType", resourceCulture);
            }
        }
        public static string InvalidSplitFormat {
            get {
                return ResourceManager.GetString("InvalidSplitFormat", resourceCulture);
            }
        }
        public static string InvalidSubcooling {
            get {
                return ResourceManager.GetString("InvalidSubcooling", resourceCulture);
            }
        }
        public static string InvalidSuperheating {
            get {
                return ResourceManager.GetString("InvalidSuperheating", resourceCulture);
            }
        }
        public static string InvalidT1KFile {
            get {
                return ResourceManager.GetString("InvalidT1KFile", resourceCulture);
            }
        }
        public static string InvalidWorkingPosition {
            get {
                return ResourceManager.GetString("InvalidWorkingPosition", resourceCulture);
            }
        }
        public static string ItemNotInStock {
            get {
                return ResourceManager.GetString("ItemNotInStock", resourceCulture);
            }
        }
        public static string Items {
            get {
                return ResourceManager.GetString("Items", resourceCulture);
            }
        }
        public static string Joint_Technology {
            get {
                return ResourceManager.GetString("Joint Technology", resourceCulture);
            }
        }
        public static string Joint_Type {
            get {
                return ResourceManager.GetString("Joint Type", resourceCulture);
            }
        }
        public static string Joints {
            get {
                return ResourceManager.GetString("Joints", resourceCulture);
            }
        }
        public static string JointsTotalCost {
            get {
                return ResourceManager.GetString("JointsTotalCost", resourceCulture);
            }
        }
        public static string JointsTotalTime {
            get {
                return ResourceManager.GetString("JointsTotalTime", resourceCulture);
            }
        }
        public static string JointTechnology {
            get {
                return ResourceManager.GetString("JointTechnology", resourceCulture);
            }
        }
        public static string JointType {
            get {
                return ResourceManager.GetString("JointType", resourceCulture);
            }
        }
        public static string JoulePerKgKSign {
            get {
                return ResourceManager.GetString("JoulePerKgKSign", resourceCulture);
            }
        }
        public static string KelvinSign {
            get {
                return ResourceManager.GetString("KelvinSign", resourceCulture);
            }
        }
        public static string kgm3Sign {
            get {
                return ResourceManager.GetString("kgm3Sign", resourceCulture);
            }
        }
        public static string KgPerHour {
            get {
                return ResourceManager.GetString("KgPerHour", resourceCulture);
            }
        }
        public static string KgPerSec {
            get {
                return ResourceManager.GetString("KgPerSec", resourceCulture);
            }
        }
        public static string kgPerSquareCm {
            get {
                return ResourceManager.GetString("kgPerSquareCm", resourceCulture);
            }
        }
        public static string KgSign {
            get {
                return ResourceManager.GetString("KgSign", resourceCulture);
            }
        }
        public static string KiloCalHourSign {
            get {
                return ResourceManager.GetString("KiloCalHourSign", resourceCulture);
            }
        }
        public static string KiloPascalSign {
            get {
                return ResourceManager.GetString("KiloPascalSign", resourceCulture);
            }
        }
        public static string KiloWatt {
            get {
                return ResourceManager.GetString("KiloWatt", resourceCulture);
            }
        }
        public static string kPa {
            get {
                return ResourceManager.GetString("kPa", resourceCulture);
            }
        }
        public static string Labels {
            get {
                return ResourceManager.GetString("Labels", resourceCulture);
            }
        }
        public static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }
        public static string Lap_joint {
            get {
                return ResourceManager.GetString("Lap joint", resourceCulture);
            }
        }
        public static string LapJoint {
            get {
                return ResourceManager.GetString("LapJoint", resourceCulture);
            }
        }
        public static string LapJointFemale {
            get {
                return ResourceManager.GetString("LapJointFemale", resourceCulture);
            }
        }
        public static string LapJointFlange_LoosePlateFlange {
            get {
                return ResourceManager.GetString("LapJointFlange_LoosePlateFlange", resourceCulture);
            }
        }
        public static string LapJointMale {
            get {
                return ResourceManager.GetString("LapJointMale", resourceCulture);
            }
        }
        public static string LapJointPlainEnd {
            get {
                return ResourceManager.GetString("LapJointPlainEnd", resourceCulture);
            }
        }
        public static string LapJointStubEnd {
            get {
                return ResourceManager.GetString("LapJointStubEnd", resourceCulture);
            }
        }
        public static string LastModificationDate {
            get {
                return ResourceManager.GetString("LastModificationDate", resourceCulture);
            }
        }
        public static string LastName {
            get {
                return ResourceManager.GetString("LastName", resourceCulture);
            }
        }
        public static string LastRateUpdate {
            get {
                return ResourceManager.GetString("LastRateUpdate", resourceCulture);
            }
        }
        public static string LatentCapacityLabel {
            get {
                return ResourceManager.GetString("LatentCapacityLabel", resourceCulture);
            }
        }
        public static string LB {
            get {
                return ResourceManager.GetString("LB", resourceCulture);
            }
        }
        public static string Legs {
            get {
                return ResourceManager.GetString("Legs", resourceCulture);
            }
        }
        public static string LegsSockets {
            get {
                return ResourceManager.GetString("LegsSockets", resourceCulture);
            }
        }
        public static string Length {
            get {
                return ResourceManager.GetString("Length", resourceCulture);
            }
        }
        public static string Liquid {
            get {
                return ResourceManager.GetString("Liquid", resourceCulture);
            }
        }
        public static string LiquidInletTemp {
            get {
                return ResourceManager.GetString("LiquidInletTemp", resourceCulture);
            }
        }
        public static string LiquidTubeVelocity {
            get {
                return ResourceManager.GetString("LiquidTubeVelocity", resourceCulture);
            }
        }
        public static string LitersPerHour {
            get {
                return ResourceManager.GetString("LitersPerHour", resourceCulture);
            }
        }
        public static string Loading {
            get {
                return ResourceManager.GetString("Loading", resourceCulture);
            }
        }
        public static string Local {
            get {
                return ResourceManager.GetString("Local", resourceCulture);
            }
        }
        public static string LocalInternal {
            get {
                return ResourceManager.GetString("LocalInternal", resourceCulture);
            }
        }
        public static string Logout {
            get {
                return ResourceManager.GetString("Logout", resourceCulture);
            }
        }
        public static string LooseItems {
            get {
                return ResourceManager.GetString("LooseItems", resourceCulture);
            }
        }
        public static string MachineWide {
            get {
                return ResourceManager.GetString("MachineWide", resourceCulture);
            }
        }
        public static string Main {
            get {
                return ResourceManager.GetString("Main", resourceCulture);
            }
        }
        public static string ManageLooseItems {
            get {
                return ResourceManager.GetString("ManageLooseItems", resourceCulture);
            }
        }
        public static string ManualCircuitsCount {
            get {
                return ResourceManager.GetString("ManualCircuitsCount", resourceCulture);
            }
        }
        public static string ManualHeaderSolutionNotFound {
            get {
                return ResourceManager.GetString("ManualHeaderSolutionNotFound", resourceCulture);
            }
        }
        public static string ManualQuoteValChange {
            get {
                return ResourceManager.GetString("ManualQuoteValChange", resourceCulture);
            }
        }
        public static string ManualSelection {
            get {
                return ResourceManager.GetString("ManualSelection", resourceCulture);
            }
        }
        public static string ManufacturerStd {
            get {
                return ResourceManager.GetString("ManufacturerStd", resourceCulture);
            }
        }
        public static string Manufacturing {
            get {
                return ResourceManager.GetString("Manufacturing", resourceCulture);
            }
        }
        public static string ManufTotalLaborCost {
            get {
                return ResourceManager.GetString("ManufTotalLaborCost", resourceCulture);
            }
        }
        public static string ManufTotalLaborTime {
            get {
                return ResourceManager.GetString("ManufTotalLaborTime", resourceCulture);
            }
        }
        public static string MarginOptions {
            get {
                return ResourceManager.GetString("MarginOptions", resourceCulture);
            }
        }
        public static string Material {
            get {
                return ResourceManager.GetString("Material", resourceCulture);
            }
        }
        public static string MaterialCertification {
            get {
                return ResourceManager.GetString("MaterialCertification", resourceCulture);
            }
        }
        public static string MaterialCertificationNorm {
            get {
                return ResourceManager.GetString("MaterialCertificationNorm", resourceCulture);
            }
        }
        public static string MaterialFinsNotCertified {
            get {
                return ResourceManager.GetString("MaterialFinsNotCertified", resourceCulture);
            }
        }
        public static string Materials {
            get {
                return ResourceManager.GetString("Materials", resourceCulture);
            }
        }
        public static string MaterialsTitle {
            get {
                return ResourceManager.GetString("MaterialsTitle", resourceCulture);
            }
        }
        public static string MaterialTubesNotCertified {
            get {
                return ResourceManager.GetString("MaterialTubesNotCertified", resourceCulture);
            }
        }
        public static string MaxPressOutOfRange {
            get {
                return ResourceManager.GetString("MaxPressOutOfRange", resourceCulture);
            }
        }
        public static string MaxPressure {
            get {
                return ResourceManager.GetString("MaxPressure", resourceCulture);
            }
        }
        public static string MaxPressureDrop {
            get {
                return ResourceManager.GetString("MaxPressureDrop", resourceCulture);
            }
        }
        public static string MaxTemperature {
            get {
                return ResourceManager.GetString("MaxTemperature", resourceCulture);
            }
        }
        public static string MaxTempOutOfRange {
            get {
                return ResourceManager.GetString("MaxTempOutOfRange", resourceCulture);
            }
        }
        public static string MaxWorkingPressure {
            get {
                return ResourceManager.GetString("MaxWorkingPressure", resourceCulture);
            }
        }
        public static string Mechanical {
            get {
                return ResourceManager.GetString("Mechanical", resourceCulture);
            }
        }
        public static string MechanicalCalculations {
            get {
                return ResourceManager.GetString("MechanicalCalculations", resourceCulture);
            }
        }
        public static string Metallic {
            get {
                return ResourceManager.GetString("Metallic", resourceCulture);
            }
        }
        public static string MeterPerSec {
            get {
                return ResourceManager.GetString("MeterPerSec", resourceCulture);
            }
        }
        public static string MillimetersSign {
            get {
                return ResourceManager.GetString("MillimetersSign", resourceCulture);
            }
        }
        public static string MinimumFinsPitch {
            get {
                return ResourceManager.GetString("MinimumFinsPitch", resourceCulture);
            }
        }
        public static string MinMaxTemp {
            get {
                return ResourceManager.GetString("MinMaxTemp", resourceCulture);
            }
        }
        public static string MinTemperature {
            get {
                return ResourceManager.GetString("MinTemperature", resourceCulture);
            }
        }
        public static string MinTempOutOfRange {
            get {
                return ResourceManager.GetString("MinTempOutOfRange", resourceCulture);
            }
        }
        public static string Miscellaneous {
            get {
                return ResourceManager.GetString("Miscellaneous", resourceCulture);
            }
        }
        public static string MiscTitle {
            get {
                return ResourceManager.GetString("MiscTitle", resourceCulture);
            }
        }
        public static string MissingCoilSectionIds {
            get {
                return ResourceManager.GetString("MissingCoilSectionIds", resourceCulture);
            }
        }
        public static string MixedProjectTypeInfo {
            get {
                return ResourceManager.GetString("MixedProjectTypeInfo", resourceCulture);
            }
        }
        public static string mmH2O {
            get {
                return ResourceManager.GetString("mmH2O", resourceCulture);
            }
        }
        public static string mmHg {
            get {
                return ResourceManager.GetString("mmHg", resourceCulture);
            }
        }
        public static string MonoOil {
            get {
                return ResourceManager.GetString("MonoOil", resourceCulture);
            }
        }
        public static string MonoWater {
            get {
                return ResourceManager.GetString("MonoWater", resourceCulture);
            }
        }
        public static string Mounting_assembly_operation_between_generic_parts {
            get {
                return ResourceManager.GetString("Mounting/assembly operation between generic parts", resourceCulture);
            }
        }
        public static string MSign {
            get {
                return ResourceManager.GetString("MSign", resourceCulture);
            }
        }
        public static string mtslm {
            get {
                return ResourceManager.GetString("mtslm", resourceCulture);
            }
        }
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        public static string NDE {
            get {
                return ResourceManager.GetString("NDE", resourceCulture);
            }
        }
        public static string NewHeatExchanger {
            get {
                return ResourceManager.GetString("NewHeatExchanger", resourceCulture);
            }
        }
        public static string NewPriceList {
            get {
                return ResourceManager.GetString("NewPriceList", resourceCulture);
            }
        }
        public static string NewRecoverySystem {
            get {
                return ResourceManager.GetString("NewRecoverySystem", resourceCulture);
            }
        }
        public static string NewThermCalc {
            get {
                return ResourceManager.GetString("NewThermCalc", resourceCulture);
            }
        }
        public static string NoCoatingButRecommended1 {
            get {
                return ResourceManager.GetString("NoCoatingButRecommended1", resourceCulture);
            }
        }
        public static string NoCoatingButRecommended2 {
            get {
                return ResourceManager.GetString("NoCoatingButRecommended2", resourceCulture);
            }
        }
        public static string NoGasCircuits {
            get {
                return ResourceManager.GetString("NoGasCircuits", resourceCulture);
            }
        }
        public static string NoHeatExchangerFromOrderLineId {
            get {
                return ResourceManager.GetString("NoHeatExchangerFromOrderLineId", resourceCulture);
            }
        }
        public static string NoHeHeatExchangersFoundInFile {
            get {
                return ResourceManager.GetString("NoHeHeatExchangersFoundInFile", resourceCulture);
            }
        }
        public static string NoHeHeatExchangersFoundInString {
            get {
                return ResourceManager.GetString("NoHeHeatExchangersFoundInString", resourceCulture);
            }
        }
        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        public static string NonExistingRowsFound {
            get {
                return ResourceManager.GetString("NonExistingRowsFound", resourceCulture);
            }
        }
        public static string NonStandardCircuitWarning {
            get {
                return ResourceManager.GetString("NonStandardCircuitWarning", resourceCulture);
            }
        }
        public static string NoPaintingWarning {
            get {
                return ResourceManager.GetString("NoPaintingWarning", resourceCulture);
            }
        }
        public static string NoPdfPrinterFound {
            get {
                return ResourceManager.GetString("NoPdfPrinterFound", resourceCulture);
            }
        }
        public static string NoPriceFactor {
            get {
                return ResourceManager.GetString("NoPriceFactor", resourceCulture);
            }
        }
        public static string NoPrinterFound {
            get {
                return ResourceManager.GetString("NoPrinterFound", resourceCulture);
            }
        }
        public static string NoRecoverySystemsFoundInFile {
            get {
                return ResourceManager.GetString("NoRecoverySystemsFoundInFile", resourceCulture);
            }
        }
        public static string Norm {
            get {
                return ResourceManager.GetString("Norm", resourceCulture);
            }
        }
        public static string Normal {
            get {
                return ResourceManager.GetString("Normal", resourceCulture);
            }
        }
        public static string Normatives {
            get {
                return ResourceManager.GetString("Normatives", resourceCulture);
            }
        }
        public static string NotApplicable {
            get {
                return ResourceManager.GetString("NotApplicable", resourceCulture);
            }
        }
        public static string NotAvailableSign {
            get {
                return ResourceManager.GetString("NotAvailableSign", resourceCulture);
            }
        }
        public static string Notes {
            get {
                return ResourceManager.GetString("Notes", resourceCulture);
            }
        }
        public static string NotRemovable {
            get {
                return ResourceManager.GetString("NotRemovable", resourceCulture);
            }
        }
        public static string NotStandardConstruction {
            get {
                return ResourceManager.GetString("NotStandardConstruction", resourceCulture);
            }
        }
        public static string NPTConnectionsNeeded {
            get {
                return ResourceManager.GetString("NPTConnectionsNeeded", resourceCulture);
            }
        }
        public static string NumberSign {
            get {
                return ResourceManager.GetString("NumberSign", resourceCulture);
            }
        }
        public static string OfferNr {
            get {
                return ResourceManager.GetString("OfferNr", resourceCulture);
            }
        }
        public static string OfferValidity {
            get {
                return ResourceManager.GetString("OfferValidity", resourceCulture);
            }
        }
        public static string Oil {
            get {
                return ResourceManager.GetString("Oil", resourceCulture);
            }
        }
        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        public static string On {
            get {
                return ResourceManager.GetString("On", resourceCulture);
            }
        }
        public static string OpenProjectsFolder {
            get {
                return ResourceManager.GetString("OpenProjectsFolder", resourceCulture);
            }
        }
        public static string OperatingConditions {
            get {
                return ResourceManager.GetString("OperatingConditions", resourceCulture);
            }
        }
        public static string OperatingManual {
            get {
                return ResourceManager.GetString("OperatingManual", resourceCulture);
            }
        }
        public static string OppositeInletBack {
            get {
                return ResourceManager.GetString("OppositeInletBack", resourceCulture);
            }
        }
        public static string OppositeInletFront {
            get {
                return ResourceManager.GetString("OppositeInletFront", resourceCulture);
            }
        }
        public static string OptimizationType {
            get {
                return ResourceManager.GetString("OptimizationType", resourceCulture);
            }
        }
        public static string Optimize {
            get {
                return ResourceManager.GetString("Optimize", resourceCulture);
            }
        }
        public static string OptimizeByAirPressureDrop {
            get {
                return ResourceManager.GetString("OptimizeByAirPressureDrop", resourceCulture);
            }
        }
        public static string OptimizeByInternalVolume {
            get {
                return ResourceManager.GetString("OptimizeByInternalVolume", resourceCulture);
            }
        }
        public static string OptimizeByPrice {
            get {
                return ResourceManager.GetString("OptimizeByPrice", resourceCulture);
            }
        }
        public static string OptimizeBySize {
            get {
                return ResourceManager.GetString("OptimizeBySize", resourceCulture);
            }
        }
        public static string OptimizeByVolume {
            get {
                return ResourceManager.GetString("OptimizeByVolume", resourceCulture);
            }
        }
        public static string OptimizeByWeight {
            get {
                return ResourceManager.GetString("OptimizeByWeight", resourceCulture);
            }
        }
        public static string OptimizeNone {
            get {
                return ResourceManager.GetString("OptimizeNone", resourceCulture);
            }
        }
        public static string Optimizer {
            get {
                return ResourceManager.GetString("Optimizer", resourceCulture);
            }
        }
        public static string OrderLine {
            get {
                return ResourceManager.GetString("OrderLine", resourceCulture);
            }
        }
        public static string OrderRow {
            get {
                return ResourceManager.GetString("OrderRow", resourceCulture);
            }
        }
        public static string OriginCertification {
            get {
                return ResourceManager.GetString("OriginCertification", resourceCulture);
            }
        }
        public static string Other {
            get {
                return ResourceManager.GetString("Other", resourceCulture);
            }
        }
        public static string OtherProcedures {
            get {
                return ResourceManager.GetString("OtherProcedures", resourceCulture);
            }
        }
        public static string OtherWorkingPoints {
            get {
                return ResourceManager.GetString("OtherWorkingPoints", resourceCulture);
            }
        }
        public static string Out {
            get {
                return ResourceManager.GetString("Out", resourceCulture);
            }
        }
        public static string Outlet {
            get {
                return ResourceManager.GetString("Outlet", resourceCulture);
            }
        }
        public static string OutletHumidity {
            get {
                return ResourceManager.GetString("OutletHumidity", resourceCulture);
            }
        }
        public static string Outlets {
            get {
                return ResourceManager.GetString("Outlets", resourceCulture);
            }
        }
        public static string OutletTemp {
            get {
                return ResourceManager.GetString("OutletTemp", resourceCulture);
            }
        }
        public static string OutletTemperature {
            get {
                return ResourceManager.GetString("OutletTemperature", resourceCulture);
            }
        }
        public static string Outputs {
            get {
                return ResourceManager.GetString("Outputs", resourceCulture);
            }
        }
        public static string Overall {
            get {
                return ResourceManager.GetString("Overall", resourceCulture);
            }
        }
        public static string OverallHeight {
            get {
                return ResourceManager.GetString("OverallHeight", resourceCulture);
            }
        }
        public static string OverallHeightOnly {
            get {
                return ResourceManager.GetString("OverallHeightOnly", resourceCulture);
            }
        }
        public static string OverallLength {
            get {
                return ResourceManager.GetString("OverallLength", resourceCulture);
            }
        }
        public static string OverallLengthHeight {
            get {
                return ResourceManager.GetString("OverallLengthHeight", resourceCulture);
            }
        }
        public static string OverallLengthOnly {
            get {
                return ResourceManager.GetString("OverallLengthOnly", resourceCulture);
            }
        }
        public static string P1Sign {
            get {
                return ResourceManager.GetString("P1Sign", resourceCulture);
            }
        }
        public static string P2Sign {
            get {
                return ResourceManager.GetString("P2Sign", resourceCulture);
            }
        }
        public static string Packing {
            get {
                return ResourceManager.GetString("Packing", resourceCulture);
            }
        }
        public static string Packing2 {
            get {
                return ResourceManager.GetString("Packing2", resourceCulture);
            }
        }
        public static string PackingGroup {
            get {
                return ResourceManager.GetString("PackingGroup", resourceCulture);
            }
        }
        public static string PackingList {
            get {
                return ResourceManager.GetString("PackingList", resourceCulture);
            }
        }
        public static string PackingList2 {
            get {
                return ResourceManager.GetString("PackingList2", resourceCulture);
            }
        }
        public static string PackingNotes {
            get {
                return ResourceManager.GetString("PackingNotes", resourceCulture);
            }
        }
        public static string Page {
            get {
                return ResourceManager.GetString("Page", resourceCulture);
            }
        }
        public static string Painting {
            get {
                return ResourceManager.GetString("Painting", resourceCulture);
            }
        }
        public static string PaintingEpoxy {
            get {
                return ResourceManager.GetString("PaintingEpoxy", resourceCulture);
            }
        }
        public static string PaintingHighTemp {
            get {
                return ResourceManager.GetString("PaintingHighTemp", resourceCulture);
            }
        }
        public static string PaintingHighTempZinc {
            get {
                return ResourceManager.GetString("PaintingHighTempZinc", resourceCulture);
            }
        }
        public static string PaintingPartFrameError {
            get {
                return ResourceManager.GetString("PaintingPartFrameError", resourceCulture);
            }
        }
        public static string PaintingPartHeadersError {
            get {
                return ResourceManager.GetString("PaintingPartHeadersError", resourceCulture);
            }
        }
        public static string Pallet {
            get {
                return ResourceManager.GetString("Pallet", resourceCulture);
            }
        }
        public static string Parallelflow {
            get {
                return ResourceManager.GetString("Parallelflow", resourceCulture);
            }
        }
        public static string PascalPerSecSign {
            get {
                return ResourceManager.GetString("PascalPerSecSign", resourceCulture);
            }
        }
        public static string PascalSign {
            get {
                return ResourceManager.GetString("PascalSign", resourceCulture);
            }
        }
        public static string Payment {
            get {
                return ResourceManager.GetString("Payment", resourceCulture);
            }
        }
        public static string Pcs {
            get {
                return ResourceManager.GetString("Pcs", resourceCulture);
            }
        }
        public static string Ped {
            get {
                return ResourceManager.GetString("Ped", resourceCulture);
            }
        }
        public static string PedApplication {
            get {
                return ResourceManager.GetString("PedApplication", resourceCulture);
            }
        }
        public static string PedAsme {
            get {
                return ResourceManager.GetString("PedAsme", resourceCulture);
            }
        }
        public static string PedCategory {
            get {
                return ResourceManager.GetString("PedCategory", resourceCulture);
            }
        }
        public static string PedIsCalculatedManually {
            get {
                return ResourceManager.GetString("PedIsCalculatedManually", resourceCulture);
            }
        }
        public static string Performance {
            get {
                return ResourceManager.GetString("Performance", resourceCulture);
            }
        }
        public static string Pickling {
            get {
                return ResourceManager.GetString("Pickling", resourceCulture);
            }
        }
        public static string PicklingInfoPurchaseStage {
            get {
                return ResourceManager.GetString("PicklingInfoPurchaseStage", resourceCulture);
            }
        }
        public static string Pitch {
            get {
                return ResourceManager.GetString("Pitch", resourceCulture);
            }
        }
        public static string Plain {
            get {
                return ResourceManager.GetString("Plain", resourceCulture);
            }
        }
        public static string PlantSettings {
            get {
                return ResourceManager.GetString("PlantSettings", resourceCulture);
            }
        }
        public static string Plastic_deformation {
            get {
                return ResourceManager.GetString("Plastic deformation", resourceCulture);
            }
        }
        public static string Plates {
            get {
                return ResourceManager.GetString("Plates", resourceCulture);
            }
        }
        public static string PlatesThickness {
            get {
                return ResourceManager.GetString("PlatesThickness", resourceCulture);
            }
        }
        public static string PN {
            get {
                return ResourceManager.GetString("PN", resourceCulture);
            }
        }
        public static string PneumaticWithDryAir {
            get {
                return ResourceManager.GetString("PneumaticWithDryAir", resourceCulture);
            }
        }
        public static string PneumaticWithNitrogen {
            get {
                return ResourceManager.GetString("PneumaticWithNitrogen", resourceCulture);
            }
        }
        public static string Polymer {
            get {
                return ResourceManager.GetString("Polymer", resourceCulture);
            }
        }
        public static string PolymericCoatingCost {
            get {
                return ResourceManager.GetString("PolymericCoatingCost", resourceCulture);
            }
        }
        public static string Pos {
            get {
                return ResourceManager.GetString("Pos", resourceCulture);
            }
        }
        public static string PowerConsumption {
            get {
                return ResourceManager.GetString("PowerConsumption", resourceCulture);
            }
        }
        public static string PressedCollar {
            get {
                return ResourceManager.GetString("PressedCollar", resourceCulture);
            }
        }
        public static string Pressure {
            get {
                return ResourceManager.GetString("Pressure", resourceCulture);
            }
        }
        public static string PressureDrop {
            get {
                return ResourceManager.GetString("PressureDrop", resourceCulture);
            }
        }
        public static string PressureDropAir {
            get {
                return ResourceManager.GetString("PressureDropAir", resourceCulture);
            }
        }
        public static string PressureDropAirDry {
            get {
                return ResourceManager.GetString("PressureDropAirDry", resourceCulture);
            }
        }
        public static string PressureDropAirWetDry {
            get {
                return ResourceManager.GetString("PressureDropAirWetDry", resourceCulture);
            }
        }
        public static string PressureDropAirWP {
            get {
                return ResourceManager.GetString("PressureDropAirWP", resourceCulture);
            }
        }
        public static string PressureDropCapillars {
            get {
                return ResourceManager.GetString("PressureDropCapillars", resourceCulture);
            }
        }
        public static string PressureDropDistributors {
            get {
                return ResourceManager.GetString("PressureDropDistributors", resourceCulture);
            }
        }
        public static string PressureDropDry {
            get {
                return ResourceManager.GetString("PressureDropDry", resourceCulture);
            }
        }
        public static string PressureDropLiquid {
            get {
                return ResourceManager.GetString("PressureDropLiquid", resourceCulture);
            }
        }
        public static string Preview2D {
            get {
                return ResourceManager.GetString("Preview2D", resourceCulture);
            }
        }
        public static string Price {
            get {
                return ResourceManager.GetString("Price", resourceCulture);
            }
        }
        public static string PriceUnlockRowWarning {
            get {
                return ResourceManager.GetString("PriceUnlockRowWarning", resourceCulture);
            }
        }
        public static string PriceValidityExpired {
            get {
                return ResourceManager.GetString("PriceValidityExpired", resourceCulture);
            }
        }
        public static string PriceValidityExpiredWarning {
            get {
                return ResourceManager.GetString("PriceValidityExpiredWarning", resourceCulture);
            }
        }
        public static string PriceVariationTooHigh {
            get {
                return ResourceManager.GetString("PriceVariationTooHigh", resourceCulture);
            }
        }
        public static string PrintDrawings {
            get {
                return ResourceManager.GetString("PrintDrawings", resourceCulture);
            }
        }
        public static string ProcessGraph {
            get {
                return ResourceManager.GetString("ProcessGraph", resourceCulture);
            }
        }
        public static string Project {
            get {
                return ResourceManager.GetString("Project", resourceCulture);
            }
        }
        public static string ProjectCostExtra {
            get {
                return ResourceManager.GetString("ProjectCostExtra", resourceCulture);
            }
        }
        public static string ProjectDescription {
            get {
                return ResourceManager.GetString("ProjectDescription", resourceCulture);
            }
        }
        public static string ProjectDiscount {
            get {
                return ResourceManager.GetString("ProjectDiscount", resourceCulture);
            }
        }
        public static string ProjectExtra {
            get {
                return ResourceManager.GetString("ProjectExtra", resourceCulture);
            }
        }
        public static string ProjectId {
            get {
                return ResourceManager.GetString("ProjectId", resourceCulture);
            }
        }
        public static string ProjectModifiedExternally {
            get {
                return ResourceManager.GetString("ProjectModifiedExternally", resourceCulture);
            }
        }
        public static string ProjectModifiedExternallyMessage {
            get {
                return ResourceManager.GetString("ProjectModifiedExternallyMessage", resourceCulture);
            }
        }
        public static string PSI {
            get {
                return ResourceManager.GetString("PSI", resourceCulture);
            }
        }
        public static string PT {
            get {
                return ResourceManager.GetString("PT", resourceCulture);
            }
        }
        public static string QCP {
            get {
                return ResourceManager.GetString("QCP", resourceCulture);
            }
        }
        public static string QualityGraphXLabel {
            get {
                return ResourceManager.GetString("QualityGraphXLabel", resourceCulture);
            }
        }
        public static string QualityGraphYLabel {
            get {
                return ResourceManager.GetString("QualityGraphYLabel", resourceCulture);
            }
        }
        public static string QualityInlet {
            get {
                return ResourceManager.GetString("QualityInlet", resourceCulture);
            }
        }
        public static string QualityLabel {
            get {
                return ResourceManager.GetString("QualityLabel", resourceCulture);
            }
        }
        public static string Quantity {
            get {
                return ResourceManager.GetString("Quantity", resourceCulture);
            }
        }
        public static string QuantityLessThanZeroError {
            get {
                return ResourceManager.GetString("QuantityLessThanZeroError", resourceCulture);
            }
        }
        public static string R1234ze {
            get {
                return ResourceManager.GetString("R1234ze", resourceCulture);
            }
        }
        public static string R134A {
            get {
                return ResourceManager.GetString("R134A", resourceCulture);
            }
        }
        public static string R22 {
            get {
                return ResourceManager.GetString("R22", resourceCulture);
            }
        }
        public static string R290 {
            get {
                return ResourceManager.GetString("R290", resourceCulture);
            }
        }
        public static string R32 {
            get {
                return ResourceManager.GetString("R32", resourceCulture);
            }
        }
        public static string R404A {
            get {
                return ResourceManager.GetString("R404A", resourceCulture);
            }
        }
        public static string R407C {
            get {
                return ResourceManager.GetString("R407C", resourceCulture);
            }
        }
        public static string R407F {
            get {
                return ResourceManager.GetString("R407F", resourceCulture);
            }
        }
        public static string R410A {
            get {
                return ResourceManager.GetString("R410A", resourceCulture);
            }
        }
        public static string R448a {
            get {
                return ResourceManager.GetString("R448a", resourceCulture);
            }
        }
        public static string R449a {
            get {
                return ResourceManager.GetString("R449a", resourceCulture);
            }
        }
        public static string R452A {
            get {
                return ResourceManager.GetString("R452A", resourceCulture);
            }
        }
        public static string R454B {
            get {
                return ResourceManager.GetString("R454B", resourceCulture);
            }
        }
        public static string R454C {
            get {
                return ResourceManager.GetString("R454C", resourceCulture);
            }
        }
        public static string R507A {
            get {
                return ResourceManager.GetString("R507A", resourceCulture);
            }
        }
        public static string R513a {
            get {
                return ResourceManager.GetString("R513a", resourceCulture);
            }
        }
        public static string R717 {
            get {
                return ResourceManager.GetString("R717", resourceCulture);
            }
        }
        public static string Rating {
            get {
                return ResourceManager.GetString("Rating", resourceCulture);
            }
        }
        public static string RecentProjects {
            get {
                return ResourceManager.GetString("RecentProjects", resourceCulture);
            }
        }
        public static string Reduced {
            get {
                return ResourceManager.GetString("Reduced", resourceCulture);
            }
        }
        public static string Ref {
            get {
                return ResourceManager.GetString("Ref", resourceCulture);
            }
        }
        public static string Reference {
            get {
                return ResourceManager.GetString("Reference", resourceCulture);
            }
        }
        public static string ReferencesImportStatus {
            get {
                return ResourceManager.GetString("ReferencesImportStatus", resourceCulture);
            }
        }
        public static string RefTemp {
            get {
                return ResourceManager.GetString("RefTemp", resourceCulture);
            }
        }
        public static string ReinforcedHeatTreatedWoodenCrate {
            get {
                return ResourceManager.GetString("ReinforcedHeatTreatedWoodenCrate", resourceCulture);
            }
        }
        public static string ReinforcedPallet {
            get {
                return ResourceManager.GetString("ReinforcedPallet", resourceCulture);
            }
        }
        public static string ReinforcedWoodenCrate {
            get {
                return ResourceManager.GetString("ReinforcedWoodenCrate", resourceCulture);
            }
        }
        public static string RelHumidity {
            get {
                return ResourceManager.GetString("RelHumidity", resourceCulture);
            }
        }
        public static string RemakeNotes {
            get {
                return ResourceManager.GetString("RemakeNotes", resourceCulture);
            }
        }
        public static string RememberMe {
            get {
                return ResourceManager.GetString("RememberMe", resourceCulture);
            }
        }
        public static string Removable {
            get {
                return ResourceManager.GetString("Removable", resourceCulture);
            }
        }
        public static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }
        public static string RemoveCustomer {
            get {
                return ResourceManager.GetString("RemoveCustomer", resourceCulture);
            }
        }
        public static string RemoveCustomerWarning {
            get {
                return ResourceManager.GetString("RemoveCustomerWarning", resourceCulture);
            }
        }
        public static string Report {
            get {
                return ResourceManager.GetString("Report", resourceCulture);
            }
        }
        public static string ReportId {
            get {
                return ResourceManager.GetString("ReportId", resourceCulture);
            }
        }
        public static string Reserve {
            get {
                return ResourceManager.GetString("Reserve", resourceCulture);
            }
        }
        public static string Reset {
            get {
                return ResourceManager.GetString("Reset", resourceCulture);
            }
        }
        public static string ResetBatchCount {
            get {
                return ResourceManager.GetString("ResetBatchCount", resourceCulture);
            }
        }
        public static string RestartNeeded {
            get {
                return ResourceManager.GetString("RestartNeeded", resourceCulture);
            }
        }
        public static string ResumeRows {
            get {
                return ResourceManager.GetString("ResumeRows", resourceCulture);
            }
        }
        public static string ReturnPipe {
            get {
                return ResourceManager.GetString("ReturnPipe", resourceCulture);
            }
        }
        public static string ReturnToMainMenu {
            get {
                return ResourceManager.GetString("ReturnToMainMenu", resourceCulture);
            }
        }
        public static string Rev {
            get {
                return ResourceManager.GetString("Rev", resourceCulture);
            }
        }
        public static string Revision {
            get {
                return ResourceManager.GetString("Revision", resourceCulture);
            }
        }
        public static string RevisionShort {
            get {
                return ResourceManager.GetString("RevisionShort", resourceCulture);
            }
        }
        public static string RevMode {
            get {
                return ResourceManager.GetString("RevMode", resourceCulture);
            }
        }
        public static string ReynoldsNumber {
            get {
                return ResourceManager.GetString("ReynoldsNumber", resourceCulture);
            }
        }
        public static string RHIn {
            get {
                return ResourceManager.GetString("RHIn", resourceCulture);
            }
        }
        public static string RhInShort {
            get {
                return ResourceManager.GetString("RhInShort", resourceCulture);
            }
        }
        public static string RHOut {
            get {
                return ResourceManager.GetString("RHOut", resourceCulture);
            }
        }
        public static string RhOutShort {
            get {
                return ResourceManager.GetString("RhOutShort", resourceCulture);
            }
        }
        public static string Riveted {
            get {
                return ResourceManager.GetString("Riveted", resourceCulture);
            }
        }
        public static string Row {
            get {
                return ResourceManager.GetString("Row", resourceCulture);
            }
        }
        public static string RowLineIdZero {
            get {
                return ResourceManager.GetString("RowLineIdZero", resourceCulture);
            }
        }
        public static string Rows {
            get {
                return ResourceManager.GetString("Rows", resourceCulture);
            }
        }
        public static string RowsCount {
            get {
                return ResourceManager.GetString("RowsCount", resourceCulture);
            }
        }
        public static string RowsSign {
            get {
                return ResourceManager.GetString("RowsSign", resourceCulture);
            }
        }
        public static string RST {
            get {
                return ResourceManager.GetString("RST", resourceCulture);
            }
        }
        public static string RT {
            get {
                return ResourceManager.GetString("RT", resourceCulture);
            }
        }
        public static string S1Sign {
            get {
                return ResourceManager.GetString("S1Sign", resourceCulture);
            }
        }
        public static string S2Sign {
            get {
                return ResourceManager.GetString("S2Sign", resourceCulture);
            }
        }
        public static string Safety {
            get {
                return ResourceManager.GetString("Safety", resourceCulture);
            }
        }
        public static string SafetyOnCapacity {
            get {
                return ResourceManager.GetString("SafetyOnCapacity", resourceCulture);
            }
        }
        public static string SafetyOnSurface {
            get {
                return ResourceManager.GetString("SafetyOnSurface", resourceCulture);
            }
        }
        public static string Salami_slice_joint {
            get {
                return ResourceManager.GetString("Salami slice joint", resourceCulture);
            }
        }
        public static string SalamiHeaderConn {
            get {
                return ResourceManager.GetString("SalamiHeaderConn", resourceCulture);
            }
        }
        public static string SalesTerms {
            get {
                return ResourceManager.GetString("SalesTerms", resourceCulture);
            }
        }
        public static string SameFacing {
            get {
                return ResourceManager.GetString("SameFacing", resourceCulture);
            }
        }
        public static string SaveOk {
            get {
                return ResourceManager.GetString("SaveOk", resourceCulture);
            }
        }
        public static string SaveProject {
            get {
                return ResourceManager.GetString("SaveProject", resourceCulture);
            }
        }
        public static string Scarf {
            get {
                return ResourceManager.GetString("Scarf", resourceCulture);
            }
        }
        public static string Scheme {
            get {
                return ResourceManager.GetString("Scheme", resourceCulture);
            }
        }
        public static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }
        public static string SearchForAutoSavedProjects {
            get {
                return ResourceManager.GetString("SearchForAutoSavedProjects", resourceCulture);
            }
        }
        public static string SearchForRemake {
            get {
                return ResourceManager.GetString("SearchForRemake", resourceCulture);
            }
        }
        public static string SeaWater {
            get {
                return ResourceManager.GetString("SeaWater", resourceCulture);
            }
        }
        public static string Sections {
            get {
                return ResourceManager.GetString("Sections", resourceCulture);
            }
        }
        public static string SectionSpecific {
            get {
                return ResourceManager.GetString("SectionSpecific", resourceCulture);
            }
        }
        public static string SelectedCustomer {
            get {
                return ResourceManager.GetString("SelectedCustomer", resourceCulture);
            }
        }
        public static string SelectedRows {
            get {
                return ResourceManager.GetString("SelectedRows", resourceCulture);
            }
        }
        public static string SensibleCapacityLabel {
            get {
                return ResourceManager.GetString("SensibleCapacityLabel", resourceCulture);
            }
        }
        public static string SensibleHeatFactor {
            get {
                return ResourceManager.GetString("SensibleHeatFactor", resourceCulture);
            }
        }
        public static string SensibleHeatRatio {
            get {
                return ResourceManager.GetString("SensibleHeatRatio", resourceCulture);
            }
        }
        public static string Set_in_branch {
            get {
                return ResourceManager.GetString("Set in branch", resourceCulture);
            }
        }
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        public static string Shoulders {
            get {
                return ResourceManager.GetString("Shoulders", resourceCulture);
            }
        }
        public static string ShouldersFolderTooSmall {
            get {
                return ResourceManager.GetString("ShouldersFolderTooSmall", resourceCulture);
            }
        }
        public static string SI {
            get {
                return ResourceManager.GetString("SI", resourceCulture);
            }
        }
        public static string Single_fillet {
            get {
                return ResourceManager.GetString("Single fillet", resourceCulture);
            }
        }
        public static string Single_fillet_lap_joint {
            get {
                return ResourceManager.GetString("Single fillet lap joint", resourceCulture);
            }
        }
        public static string SinglePackaging {
            get {
                return ResourceManager.GetString("SinglePackaging", resourceCulture);
            }
        }
        public static string SingleUser {
            get {
                return ResourceManager.GetString("SingleUser", resourceCulture);
            }
        }
        public static string Size {
            get {
                return ResourceManager.GetString("Size", resourceCulture);
            }
        }
        public static string SlipOnFlange_PlateFlange {
            get {
                return ResourceManager.GetString("SlipOnFlange_PlateFlange", resourceCulture);
            }
        }
        public static string Sloped {
            get {
                return ResourceManager.GetString("Sloped", resourceCulture);
            }
        }
        public static string SlopedTubes {
            get {
                return ResourceManager.GetString("SlopedTubes", resourceCulture);
            }
        }
        public static string Smaw {
            get {
                return ResourceManager.GetString("Smaw", resourceCulture);
            }
        }
        public static string SolutionNotFound {
            get {
                return ResourceManager.GetString("SolutionNotFound", resourceCulture);
            }
        }
        public static string Solve {
            get {
                return ResourceManager.GetString("Solve", resourceCulture);
            }
        }
        public static string Specifications {
            get {
                return ResourceManager.GetString("Specifications", resourceCulture);
            }
        }
        public static string SpecificHeat {
            get {
                return ResourceManager.GetString("SpecificHeat", resourceCulture);
            }
        }
        public static string SplitCoil {
            get {
                return ResourceManager.GetString("SplitCoil", resourceCulture);
            }
        }
        public static string SplitIndexOutOfRange {
            get {
                return ResourceManager.GetString("SplitIndexOutOfRange", resourceCulture);
            }
        }
        public static string SpotWelded {
            get {
                return ResourceManager.GetString("SpotWelded", resourceCulture);
            }
        }
        public static string SquareMeter {
            get {
                return ResourceManager.GetString("SquareMeter", resourceCulture);
            }
        }
        public static string SquareMeterKelvinPerWatt {
            get {
                return ResourceManager.GetString("SquareMeterKelvinPerWatt", resourceCulture);
            }
        }
        public static string SquareMeterWattPerKelvin {
            get {
                return ResourceManager.GetString("SquareMeterWattPerKelvin", resourceCulture);
            }
        }
        public static string SS304L {
            get {
                return ResourceManager.GetString("SS304L", resourceCulture);
            }
        }
        public static string SS316L {
            get {
                return ResourceManager.GetString("SS316L", resourceCulture);
            }
        }
        public static string SSign {
            get {
                return ResourceManager.GetString("SSign", resourceCulture);
            }
        }
        public static string StackedCircuits {
            get {
                return ResourceManager.GetString("StackedCircuits", resourceCulture);
            }
        }
        public static string StackedSections {
            get {
                return ResourceManager.GetString("StackedSections", resourceCulture);
            }
        }
        public static string StainlessSteelLabel {
            get {
                return ResourceManager.GetString("StainlessSteelLabel", resourceCulture);
            }
        }
        public static string StandAloneModeWhenRemoteDbError {
            get {
                return ResourceManager.GetString("StandAloneModeWhenRemoteDbError", resourceCulture);
            }
        }
        public static string Standard {
            get {
                return ResourceManager.GetString("Standard", resourceCulture);
            }
        }
        public static string StandardMeterCubePerSecond {
            get {
                return ResourceManager.GetString("StandardMeterCubePerSecond", resourceCulture);
            }
        }
        public static string StandardMeterPerSecond {
            get {
                return ResourceManager.GetString("StandardMeterPerSecond", resourceCulture);
            }
        }
        public static string StartOptimizationWizard {
            get {
                return ResourceManager.GetString("StartOptimizationWizard", resourceCulture);
            }
        }
        public static string Steam {
            get {
                return ResourceManager.GetString("Steam", resourceCulture);
            }
        }
        public static string SteamCond {
            get {
                return ResourceManager.GetString("SteamCond", resourceCulture);
            }
        }
        public static string SteamProduction {
            get {
                return ResourceManager.GetString("SteamProduction", resourceCulture);
            }
        }
        public static string StockCode {
            get {
                return ResourceManager.GetString("StockCode", resourceCulture);
            }
        }
        public static string StockItemsTotalCost {
            get {
                return ResourceManager.GetString("StockItemsTotalCost", resourceCulture);
            }
        }
        public static string StockPricesVariation {
            get {
                return ResourceManager.GetString("StockPricesVariation", resourceCulture);
            }
        }
        public static string StopCalculation {
            get {
                return ResourceManager.GetString("StopCalculation", resourceCulture);
            }
        }
        public static string Subcooling {
            get {
                return ResourceManager.GetString("Subcooling", resourceCulture);
            }
        }
        public static string Success {
            get {
                return ResourceManager.GetString("Success", resourceCulture);
            }
        }
        public static string Summary {
            get {
                return ResourceManager.GetString("Summary", resourceCulture);
            }
        }
        public static string SummaryCond {
            get {
                return ResourceManager.GetString("SummaryCond", resourceCulture);
            }
        }
        public static string SummaryPerformances {
            get {
                return ResourceManager.GetString("SummaryPerformances", resourceCulture);
            }
        }
        public static string Superheating {
            get {
                return ResourceManager.GetString("Superheating", resourceCulture);
            }
        }
        public static string SuperSteamProd {
            get {
                return ResourceManager.GetString("SuperSteamProd", resourceCulture);
            }
        }
        public static string SuppliedLoose {
            get {
                return ResourceManager.GetString("SuppliedLoose", resourceCulture);
            }
        }
        public static string Supply {
            get {
                return ResourceManager.GetString("Supply", resourceCulture);
            }
        }
        public static string Supports {
            get {
                return ResourceManager.GetString("Supports", resourceCulture);
            }
        }
        public static string ELTERIA {
            get {
                return ResourceManager.GetString("ELTERIA", resourceCulture);
            }
        }
        public static string TBA {
            get {
                return ResourceManager.GetString("TBA", resourceCulture);
            }
        }
        public static string TBDSign {
            get {
                return ResourceManager.GetString("TBDSign", resourceCulture);
            }
        }
        public static string Temperature {
            get {
                return ResourceManager.GetString("Temperature", resourceCulture);
            }
        }
        public static string TemperatureTolerance {
            get {
                return ResourceManager.GetString("TemperatureTolerance", resourceCulture);
            }
        }
        public static string TemperatureToleranceOutOfRange {
            get {
                return ResourceManager.GetString("TemperatureToleranceOutOfRange", resourceCulture);
            }
        }
        public static string TempsGraphXLabel {
            get {
                return ResourceManager.GetString("TempsGraphXLabel", resourceCulture);
            }
        }
        public static string TempsGraphYLabel {
            get {
                return ResourceManager.GetString("TempsGraphYLabel", resourceCulture);
            }
        }
        public static string Test {
            get {
                return ResourceManager.GetString("Test", resourceCulture);
            }
        }
        public static string Testing {
            get {
                return ResourceManager.GetString("Testing", resourceCulture);
            }
        }
        public static string TestingAndInspections {
            get {
                return ResourceManager.GetString("TestingAndInspections", resourceCulture);
            }
        }
        public static string TestPressure {
            get {
                return ResourceManager.GetString("TestPressure", resourceCulture);
            }
        }
        public static string TestType {
            get {
                return ResourceManager.GetString("TestType", resourceCulture);
            }
        }
        public static string Therminol54 {
            get {
                return ResourceManager.GetString("Therminol54", resourceCulture);
            }
        }
        public static string Therminol66 {
            get {
                return ResourceManager.GetString("Therminol66", resourceCulture);
            }
        }
        public static string TherminolD12 {
            get {
                return ResourceManager.GetString("TherminolD12", resourceCulture);
            }
        }
        public static string Thermodynamics {
            get {
                return ResourceManager.GetString("Thermodynamics", resourceCulture);
            }
        }
        public static string ThermodynamicsAndMaterials {
            get {
                return ResourceManager.GetString("ThermodynamicsAndMaterials", resourceCulture);
            }
        }
        public static string ThermoWizard {
            get {
                return ResourceManager.GetString("ThermoWizard", resourceCulture);
            }
        }
        public static string ThermSummaryFlowRate {
            get {
                return ResourceManager.GetString("ThermSummaryFlowRate", resourceCulture);
            }
        }
        public static string ThermSummaryInletHum {
            get {
                return ResourceManager.GetString("ThermSummaryInletHum", resourceCulture);
            }
        }
        public static string ThermSummaryInletTemp {
            get {
                return ResourceManager.GetString("ThermSummaryInletTemp", resourceCulture);
            }
        }
        public static string ThermSummaryLiquidTubeVelocity {
            get {
                return ResourceManager.GetString("ThermSummaryLiquidTubeVelocity", resourceCulture);
            }
        }
        public static string ThermSummaryOutletHum {
            get {
                return ResourceManager.GetString("ThermSummaryOutletHum", resourceCulture);
            }
        }
        public static string ThermSummaryOutletTemp {
            get {
                return ResourceManager.GetString("ThermSummaryOutletTemp", resourceCulture);
            }
        }
        public static string ThermSummaryPressureDrop {
            get {
                return ResourceManager.GetString("ThermSummaryPressureDrop", resourceCulture);
            }
        }
        public static string ThermSummaryPressureDropGlide {
            get {
                return ResourceManager.GetString("ThermSummaryPressureDropGlide", resourceCulture);
            }
        }
        public static string ThermSummaryQualityInlet {
            get {
                return ResourceManager.GetString("ThermSummaryQualityInlet", resourceCulture);
            }
        }
        public static string ThermSummarySubcooling {
            get {
                return ResourceManager.GetString("ThermSummarySubcooling", resourceCulture);
            }
        }
        public static string ThermSummarySuperheating {
            get {
                return ResourceManager.GetString("ThermSummarySuperheating", resourceCulture);
            }
        }
        public static string ThermSummaryVaporTubeVelocity {
            get {
                return ResourceManager.GetString("ThermSummaryVaporTubeVelocity", resourceCulture);
            }
        }
        public static string Thickness {
            get {
                return ResourceManager.GetString("Thickness", resourceCulture);
            }
        }
        public static string ThreadedFlange {
            get {
                return ResourceManager.GetString("ThreadedFlange", resourceCulture);
            }
        }
        public static string TIn {
            get {
                return ResourceManager.GetString("TIn", resourceCulture);
            }
        }
        public static string Tinning {
            get {
                return ResourceManager.GetString("Tinning", resourceCulture);
            }
        }
        public static string TInShort {
            get {
                return ResourceManager.GetString("TInShort", resourceCulture);
            }
        }
        public static string TInShortAir {
            get {
                return ResourceManager.GetString("TInShortAir", resourceCulture);
            }
        }
        public static string TInShortLiquid {
            get {
                return ResourceManager.GetString("TInShortLiquid", resourceCulture);
            }
        }
        public static string Titanium {
            get {
                return ResourceManager.GetString("Titanium", resourceCulture);
            }
        }
        public static string TooManyGasCircuits {
            get {
                return ResourceManager.GetString("TooManyGasCircuits", resourceCulture);
            }
        }
        public static string TopInlet {
            get {
                return ResourceManager.GetString("TopInlet", resourceCulture);
            }
        }
        public static string TopShoulderFolderLength {
            get {
                return ResourceManager.GetString("TopShoulderFolderLength", resourceCulture);
            }
        }
        public static string TorchBrazing {
            get {
                return ResourceManager.GetString("TorchBrazing", resourceCulture);
            }
        }
        public static string TotalAmount {
            get {
                return ResourceManager.GetString("TotalAmount", resourceCulture);
            }
        }
        public static string TotalBendsCount {
            get {
                return ResourceManager.GetString("TotalBendsCount", resourceCulture);
            }
        }
        public static string TotalCost {
            get {
                return ResourceManager.GetString("TotalCost", resourceCulture);
            }
        }
        public static string TotalCount {
            get {
                return ResourceManager.GetString("TotalCount", resourceCulture);
            }
        }
        public static string TotalMachDeprCost {
            get {
                return ResourceManager.GetString("TotalMachDeprCost", resourceCulture);
            }
        }
        public static string TotalPressureDrop {
            get {
                return ResourceManager.GetString("TotalPressureDrop", resourceCulture);
            }
        }
        public static string Totals {
            get {
                return ResourceManager.GetString("Totals", resourceCulture);
            }
        }
        public static string TotalWeight {
            get {
                return ResourceManager.GetString("TotalWeight", resourceCulture);
            }
        }
        public static string TOut {
            get {
                return ResourceManager.GetString("TOut", resourceCulture);
            }
        }
        public static string TOutShortAir {
            get {
                return ResourceManager.GetString("TOutShortAir", resourceCulture);
            }
        }
        public static string TOutShortLiquid {
            get {
                return ResourceManager.GetString("TOutShortLiquid", resourceCulture);
            }
        }
        public static string Transport {
            get {
                return ResourceManager.GetString("Transport", resourceCulture);
            }
        }
        public static string TransportTypeNonStandard {
            get {
                return ResourceManager.GetString("TransportTypeNonStandard", resourceCulture);
            }
        }
        public static string Tube {
            get {
                return ResourceManager.GetString("Tube", resourceCulture);
            }
        }
        public static string Tubes {
            get {
                return ResourceManager.GetString("Tubes", resourceCulture);
            }
        }
        public static string TubesSide {
            get {
                return ResourceManager.GetString("TubesSide", resourceCulture);
            }
        }
        public static string TubesSign {
            get {
                return ResourceManager.GetString("TubesSign", resourceCulture);
            }
        }
        public static string TubesThickness {
            get {
                return ResourceManager.GetString("TubesThickness", resourceCulture);
            }
        }
        public static string TubesTinning {
            get {
                return ResourceManager.GetString("TubesTinning", resourceCulture);
            }
        }
        public static string TubeTinningOnNonCuCoil {
            get {
                return ResourceManager.GetString("TubeTinningOnNonCuCoil", resourceCulture);
            }
        }
        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        public static string UnappliedSettingsWarning {
            get {
                return ResourceManager.GetString("UnappliedSettingsWarning", resourceCulture);
            }
        }
        public static string UndefinedDate {
            get {
                return ResourceManager.GetString("UndefinedDate", resourceCulture);
            }
        }
        public static string UndefinedWorkingPosition {
            get {
                return ResourceManager.GetString("UndefinedWorkingPosition", resourceCulture);
            }
        }
        public static string UnitPrice {
            get {
                return ResourceManager.GetString("UnitPrice", resourceCulture);
            }
        }
        public static string UnitPriceZeroWarning {
            get {
                return ResourceManager.GetString("UnitPriceZeroWarning", resourceCulture);
            }
        }
        public static string Universal_joint_for_custom_pieces {
            get {
                return ResourceManager.GetString("Universal joint for custom pieces", resourceCulture);
            }
        }
        public static string UnlockRowWarning {
            get {
                return ResourceManager.GetString("UnlockRowWarning", resourceCulture);
            }
        }
        public static string UnvalidatedRecoverySystemsFound {
            get {
                return ResourceManager.GetString("UnvalidatedRecoverySystemsFound", resourceCulture);
            }
        }
        public static string UoMDewPointTemp {
            get {
                return ResourceManager.GetString("UoMDewPointTemp", resourceCulture);
            }
        }
        public static string UoMHumidityRatio {
            get {
                return ResourceManager.GetString("UoMHumidityRatio", resourceCulture);
            }
        }
        public static string UoMInMillimeters {
            get {
                return ResourceManager.GetString("UoMInMillimeters", resourceCulture);
            }
        }
        public static string UoMRelHumidity {
            get {
                return ResourceManager.GetString("UoMRelHumidity", resourceCulture);
            }
        }
        public static string UoMs {
            get {
                return ResourceManager.GetString("UoMs", resourceCulture);
            }
        }
        public static string UoMsGui {
            get {
                return ResourceManager.GetString("UoMsGui", resourceCulture);
            }
        }
        public static string UoMsReport {
            get {
                return ResourceManager.GetString("UoMsReport", resourceCulture);
            }
        }
        public static string UoMWetBulbTemp {
            get {
                return ResourceManager.GetString("UoMWetBulbTemp", resourceCulture);
            }
        }
        public static string UploadToWebPortal {
            get {
                return ResourceManager.GetString("UploadToWebPortal", resourceCulture);
            }
        }
        public static string UseBOMPrices {
            get {
                return ResourceManager.GetString("UseBOMPrices", resourceCulture);
            }
        }
        public static string UseCornerStiffeners {
            get {
                return ResourceManager.GetString("UseCornerStiffeners", resourceCulture);
            }
        }
        public static string UserComputedPed {
            get {
                return ResourceManager.GetString("UserComputedPed", resourceCulture);
            }
        }
        public static string UserDefFluidPropMissing {
            get {
                return ResourceManager.GetString("UserDefFluidPropMissing", resourceCulture);
            }
        }
        public static string UserDefined {
            get {
                return ResourceManager.GetString("UserDefined", resourceCulture);
            }
        }
        public static string UserGuide {
            get {
                return ResourceManager.GetString("UserGuide", resourceCulture);
            }
        }
        public static string UserInformation {
            get {
                return ResourceManager.GetString("UserInformation", resourceCulture);
            }
        }
        public static string Ustamp {
            get {
                return ResourceManager.GetString("Ustamp", resourceCulture);
            }
        }
        public static string UT {
            get {
                return ResourceManager.GetString("UT", resourceCulture);
            }
        }
        public static string Validate {
            get {
                return ResourceManager.GetString("Validate", resourceCulture);
            }
        }
        public static string ValidateAll {
            get {
                return ResourceManager.GetString("ValidateAll", resourceCulture);
            }
        }
        public static string ValidatedRows {
            get {
                return ResourceManager.GetString("ValidatedRows", resourceCulture);
            }
        }
        public static string ValidatedRowsFound {
            get {
                return ResourceManager.GetString("ValidatedRowsFound", resourceCulture);
            }
        }
        public static string ValidationAbsHumidityOutOfRange {
            get {
                return ResourceManager.GetString("ValidationAbsHumidityOutOfRange", resourceCulture);
            }
        }
        public static string ValidationAirFlowRateZero {
            get {
                return ResourceManager.GetString("ValidationAirFlowRateZero", resourceCulture);
            }
        }
        public static string ValidationAirInletTempsConsistent {
            get {
                return ResourceManager.GetString("ValidationAirInletTempsConsistent", resourceCulture);
            }
        }
        public static string ValidationAirInletTempTooClose {
            get {
                return ResourceManager.GetString("ValidationAirInletTempTooClose", resourceCulture);
            }
        }
        public static string ValidationAirTempOutOfRange {
            get {
                return ResourceManager.GetString("ValidationAirTempOutOfRange", resourceCulture);
            }
        }
        public static string ValidationBatchCountZero {
            get {
                return ResourceManager.GetString("ValidationBatchCountZero", resourceCulture);
            }
        }
        public static string ValidationCapacityTooHigh {
            get {
                return ResourceManager.GetString("ValidationCapacityTooHigh", resourceCulture);
            }
        }
        public static string ValidationCapacityZero {
            get {
                return ResourceManager.GetString("ValidationCapacityZero", resourceCulture);
            }
        }
        public static string ValidationCircuitationNotAllowed {
            get {
                return ResourceManager.GetString("ValidationCircuitationNotAllowed", resourceCulture);
            }
        }
        public static string ValidationCircuitsZero {
            get {
                return ResourceManager.GetString("ValidationCircuitsZero", resourceCulture);
            }
        }
        public static string ValidationDewPointOutOfRange {
            get {
                return ResourceManager.GetString("ValidationDewPointOutOfRange", resourceCulture);
            }
        }
        public static string ValidationDummyOk {
            get {
                return ResourceManager.GetString("ValidationDummyOk", resourceCulture);
            }
        }
        public static string ValidationEfficiencyOutOfRange {
            get {
                return ResourceManager.GetString("ValidationEfficiencyOutOfRange", resourceCulture);
            }
        }
        public static string ValidationERPAirFlowRateOutOfRange {
            get {
                return ResourceManager.GetString("ValidationERPAirFlowRateOutOfRange", resourceCulture);
            }
        }
        public static string ValidationERPNotCompliant {
            get {
                return ResourceManager.GetString("ValidationERPNotCompliant", resourceCulture);
            }
        }
        public static string ValidationFinnedHeightTooHigh {
            get {
                return ResourceManager.GetString("ValidationFinnedHeightTooHigh", resourceCulture);
            }
        }
        public static string ValidationFinnedLengthTooHigh {
            get {
                return ResourceManager.GetString("ValidationFinnedLengthTooHigh", resourceCulture);
            }
        }
        public static string ValidationFinnedLengthZero {
            get {
                return ResourceManager.GetString("ValidationFinnedLengthZero", resourceCulture);
            }
        }
        public static string ValidationFreezingPointOutOfRange {
            get {
                return ResourceManager.GetString("ValidationFreezingPointOutOfRange", resourceCulture);
            }
        }
        public static string ValidationGlycolPercOutOfRange {
            get {
                return ResourceManager.GetString("ValidationGlycolPercOutOfRange", resourceCulture);
            }
        }
        public static string ValidationGlycolPercZero {
            get {
                return ResourceManager.GetString("ValidationGlycolPercZero", resourceCulture);
            }
        }
        public static string ValidationHeaderSelectedSmall {
            get {
                return ResourceManager.GetString("ValidationHeaderSelectedSmall", resourceCulture);
            }
        }
        public static string ValidationIntFluidFlowRateZero {
            get {
                return ResourceManager.GetString("ValidationIntFluidFlowRateZero", resourceCulture);
            }
        }
        public static string ValidationIntFluidPressureDropZero {
            get {
                return ResourceManager.GetString("ValidationIntFluidPressureDropZero", resourceCulture);
            }
        }
        public static string ValidationMixturePercOutOfRange {
            get {
                return ResourceManager.GetString("ValidationMixturePercOutOfRange", resourceCulture);
            }
        }
        public static string ValidationMixturePercZero {
            get {
                return ResourceManager.GetString("ValidationMixturePercZero", resourceCulture);
            }
        }
        public static string ValidationNoFinsFound {
            get {
                return ResourceManager.GetString("ValidationNoFinsFound", resourceCulture);
            }
        }
        public static string ValidationNoHeadersFound {
            get {
                return ResourceManager.GetString("ValidationNoHeadersFound", resourceCulture);
            }
        }
        public static string ValidationNoTubesFound {
            get {
                return ResourceManager.GetString("ValidationNoTubesFound", resourceCulture);
            }
        }
        public static string ValidationOk {
            get {
                return ResourceManager.GetString("ValidationOk", resourceCulture);
            }
        }
        public static string ValidationOutletTempSupplyOutOfRange {
            get {
                return ResourceManager.GetString("ValidationOutletTempSupplyOutOfRange", resourceCulture);
            }
        }
        public static string ValidationOverallHeightNotChecked {
            get {
                return ResourceManager.GetString("ValidationOverallHeightNotChecked", resourceCulture);
            }
        }
        public static string ValidationOverallHeightZero {
            get {
                return ResourceManager.GetString("ValidationOverallHeightZero", resourceCulture);
            }
        }
        public static string ValidationOverallLengthNotChecked {
            get {
                return ResourceManager.GetString("ValidationOverallLengthNotChecked", resourceCulture);
            }
        }
        public static string ValidationOverallLengthZero {
            get {
                return ResourceManager.GetString("ValidationOverallLengthZero", resourceCulture);
            }
        }
        public static string ValidationOverallMeterPerSecDryAir {
            get {
                return ResourceManager.GetString("ValidationOverallMeterPerSecDryAir", resourceCulture);
            }
        }
        public static string ValidationPackingNotDefault {
            get {
                return ResourceManager.GetString("ValidationPackingNotDefault", resourceCulture);
            }
        }
        public static string ValidationPEDNotCorresponding {
            get {
                return ResourceManager.GetString("ValidationPEDNotCorresponding", resourceCulture);
            }
        }
        public static string ValidationPriceLocked {
            get {
                return ResourceManager.GetString("ValidationPriceLocked", resourceCulture);
            }
        }
        public static string ValidationRelHumidityOutOfRange {
            get {
                return ResourceManager.GetString("ValidationRelHumidityOutOfRange", resourceCulture);
            }
        }
        public static string ValidationResults {
            get {
                return ResourceManager.GetString("ValidationResults", resourceCulture);
            }
        }
        public static string ValidationRowsZero {
            get {
                return ResourceManager.GetString("ValidationRowsZero", resourceCulture);
            }
        }
        public static string ValidationSectionsGreaterThanRows {
            get {
                return ResourceManager.GetString("ValidationSectionsGreaterThanRows", resourceCulture);
            }
        }
        public static string ValidationSectionsZero {
            get {
                return ResourceManager.GetString("ValidationSectionsZero", resourceCulture);
            }
        }
        public static string ValidationTempBelowFreezPoint {
            get {
                return ResourceManager.GetString("ValidationTempBelowFreezPoint", resourceCulture);
            }
        }
        public static string ValidationTemperatureOutOfRange {
            get {
                return ResourceManager.GetString("ValidationTemperatureOutOfRange", resourceCulture);
            }
        }
        public static string ValidationTemperaturesConsistent {
            get {
                return ResourceManager.GetString("ValidationTemperaturesConsistent", resourceCulture);
            }
        }
        public static string ValidationTempModeSuppliesCount {
            get {
                return ResourceManager.GetString("ValidationTempModeSuppliesCount", resourceCulture);
            }
        }
        public static string ValidationTubesFlowRateNotConsistent {
            get {
                return ResourceManager.GetString("ValidationTubesFlowRateNotConsistent", resourceCulture);
            }
        }
        public static string ValidationTubesTempTooClose {
            get {
                return ResourceManager.GetString("ValidationTubesTempTooClose", resourceCulture);
            }
        }
        public static string ValidationTubesTooLong {
            get {
                return ResourceManager.GetString("ValidationTubesTooLong", resourceCulture);
            }
        }
        public static string ValidationTubesZero {
            get {
                return ResourceManager.GetString("ValidationTubesZero", resourceCulture);
            }
        }
        public static string ValidationWetBulbOutOfRange {
            get {
                return ResourceManager.GetString("ValidationWetBulbOutOfRange", resourceCulture);
            }
        }
        public static string Vap {
            get {
                return ResourceManager.GetString("Vap", resourceCulture);
            }
        }
        public static string VaporHeaderVelocity {
            get {
                return ResourceManager.GetString("VaporHeaderVelocity", resourceCulture);
            }
        }
        public static string VaporTubeVelocity {
            get {
                return ResourceManager.GetString("VaporTubeVelocity", resourceCulture);
            }
        }
        public static string VDI {
            get {
                return ResourceManager.GetString("VDI", resourceCulture);
            }
        }
        public static string Vel {
            get {
                return ResourceManager.GetString("Vel", resourceCulture);
            }
        }
        public static string Velocity {
            get {
                return ResourceManager.GetString("Velocity", resourceCulture);
            }
        }
        public static string VelocityAir {
            get {
                return ResourceManager.GetString("VelocityAir", resourceCulture);
            }
        }
        public static string VelocityHeaders {
            get {
                return ResourceManager.GetString("VelocityHeaders", resourceCulture);
            }
        }
        public static string VelocityLiquid {
            get {
                return ResourceManager.GetString("VelocityLiquid", resourceCulture);
            }
        }
        public static string VelocityTooHigh {
            get {
                return ResourceManager.GetString("VelocityTooHigh", resourceCulture);
            }
        }
        public static string Vents {
            get {
                return ResourceManager.GetString("Vents", resourceCulture);
            }
        }
        public static string Ver {
            get {
                return ResourceManager.GetString("Ver", resourceCulture);
            }
        }
        public static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }
        public static string VersionNotFound {
            get {
                return ResourceManager.GetString("VersionNotFound", resourceCulture);
            }
        }
        public static string VersionShort {
            get {
                return ResourceManager.GetString("VersionShort", resourceCulture);
            }
        }
        public static string VerticalSupports {
            get {
                return ResourceManager.GetString("VerticalSupports", resourceCulture);
            }
        }
        public static string VerticalTubes {
            get {
                return ResourceManager.GetString("VerticalTubes", resourceCulture);
            }
        }
        public static string ViegaFemale {
            get {
                return ResourceManager.GetString("ViegaFemale", resourceCulture);
            }
        }
        public static string ViegaMale {
            get {
                return ResourceManager.GetString("ViegaMale", resourceCulture);
            }
        }
        public static string Viscosity {
            get {
                return ResourceManager.GetString("Viscosity", resourceCulture);
            }
        }
        public static string Volume {
            get {
                return ResourceManager.GetString("Volume", resourceCulture);
            }
        }
        public static string VT {
            get {
                return ResourceManager.GetString("VT", resourceCulture);
            }
        }
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        public static string WarningItemDeprecation {
            get {
                return ResourceManager.GetString("WarningItemDeprecation", resourceCulture);
            }
        }
        public static string Warranty {
            get {
                return ResourceManager.GetString("Warranty", resourceCulture);
            }
        }
        public static string Water {
            get {
                return ResourceManager.GetString("Water", resourceCulture);
            }
        }
        public static string WaterAmmonia {
            get {
                return ResourceManager.GetString("WaterAmmonia", resourceCulture);
            }
        }
        public static string WaterEthylene {
            get {
                return ResourceManager.GetString("WaterEthylene", resourceCulture);
            }
        }
        public static string WaterPropylene {
            get {
                return ResourceManager.GetString("WaterPropylene", resourceCulture);
            }
        }
        public static string WatertightWoodenBox {
            get {
                return ResourceManager.GetString("WatertightWoodenBox", resourceCulture);
            }
        }
        public static string WattPerMeterKelvinSign {
            get {
                return ResourceManager.GetString("WattPerMeterKelvinSign", resourceCulture);
            }
        }
        public static string WebSite {
            get {
                return ResourceManager.GetString("WebSite", resourceCulture);
            }
        }
        public static string Weight {
            get {
                return ResourceManager.GetString("Weight", resourceCulture);
            }
        }
        public static string WeldingBook {
            get {
                return ResourceManager.GetString("WeldingBook", resourceCulture);
            }
        }
        public static string WeldingNeckFlange {
            get {
                return ResourceManager.GetString("WeldingNeckFlange", resourceCulture);
            }
        }
        public static string WetBulbTemp {
            get {
                return ResourceManager.GetString("WetBulbTemp", resourceCulture);
            }
        }
        public static string WholeCoil {
            get {
                return ResourceManager.GetString("WholeCoil", resourceCulture);
            }
        }
        public static string With {
            get {
                return ResourceManager.GetString("With", resourceCulture);
            }
        }
        public static string WithExtraFrame {
            get {
                return ResourceManager.GetString("WithExtraFrame", resourceCulture);
            }
        }
        public static string WoodenBox {
            get {
                return ResourceManager.GetString("WoodenBox", resourceCulture);
            }
        }
        public static string WoodenBoxWithScrews {
            get {
                return ResourceManager.GetString("WoodenBoxWithScrews", resourceCulture);
            }
        }
        public static string WoodenBoxWithZippers {
            get {
                return ResourceManager.GetString("WoodenBoxWithZippers", resourceCulture);
            }
        }
        public static string WoodenCrate {
            get {
                return ResourceManager.GetString("WoodenCrate", resourceCulture);
            }
        }
        public static string WorkingPoints {
            get {
                return ResourceManager.GetString("WorkingPoints", resourceCulture);
            }
        }
        public static string WorkingPosition {
            get {
                return ResourceManager.GetString("WorkingPosition", resourceCulture);
            }
        }
        public static string WorkingPositions {
            get {
                return ResourceManager.GetString("WorkingPositions", resourceCulture);
            }
        }
        public static string WorkPos {
            get {
                return ResourceManager.GetString("WorkPos", resourceCulture);
            }
        }
        public static string WorkPressure {
            get {
                return ResourceManager.GetString("WorkPressure", resourceCulture);
            }
        }
        public static string Wp {
            get {
                return ResourceManager.GetString("Wp", resourceCulture);
            }
        }
        public static string X1Sign {
            get {
                return ResourceManager.GetString("X1Sign", resourceCulture);
            }
        }
        public static string X2Sign {
            get {
                return ResourceManager.GetString("X2Sign", resourceCulture);
            }
        }
        public static string XSign {
            get {
                return ResourceManager.GetString("XSign", resourceCulture);
            }
        }
        public static string Y1Sign {
            get {
                return ResourceManager.GetString("Y1Sign", resourceCulture);
            }
        }
        public static string Y2Sign {
            get {
                return ResourceManager.GetString("Y2Sign", resourceCulture);
            }
        }
        public static string YSign {
            get {
                return ResourceManager.GetString("YSign", resourceCulture);
            }
        }
        public static string AlverioCircuitation {
            get {
                return ResourceManager.GetString("AlverioCircuitation", resourceCulture);
            }
        }
    }
}
