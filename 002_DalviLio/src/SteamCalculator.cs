using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DalviLio.OpenHVAC;

namespace DalviLio
{
    /// <summary>
    /// One steam humidifier sizing case: the conditions copied by name from a Diphusair input, the
    /// load worked out from them, and the distributor (catalogue record DIPHUSAIR) it is tried with.
    /// </summary>
    partial class SteamCalcDataIn
    {
        /// <summary>Boiler, Electric or HeatExchanger.</summary>
        public string Kind { get; set; }
        public string Model { get; set; }
        public int TubeSpacing { get; set; }
        internal string[] Distributor { get; set; }

        public double Altitude { get; set; }
        public double Airflow { get; set; }
        public double InletDryBulbTemp { get; set; }
        public double InletRelativeHumidity { get; set; }
        public double InletAbsoluteHumidity { get; set; }
        public bool UseInletAbsoluteHumidity { get; set; }
        public bool CompensateForDispersionLosses { get; set; }
        public double TargetLoadValue { get; set; }
        public double TargetRelativeHumidity { get; set; }
        public double TargetAbsoluteHumidity { get; set; }
        public string LoadCalculationMode { get; set; }
        public double AvailableWidth { get; set; }
        public double AvailableHeight { get; set; }
        public double MaxAbsorptionDistance { get; set; }
        public double SteamPressure { get; set; }
        public string ValveConnectionType { get; set; }
        public string ValveActuatorSignal { get; set; }
        public string SteamGeneratorType { get; set; }
        public int SteamHoseLength { get; set; }
        public bool AutoSteamInletsSelection { get; set; }
        public int RequiredSteamInletsNumber { get; set; }
        public int RequiredSteamInletsDiameter { get; set; }
        public string HeatExchangerType { get; set; }
        public string HeatExchangerWaterType { get; set; }
        public int AscWorkingTemp { get; set; }
        public int VxVworkingPressure { get; set; }

        /// <summary>Atmospheric pressure (Pa), humidity ratios (kg/kg), steam to the air and produced (kg/h).</summary>
        public double Pressure { get; set; }
        public double InletHumRatio { get; set; }
        public double OutletHumRatio { get; set; }
        public double OutletDryBulbTemp { get; set; }
        public double LoadKgph { get; set; }
        public double ProducedKgph { get; set; }

        internal SteamCalcDataIn Copy()
        {
            return (SteamCalcDataIn)MemberwiseClone();
        }
    }

    /// <summary>
    /// Result of one steam humidifier sizing, named as the Diphusair output fields (same units).
    /// ErrorCode: 1 inlet air or load that can't be worked out, 2 no distributor of the required
    /// model and tube spacing, 3 no distributor fits the size, load, air velocity and absorption
    /// distance, 4 outlet air over the maximum relative humidity, 5 no valve, steam generator or heat
    /// exchanger for the load and conditions.
    /// </summary>
    partial class SteamCalcDataOut
    {
        public int ErrorCode { get; set; }
        public string ErrorDescription { get; set; }
        public string ProductCode { get; set; }
        public string DiphusairType { get; set; }
        public double AbsorptionDistance { get; set; }
        public double Airflow { get; set; }
        public double AirPressureDrop { get; set; }
        public double AirVelocity { get; set; }
        public double LoadValueKgph { get; set; }
        public double LoadValueWithCondensatesKgph { get; set; }
        public double TemperatureIncrease { get; set; }
        public double InletWetBulbTemp { get; set; }
        public double InletRelativeHumidity { get; set; }
        public double InletAbsoluteHumidity { get; set; }
        public double OutletRelativeHumidity { get; set; }
        public double OutletAbsoluteHumidity { get; set; }
        public double OutletDryBulbTemp { get; set; }
        public double OutletWetBulbTemp { get; set; }
        public string FilterCode { get; set; }
        public double DimA1 { get; set; }
        public double DimA2 { get; set; }
        public double DimB1 { get; set; }
        public double DimB2 { get; set; }
        public double DimB3 { get; set; }
        public double DimB4 { get; set; }
        public double Price { get; set; }
        public double OptionsPrice { get; set; }
        internal Dictionary<string, double> OptionPrices { get; set; }

