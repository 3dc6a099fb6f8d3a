/*
 * Holds the result of an electric steam-generator humidifier calculation: the shared
 * DiphusairDataOutBase fields plus the generator's ratings, dimensions, weights and hose
 * connections and the steam inlet figures. The generic Diphusair pipeline in Program first fills
 * same-named properties from the input by reflection, then SaveElectricDiphusairDataOut copies the
 * calculator's values, and XmlSerializer writes the object. Both steps need public read-write
 * properties and the implicit parameterless constructor.
 */
using System;

namespace DalviLio
{
    [Serializable]
    public class DiphusairDataOutElectric : DiphusairDataOutBase
    {
        /// <summary>
        /// Ratings such as voltage, current, fuse and control voltage are kept as text and copied
        /// as given, not parsed.
        /// </summary>
        public string SteamGeneratorType { get; set; }
        public int SteamGeneratorQuantity { get; set; }
        public string SteamGeneratorModel { get; set; }
        public double SteamGeneratorSteamOutput { get; set; }
        public string SteamGeneratorVoltage { get; set; }
        public double SteamGeneratorElectricalPower { get; set; }
        public string SteamGeneratorCurrentConsumption { get; set; }
        public string SteamGeneratorFuse { get; set; }
        public string SteamGeneratorFamily { get; set; }
        public string SteamGeneratorControlVoltage { get; set; }
        public int SteamGeneratorNumberOfSteamCylinders { get; set; }
        public int SteamGeneratorNumberOfHeaters { get; set; }
        public string SteamGeneratorSteamHoseConnection { get; set; }
        public string SteamGeneratorCondensateHoseConnection { get; set; }
        public double SteamGeneratorEmptyWeight { get; set; }
        public double SteamGeneratorOperationalWeight { get; set; }
        public double SteamGeneratorHeight { get; set; }
        public double SteamGeneratorWidth { get; set; }
        public double SteamGeneratorDepth { get; set; }
        public string SteamGeneratorWaterSupply { get; set; }
        public string SteamGeneratorFanUnitWallMounted { get; set; }

        // Steam and Hose
        public int SteamInletsNumber { get; set; }
        public int SteamInletsDiameter { get; set; }
        public int SteamHoseLength { get; set; }
        public double SteamHoseCondensateKgph { get; set; }
    }
}
