using System;
using System.Globalization;
using System.Linq;

namespace DalviLio.OpenHVAC.MediaPadEvaporative
{
    /// <summary>
    /// Sizes an evaporative-pad module from the catalogue records MODEL, THICKNESS, PUMP and ACC
    /// (their fields are described in the data file).
    /// </summary>
    public class Calculator
    {
        private readonly CatalogueFile _catalogue;

        public Calculator(string pwd, string dataFile)
        {
            _catalogue = new CatalogueFile(pwd, dataFile);
        }

        public DataOut CalculateHef2(DataIn dataIn)
        {
            Func<string, double> d = CatalogueFile.D;
            var o = new DataOut
            {
                Guid = System.Guid.NewGuid().ToString(),
                Model = dataIn.Model,
                PadThickness = dataIn.PadThickness,
                UseAlwaysDropletEliminator = dataIn.UseAlwaysDropletEliminator != 0,
                Altitude = dataIn.Altitude,
                AirFlow = dataIn.AirFlow / 3600.0,
                InDryBulbTemp = dataIn.DryBulbTemperature,
                InRelativeHumidity = dataIn.RelativeHumidity,
                IsVDI = dataIn.MustBeVdi
            };
            var m = _catalogue.Rows("MODEL").FirstOrDefault(r => r[0] == dataIn.Model);
            if (m == null) return o.Error(1, "Model " + dataIn.Model + " is not in the catalogue");
            var th = _catalogue.Rows("THICKNESS").FirstOrDefault(r => r[0] == dataIn.Model && r[1] == dataIn.PadThickness.ToString(CultureInfo.InvariantCulture));
            if (th == null) return o.Error(2, "Pad thickness " + dataIn.PadThickness + " is not made for model " + dataIn.Model);
            if (dataIn.AirFlow <= 0 || dataIn.RelativeHumidity <= 0 || dataIn.RelativeHumidity > 100)
                return o.Error(3, "Air flow must be above 0 and relative humidity within 0-100 %");

            // Module and pad layout: pad columns across the width, pads of 300 to 600 mm stacked
            // over the height left between the water tank and the distributor.
            var casing = d(m[5]);
            o.AvailableWidth = dataIn.AvailableWidth > 0 ? dataIn.AvailableWidth : dataIn.ExternalWidth - 2 * casing;
            o.AvailableHeight = dataIn.AvailableHeight > 0 ? dataIn.AvailableHeight : dataIn.ExternalHeight - 2 * casing;
            o.ExternalWidth = dataIn.ExternalWidth > 0 ? dataIn.ExternalWidth : o.AvailableWidth + 2 * casing;
            o.ExternalHeight = dataIn.ExternalHeight > 0 ? dataIn.ExternalHeight : o.AvailableHeight + 2 * casing;
            var padWidth = d(m[1]);
            var columns = (int)Math.Floor((o.AvailableWidth - 2 * d(m[2])) / padWidth);
            var padHeight = Math.Floor((o.AvailableHeight - d(m[3]) - d(m[4])) / 100) * 100;
            if (columns < 1 || padHeight < 300) return o.Error(4, "The available size holds no pad");
            var heights = Enumerable.Repeat(300.0, (int)Math.Ceiling(padHeight / 600)).ToArray();
            var extra = padHeight - 300 * heights.Length;
            for (int i = 0; i < heights.Length; i++)
            {
                var add = Math.Min(300, extra);
                heights[i] += add;
                extra -= add;
            }
            o.N300 = columns * heights.Count(h => h == 300);
            o.N400 = columns * heights.Count(h => h == 400);
            o.N500 = columns * heights.Count(h => h == 500);
            o.N600 = columns * heights.Count(h => h == 600);
            o.NumberOfCassettes = (int)Math.Ceiling(columns * padWidth / d(m[6]));
            o.CassettesHeight = padHeight;
            o.EffectiveSurface = columns * padWidth * padHeight / 1e6;
            o.FaceVelocity = o.AirFlow / o.EffectiveSurface;
            if (o.FaceVelocity > d(m[7]))
                return o.Error(5, string.Format(CultureInfo.InvariantCulture, "Face velocity {0:0.00} m/s is over the maximum {1} m/s: air flow too large for the available size", o.FaceVelocity, m[7]));

            // Air through the wetted pad: adiabatic saturation at the inlet wet-bulb temperature.
            var p = Psychrometrics.Pressure(dataIn.Altitude);
            var t = dataIn.DryBulbTemperature;
            var wIn = Psychrometrics.HumRatio(t, dataIn.RelativeHumidity, p);
            var twb = Psychrometrics.WetBulb(t, wIn, p);
            o.EfficiencySat = d(th[3]) - d(th[4]) * o.FaceVelocity;
            o.OutDryBulbTemp = t - o.EfficiencySat * (t - twb);
            var wOut = Psychrometrics.HumRatioFromWetBulb(o.OutDryBulbTemp, twb, p);
            o.InWetBulbTemp = twb;
            o.InAbsoluteHumidity = wIn * 1000;
            o.OutAbsoluteHumidity = wOut * 1000;
            o.OutRelativeHumidity = Psychrometrics.RelativeHumidity(o.OutDryBulbTemp, wOut, p);
            o.OutWetBulbTemp = Psychrometrics.WetBulb(o.OutDryBulbTemp, wOut, p);
            o.MaxCoolingTempDecrease = t - twb;
            o.InletAirDensity = Psychrometrics.Density(t, wIn, p);
            o.OutletAirDensity = Psychrometrics.Density(o.OutDryBulbTemp, wOut, p);
            o.EvaporatedWater = o.AirFlow * o.InletAirDensity / (1 + wIn) * (wOut - wIn) * 3600;
            o.EvaporatedWaterInLitresPerMin = o.EvaporatedWater / 60;
            o.BleedOffWaterInLitresPerMin = o.EvaporatedWaterInLitresPerMin * d(m[11]);
            o.TotalWaterConsumption = o.EvaporatedWaterInLitresPerMin + o.BleedOffWaterInLitresPerMin;

            // Pressure drops; the droplet eliminator is needed above its face velocity and always
            // fitted when asked for or in the VDI variant.
            o.PanelPressureDrop = d(th[5]) * Math.Pow(o.FaceVelocity, d(th[6]));
            o.IsDropletEliminatorRequired = o.FaceVelocity > d(m[8]);
            o.IncludeDropletEliminator = o.IsDropletEliminatorRequired || o.UseAlwaysDropletEliminator || o.IsVDI;
            o.DropletEliminatorPressureDrop = o.IncludeDropletEliminator ? d(m[9]) * o.FaceVelocity * o.FaceVelocity : 0;
            o.TotalPressureDrop = o.PanelPressureDrop + o.DropletEliminatorPressureDrop;
            o.ExternalLength = d(th[2]) + (o.IncludeDropletEliminator ? d(m[10]) : 0);

            // Irrigation by pad face, weights, pump and water connections.
            Func<int, double, double> irrigation = (n, h) => n * padWidth * h / 1e6 * d(th[7]);
            o.Irrigation300 = irrigation(o.N300, 300);
            o.Irrigation400 = irrigation(o.N400, 400);
            o.Irrigation500 = irrigation(o.N500, 500);
            o.Irrigation600 = irrigation(o.N600, 600);
            o.TotalIrrigation = o.Irrigation300 + o.Irrigation400 + o.Irrigation500 + o.Irrigation600;
            o.WeightDry = o.EffectiveSurface * d(th[8]) + o.NumberOfCassettes * d(m[17]);
            o.WeightWet = o.WeightDry + o.EffectiveSurface * d(th[9]);
            var pump = _catalogue.Rows("PUMP").FirstOrDefault(r => r[0] == dataIn.Model && d(r[1]) >= o.TotalIrrigation);
            if (pump == null) return o.Error(6, "No pump of model " + dataIn.Model + " gives the irrigation flow");
            o.PumpConsumption = d(pump[2]);
            o.PumpConnection = pump[3];
            o.WaterInletConnectionSize = pump[4];
            o.WaterOutletConnectionSize = pump[5];
            o.InletWaterConnectionSideCode = m[15];
            o.OutletWaterConnectionSideCode = m[16];

            // Accessories (quantities) and list prices.
            o.Ac001 = 1;
            o.Ac002 = 1;
            o.Ac003 = o.NumberOfCassettes;
            o.Ac007 = o.N300;
            o.Ac008 = o.N400;
            o.Ac009 = o.N500;
            o.Ac010 = o.N600;
            o.Ac011 = o.IsVDI ? 1 : 0;
            foreach (var a in _catalogue.Rows("ACC"))
            {
                var price = (int)typeof(DataOut).GetProperty(a[0]).GetValue(o) * d(a[1]);
                if (a[2] == "1") o.Hef2OptionsPriceList += price; else o.Hef2PriceList += price;
            }
            o.Hef2PriceList = (o.Hef2PriceList + d(m[12]) + o.NumberOfCassettes * d(m[13])) * (o.IsVDI ? d(m[14]) : 1);
            o.TotalPriceList = o.Hef2PriceList + o.Hef2OptionsPriceList;
            o.ProductCode = string.Format(CultureInfo.InvariantCulture, "{0}-{1}-{2:0}x{3:0}-{4}{5}{6}", dataIn.Model, dataIn.PadThickness,
                o.ExternalWidth, o.ExternalHeight, o.NumberOfCassettes, o.IncludeDropletEliminator ? "D" : "", o.IsVDI ? "V" : "");
            return o;
        }
    }
}