        public string ValveKitCode { get; set; }

        public int SteamGeneratorQuantity { get; set; }
        public string SteamGeneratorModel { get; set; }
        public string SteamGeneratorFamily { get; set; }
        public double SteamGeneratorSteamOutput { get; set; }
        public string SteamGeneratorVoltage { get; set; }
        public double SteamGeneratorElectricalPower { get; set; }
        public string SteamGeneratorCurrentConsumption { get; set; }
        public string SteamGeneratorFuse { get; set; }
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
        public int SteamInletsNumber { get; set; }
        public int SteamInletsDiameter { get; set; }
        public double SteamHoseCondensateKgph { get; set; }

        public string HeatExchangerProductCode { get; set; }
        public int AscQintLperMin { get; set; }
        public int AscMextKgPerH { get; set; }
        public int AscDpKpa { get; set; }
        public int AscDt { get; set; }
        public int VxVworkingPressureKpaG { get; set; }
        public int VxVsteamKgPerH { get; set; }

        internal SteamCalcDataOut Error(int errorCode, string errorDescription)
        {
            ErrorCode = errorCode;
            ErrorDescription = errorDescription;
            return this;
        }
    }

    /// <summary>
    /// Sizes a Diphusair steam humidifier from the catalogue records CONST, DIPHUSAIR, VALVE,
    /// GENERATOR, HEATEXCHANGER and OPTION of the data file.
    /// </summary>
    partial class SteamCalculator
    {
        private readonly CatalogueFile _catalogue;

        public SteamCalculator(string pwd, string dataFile)
        {
            _catalogue = new CatalogueFile(pwd, dataFile);
        }

        /// <summary>
        /// Works out the inlet state, the steam load and the outlet state of the case; returns 0, or
        /// the error code with its description.
        /// </summary>
        public int SetLoad(SteamCalcDataIn s, out string error)
        {
            error = null;
            var t = s.InletDryBulbTemp;
            var p = s.Pressure = Psychrometrics.Pressure(s.Altitude);
            if (s.Airflow <= 0 || (!s.UseInletAbsoluteHumidity && (s.InletRelativeHumidity <= 0 || s.InletRelativeHumidity > 100)))
            {
                error = "Air flow must be above 0 and inlet relative humidity within 0-100 %";
                return 1;
            }
            var wIn = s.InletHumRatio = s.UseInletAbsoluteHumidity ? s.InletAbsoluteHumidity / 1000 : Psychrometrics.HumRatio(t, s.InletRelativeHumidity, p);
            var dryAirKgph = s.Airflow / 1000 * Psychrometrics.Density(t, wIn, p) / (1 + wIn) * 3600;
            var steamEnthalpy = _catalogue.Const("SteamEnthalpy");
            switch (s.LoadCalculationMode)
            {
                case "OutputRelativeHumidity":
                    // The target holds at the outlet temperature, which the steam itself raises.
                    var tOut = t;
                    for (int i = 0; i < 10; i++)
                    {
                        s.LoadKgph = dryAirKgph * (Psychrometrics.HumRatio(tOut, s.TargetRelativeHumidity, p) - wIn);
                        var wOut = wIn + s.LoadKgph / dryAirKgph;
                        tOut = Psychrometrics.TemperatureFromEnthalpy(Psychrometrics.Enthalpy(t, wIn) + (wOut - wIn) * steamEnthalpy, wOut);
                    }
                    break;
                case "OutputAbsoluteHumidity": s.LoadKgph = dryAirKgph * (s.TargetAbsoluteHumidity / 1000 - wIn); break;
                case "LoadKgph": s.LoadKgph = s.TargetLoadValue; break;
                case "LoadKw": s.LoadKgph = s.TargetLoadValue / _catalogue.Const("KwPerKgph"); break;
                default:
                    error = "Unknown load calculation mode " + s.LoadCalculationMode;
                    return 1;
            }
            if (s.LoadKgph <= 0)
            {
                error = "The inlet air is already at or above the target humidity";
                return 1;
            }
            // Steam adds its enthalpy to the air: the humidity ratio rises by the load over the dry
            // air flow and the temperature a little with it.
            s.OutletHumRatio = wIn + s.LoadKgph / dryAirKgph;
            s.OutletDryBulbTemp = Psychrometrics.TemperatureFromEnthalpy(Psychrometrics.Enthalpy(t, wIn) + (s.OutletHumRatio - wIn) * steamEnthalpy, s.OutletHumRatio);
            var maxRh = _catalogue.Const("MaxOutletRelativeHumidity");
            if (Psychrometrics.RelativeHumidity(s.OutletDryBulbTemp, s.OutletHumRatio, p) > maxRh)
            {
                error = "The outlet air would be over " + maxRh.ToString(CultureInfo.InvariantCulture) + " % relative humidity";
                return 4;
            }
            s.ProducedKgph = s.LoadKgph * (s.CompensateForDispersionLosses ? 1 + _catalogue.Const("DispersionLossFactor") : 1);
            return 0;
        }

