/*
 * Holds result fields as public strings, with O_Family and O_Product starting as TS and every
 * other field empty. Most fields come in ZL/AL pairs and sit in two sets, suffixed 1 and 2, that
 * repeat the same quantities. After the two sets come single-valued fields for sizing, code,
 * series, price and weight, and the O_Calc, O_Warning and O_Error fields.
 */
namespace SPROWrapper
{
    class SPROOutput
    {
        

        /// <summary>
        /// These two fields are the only ones with a non-empty default, and both are set to TS.
        /// </summary>
        public string O_Family = "TS", O_Product = "TS";

        public string O_AirflowZL1 = "", O_AirflowAL1 = "";
        public string O_AirmassZL1 = "", O_AirmassAL1 = "";
        public string O_BaseSpwZL1 = "", O_BaseSpwAL1 = "";

        public string O_AirTleZL1 = "", O_AirRfeZL1 = "";
        public string O_AirTleAL1 = "", O_AirRfeAL1 = "";

        public string O_AirTlaZL1 = "", O_AirTlaAL1 = "";
        public string O_AirRfaZL1 = "", O_AirRfaAL1 = "";
        public string O_DpatZL1 = "", O_DpatAL1 = "";
        public string O_VeloZL1 = "", O_VeloAL1 = "";
        public string O_EtatZL1 = "", O_EtatAL1 = "";
        public string O_EtafZL1 = "", O_EtafAL1 = "";
        public string O_DpafZL1 = "", O_DpafAL1 = "";
        public string O_PSenZL1 = "", O_PLatZL1 = "", O_PTotZL1 = "";

        /// <summary>
        /// Set 1 has O_AirTfrz1, which has no set-2 counterpart. Its O_Waterm1 is cased differently
        /// from O_WaterM2, so the two sets can't be matched by swapping the digit alone.
        /// </summary>
        public string O_Water1 = "", O_Waterm1 = "", O_AirTfrz1 = "";

        public string O_PSenAL1 = "", O_PLatAL1 = "", O_PTotAL1 = "";
        public string O_BypVel1 = "", O_BypDpa1 = "";

        public string O_AirflowZL2 = "", O_AirflowAL2 = "";
        public string O_AirmassZL2 = "", O_AirmassAL2 = "";
        public string O_BaseSpwZL2 = "", O_BaseSpwAL2 = "";

        public string O_AirTleZL2 = "", O_AirRfeZL2 = "";
        public string O_AirTleAL2 = "", O_AirRfeAL2 = "";

        public string O_AirTlaZL2 = "", O_AirTlaAL2 = "";
        public string O_AirRfaZL2 = "", O_AirRfaAL2 = "";
        public string O_DpatZL2 = "", O_DpatAL2 = "";
        public string O_VeloZL2 = "", O_VeloAL2 = "";
        public string O_EtatZL2 = "", O_EtatAL2 = "";
        public string O_EtafZL2 = "", O_EtafAL2 = "";
        public string O_DpafZL2 = "", O_DpafAL2 = "";
        public string O_PSenZL2 = "", O_PLatZL2 = "", O_PTotZL2 = "";

        /// <summary>
        /// Unlike set 1, this set places its bypass fields before the AL power fields.
        /// </summary>
        public string O_Water2 = "", O_WaterM2 = "";
        public string O_BypVel2 = "", O_BypDpa2 = "";

        public string O_PSenAL2 = "", O_PLatAL2 = "", O_PTotAL2 = "";

        /// <summary>
        /// From here on, fields have no set suffix and hold one value each.
        /// </summary>
        public string O_PTLen = "", O_PTSize = "";
        public string O_BypWidth = "";
        public string O_PTLamMM = "", O_PTLam = "";
        public string O_PTDimA = "", O_PTDimB = "", O_PTDimC = "";
        public string O_PTDimD = "", O_PTDimE = "";

        public string O_Code = "", O_Serie = "";
        public string O_Price = "", O_Weight = "";

        public string O_Calc = "", O_Warning = "", O_Error = "";

        public string O_DPN11 = "", O_DPN12 = "", O_DPN21 = "", O_DPN22 = "";
    }
}
