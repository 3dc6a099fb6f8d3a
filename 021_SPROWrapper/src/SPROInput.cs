/*
 * Holds a flat set of public string fields, all empty by default except I_Debug. The fields after
 * the base group form two parallel groups, suffixed 1 and 2.
 */
namespace SPROWrapper
{
    class SPROInput
    {
        public string I_Family = "", I_Product = "";
        public string I_BaseSea = "", I_BaseBar = "", I_BaseDens = "", I_BaseMode = "";

        /// <summary>
        /// This group and the one under I_Active2 repeat the same names with the digit changed,
        /// including the ZL and AL variants, so a field added to one has no twin unless it is added
        /// to both.
        /// </summary>
        public string I_Active1 = "";
        public string I_AirflowZL1 = "", I_AirflowAL1 = "";
        public string I_AirmassZL1 = "", I_AirmassAL1 = "";
        public string I_AirTleZL1 = "", I_AirRfeZL1 = "";
        public string I_AirTleAL1 = "", I_AirRfeAL1 = "";

        public string I_EtaZL1 = "", I_AirPaZL1 = "", I_AirPaAL1 = "";

        public string I_Active2 = "";
        public string I_AirflowZL2 = "", I_AirflowAL2 = "";
        public string I_AirmassZL2 = "", I_AirmassAL2 = "";
        public string I_AirTleZL2 = "", I_AirRfeZL2 = "";
        public string I_AirTleAL2 = "", I_AirRfeAL2 = "";

        public string I_EtaZL2 = "", I_AirPaZL2 = "", I_AirPaAL2 = "";

        public string I_Serie = "";
        public string I_Bypass = "";
        public string I_PTQta = "";
        public string I_MatPlate = "", I_MatFra = "";
        public string I_PTSize = "", I_PTLen = "";
        public string I_BypDmp = "";
        public string I_BypWidth = "", I_BypVelo = "";

        public string I_Key = "";

        /// <summary>
        /// This is the only field with a non-empty default: it starts as the string zero rather
        /// than empty.
        /// </summary>
        public string I_Debug = "0";
    }
}