        /// <summary>The case tried with each distributor of the catalogue, in catalogue order.</summary>
        public IEnumerable<SteamCalcDataIn> GetSteamCalcDataInList(SteamCalcDataIn conditions)
        {
            return _catalogue.Rows("DIPHUSAIR").Select(r =>
            {
                var s = conditions.Copy();
                s.Model = r[0];
                s.TubeSpacing = int.Parse(r[1], CultureInfo.InvariantCulture);
                s.Distributor = r;
                return s;
            }).ToList();
        }

        /// <summary>Sizes the first candidate that fits; otherwise the last reason it did not.</summary>
        public SteamCalcDataOut Calculate(IEnumerable<SteamCalcDataIn> candidates)
        {
            var r = new SteamCalcDataOut().Error(2, "No Diphusair of the required model and tube spacing");
            foreach (var s in candidates)
            {
                r = Calculate(s);
                if (r.ErrorCode != 3) return r;
            }
            return r;
        }

        private SteamCalcDataOut Calculate(SteamCalcDataIn s)
        {
            Func<string, double> d = CatalogueFile.D;
            var row = s.Distributor;
            var r = new SteamCalcDataOut { Guid = System.Guid.NewGuid().ToString(), Airflow = s.Airflow, DiphusairType = s.Model, FilterCode = row[13] };
            double w = s.AvailableWidth, h = s.AvailableHeight, margin = d(row[2]);
            var fails = s.Model + "/" + s.TubeSpacing + ": ";
            if (w < d(row[3]) || w > d(row[4]) || h < d(row[5]) || h > d(row[6]))
                return r.Error(3, fails + "available size outside the distributor's range");
            var tubes = (int)Math.Floor((w - 2 * margin) / s.TubeSpacing) + 1;
            var tubeLength = h - 2 * margin;
            r.SteamHoseCondensateKgph = s.Kind == "Electric" ? s.SteamHoseLength * _catalogue.Const("HoseCondensateKgphPerM") : 0;
            r.LoadValueKgph = s.ProducedKgph;
            r.LoadValueWithCondensatesKgph = s.ProducedKgph + tubes * tubeLength / 1000 * d(row[11]) + r.SteamHoseCondensateKgph;
            if (r.LoadValueWithCondensatesKgph > tubes * tubeLength / 1000 * d(row[7]))
                return r.Error(3, fails + "steam load over the distributor's capacity");
            var p = s.Pressure;
            var t = s.InletDryBulbTemp;
            r.AirVelocity = s.Airflow / 1000 / (w * h / 1e6 * d(row[8]));
            if (r.AirVelocity > d(row[16]))
                return r.Error(3, fails + "air velocity over the distributor's maximum");
            r.AirPressureDrop = d(row[9]) * Psychrometrics.Density(t, s.InletHumRatio, p) * r.AirVelocity * r.AirVelocity / 2;
            r.InletRelativeHumidity = Psychrometrics.RelativeHumidity(t, s.InletHumRatio, p);
            r.InletAbsoluteHumidity = s.InletHumRatio * 1000;
            r.InletWetBulbTemp = Psychrometrics.WetBulb(t, s.InletHumRatio, p);
            r.OutletDryBulbTemp = s.OutletDryBulbTemp;
            r.OutletAbsoluteHumidity = s.OutletHumRatio * 1000;
            r.OutletRelativeHumidity = Psychrometrics.RelativeHumidity(s.OutletDryBulbTemp, s.OutletHumRatio, p);
            r.OutletWetBulbTemp = Psychrometrics.WetBulb(s.OutletDryBulbTemp, s.OutletHumRatio, p);
            r.TemperatureIncrease = s.OutletDryBulbTemp - t;
            // Absorption distance grows with air velocity and tube spacing and as the outlet air
            // nears saturation.
            r.AbsorptionDistance = d(row[10]) * r.AirVelocity * s.TubeSpacing * 100 / (100 - r.OutletRelativeHumidity);
            if (r.AbsorptionDistance > s.MaxAbsorptionDistance)
                return r.Error(3, fails + "absorption distance over the maximum");
            r.DimA1 = Math.Ceiling(r.AbsorptionDistance);
            r.DimA2 = r.DimA1 + d(row[12]);
            r.DimB1 = w;
            r.DimB2 = h;
            r.DimB3 = tubeLength;
            r.DimB4 = (tubes - 1) * s.TubeSpacing;
            r.ProductCode = string.Format(CultureInfo.InvariantCulture, "{0}-{1}-{2:0}x{3:0}-{4}", s.Model, s.TubeSpacing, w, h, tubes);
            r.Price = d(row[14]) + tubes * d(row[15]);
            r.OptionPrices = _catalogue.Rows("OPTION").ToDictionary(o => o[0], o => d(o[1]));
            switch (s.Kind)
            {
                case "Boiler": SizeValve(s, r); break;
                case "Electric": SelectSteamGenerator(s, r); break;
                case "HeatExchanger": SizeHeatExchanger(s, r); break;
            }
            return r;
        }

        /// <summary>Steam valve Kv (critical flow to the manifold at ambient pressure) and its kit.</summary>
        private void SizeValve(SteamCalcDataIn s, SteamCalcDataOut r)
        {
            if (s.SteamPressure < _catalogue.Const("MinSteamPressure") || s.SteamPressure > _catalogue.Const("MaxSteamPressure"))
            {
                r.Error(5, "Steam pressure outside the valves' range");
                return;
            }
            var p1 = s.SteamPressure + s.Pressure / 1e5;
            var x = Math.Min(0.42, s.SteamPressure / p1);
            var kv = r.LoadValueWithCondensatesKgph / (12 * p1 * Math.Sqrt(1 - 5.67 * Math.Pow(0.42 - x, 2)));
            var valve = _catalogue.Rows("VALVE").FirstOrDefault(v => v[0] == s.ValveConnectionType && v[1] == s.ValveActuatorSignal && CatalogueFile.D(v[2]) >= kv);
            if (valve == null)
            {
                r.Error(5, "No valve kit " + s.ValveConnectionType + " / " + s.ValveActuatorSignal + " for Kv " + kv.ToString("0.00", CultureInfo.InvariantCulture));
                return;
            }
            r.ValveKitCode = valve[3];
            r.Price += CatalogueFile.D(valve[4]);
        }

        /// <summary>The smallest generator of the type for the load, or as many of the largest as it takes.</summary>
        private void SelectSteamGenerator(SteamCalcDataIn s, SteamCalcDataOut r)
        {
            Func<string, double> d = CatalogueFile.D;
            var generators = _catalogue.Rows("GENERATOR").Where(g => g[0] == s.SteamGeneratorType).ToList();
            if (generators.Count == 0)
            {
                r.Error(5, "No steam generator of type " + s.SteamGeneratorType);
                return;
            }
            var load = r.LoadValueWithCondensatesKgph;
            var gen = generators.FirstOrDefault(g => d(g[3]) >= load) ?? generators.Last();
            r.SteamGeneratorQuantity = (int)Math.Ceiling(load / d(gen[3]));
            r.SteamGeneratorModel = gen[1];
            r.SteamGeneratorFamily = gen[2];
            r.SteamGeneratorSteamOutput = d(gen[3]);
            r.SteamGeneratorVoltage = gen[4];
            r.SteamGeneratorElectricalPower = d(gen[5]);
            r.SteamGeneratorCurrentConsumption = gen[6];
            r.SteamGeneratorFuse = gen[7];
            r.SteamGeneratorControlVoltage = gen[8];
            r.SteamGeneratorNumberOfSteamCylinders = int.Parse(gen[9]);
            r.SteamGeneratorNumberOfHeaters = int.Parse(gen[10]);
            r.SteamGeneratorSteamHoseConnection = gen[11];
            r.SteamGeneratorCondensateHoseConnection = gen[12];
            r.SteamGeneratorEmptyWeight = d(gen[13]);
            r.SteamGeneratorOperationalWeight = d(gen[14]);
            r.SteamGeneratorHeight = d(gen[15]);
            r.SteamGeneratorWidth = d(gen[16]);
            r.SteamGeneratorDepth = d(gen[17]);
            r.SteamGeneratorWaterSupply = gen[18];
            r.SteamInletsNumber = s.AutoSteamInletsSelection ? r.SteamGeneratorQuantity * r.SteamGeneratorNumberOfSteamCylinders : s.RequiredSteamInletsNumber;
            r.SteamInletsDiameter = s.AutoSteamInletsSelection ? int.Parse(gen[19]) : s.RequiredSteamInletsDiameter;
            r.Price += r.SteamGeneratorQuantity * d(gen[20]);
        }

        /// <summary>
        /// Heat-exchanger generator: Asc takes hot water at AscWorkingTemp (degC), Vxv takes steam at
        /// VxVworkingPressure (bar g); the heat is what turns feed water into the steam load.
        /// </summary>
        private void SizeHeatExchanger(SteamCalcDataIn s, SteamCalcDataOut r)
        {
            Func<string, double> d = CatalogueFile.D;
            var load = r.LoadValueWithCondensatesKgph;
            var hx = _catalogue.Rows("HEATEXCHANGER").FirstOrDefault(x => x[0] == s.HeatExchangerType && x[1] == s.HeatExchangerWaterType && d(x[3]) >= load);
            if (hx == null)
            {
                r.Error(5, "No heat exchanger " + s.HeatExchangerType + " / " + s.HeatExchangerWaterType + " for the load");
                return;
            }
            var vxv = s.HeatExchangerType == "Vxv";
            var primary = vxv ? s.VxVworkingPressure : s.AscWorkingTemp;
            if (primary < d(hx[4]) || primary > d(hx[5]))
            {
                r.Error(5, "Working " + (vxv ? "pressure" : "temperature") + " outside the heat exchanger's range");
                return;
            }
            r.HeatExchangerProductCode = hx[2];
            r.Price += d(hx[8]);
            var kw = load * (_catalogue.Const("SteamEnthalpy") - 4.186 * _catalogue.Const("FeedWaterTemp")) / 3600;
            if (vxv)
            {
                r.VxVworkingPressureKpaG = s.VxVworkingPressure * 100;
                r.VxVsteamKgPerH = (int)Math.Round(kw * 3600 / LatentHeat(s.VxVworkingPressure + s.Pressure / 1e5));
                return;
            }
            r.AscDt = (int)d(hx[6]);
            var litresPerMin = kw / (4.186 * r.AscDt) * 60;
            r.AscQintLperMin = (int)Math.Round(litresPerMin);
            r.AscMextKgPerH = (int)Math.Round(load);
            r.AscDpKpa = (int)Math.Round(d(hx[7]) * litresPerMin * litresPerMin);
        }

        /// <summary>
        /// Latent heat of steam (kJ/kg) at an absolute pressure in bar: saturation temperature by
        /// Antoine's equation, latent heat by Watson's relation from 2257 kJ/kg at 100 degC.
        /// </summary>
        private static double LatentHeat(double pressureBarAbs)
        {
            var tSat = 1810.94 / (8.14019 - Math.Log10(pressureBarAbs * 750.062)) - 244.485;
            return 2257 * Math.Pow((647.1 - (tSat + 273.15)) / (647.1 - 373.15), 0.38);
        }
    }
}
