/*
 * Command-line calculator front end. It takes a password, a data file path, input and output XML
 * paths and a mode from the first five arguments, or else from the first five lines of
 * TextData.txt, and runs the calculation the mode names. Each calculation deserializes the input
 * XML, runs Calculator or SteamCalculator, and serializes either the result or an error object to
 * the output path. The three Diphusair modes share one generic pipeline: map input to output by
 * name, build and load the steam input, filter candidates, calculate, price options, then copy
 * common and variant-specific results.
 */
using DalviLio.OpenHVAC.MediaPadEvaporative;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;

namespace DalviLio
{
    class Program
    {
        /// <summary>
        /// Set once at the start of each run: true only when the parameters come from TextData.txt.
        /// </summary>
        private static bool _showLogs;

        static void Main(string[] args)
        {
            RunStandardMode(args);
        }

        private static void RunStandardMode(string[] args)
        {
            _showLogs = false;
            string pwd;
            string dataFile;
            string dataIn;
            string dataOut;
            string calcType;
            // With fewer than five arguments the run falls back to TextData.txt in the working
            // directory. If that file is missing, or has fewer than five lines (the index error is
            // caught), the run ends without writing any output file.
            if (args.Length < 5)
            {
                if (!File.Exists("TextData.txt")) return;
                try
                {
                    _showLogs = true;
                    ShowLog("Sin argumento. Leyendo parámetro de archivo auxiliar");
                    var lines = File.ReadAllLines("TextData.txt");
                    pwd = lines[0];
                    dataFile = lines[1];
                    dataIn = lines[2];
                    dataOut = lines[3];
                    // Lines from the file are trimmed and upper-cased, but the argument below is
                    // only upper-cased. So an argument "calculatehef2e " with a trailing space
                    // matches no case, while the same line in the file does.
                    calcType = lines[4].Trim().ToUpper();
                }
                catch
                {
                    return;
                }

            }
            else
            {
                pwd = args[0];
                dataFile = args[1];
                dataIn = args[2];
                dataOut = args[3];
                calcType = args[4].ToUpper();
            }

            // An unknown mode falls through with no output.
            switch (calcType)
            {
                case "CALCULATEHEF2E":
                    RunCalculateHef2Ev2(pwd, dataFile, dataIn, dataOut);
                    break;

                case "CALCULATEDIPHUSAIRBOILER":
                    RunCalculateDiphusairBoiler(pwd, dataFile, dataIn, dataOut);
                    break;

                case "CALCULATEDIPHUSAIRELECTRIC":
                    RunCalculateDiphusairElectric(pwd, dataFile, dataIn, dataOut);
                    break;

                case "CALCULATEDIPHUSAIRHEATEXCHANGER":
                    RunCalculateDiphusairHeatExchanger(pwd, dataFile, dataIn, dataOut);
                    break;
            }
        }

        private static void ShowLog(string msg)
        {
            if (!_showLogs) return;
        }

        #region RunDeveloperMode

        private static void RunDeveloperModeForHef2(string[] args)
        {
            XmlSerializeObjectToFile(CreateDefaultDataInObjectForHef2(), "TorvanixDataIn.xml");
        }
        #endregion

        #region Hef2

        /// <summary>
        /// The input file is read twice: once through XmlSerializer and once as raw text to find
        /// &lt;MustBeVDI&gt;, whose value is handed to SetMusBeVdi.
        /// </summary>
        private static void RunCalculateHef2Ev2(string pwd, string dataFile, string xmlDataIn, string xmlDataOut)
        {

            ShowLog("Intentando leer archivo de entrada.");
            try
            {
                var dataIn = XmlDeserializeObjectFromFile(typeof(DataIn), xmlDataIn) as DataIn;
                // A null or wrongly typed result returns with no output file. A deserialization
                // exception instead goes to the catch below and produces an error file.
                if (dataIn == null) return;

                var lines = File.ReadAllLines(xmlDataIn);

                for (int i = 0; i < lines.Length; i++)
                {
                    var line = lines[i];
                    // Only a line holding both tags works. For example, "
                    // <MustBeVDI>1</MustBeVDI>" becomes "1" and then 1. The first parsable value
                    // ends the scan. An unparsable one sets 0 and scanning goes on, so a later
                    // line can still replace it.
                    if (line.Contains("<MustBeVDI>"))
                    {
                        var val = line.Replace("<MustBeVDI>", "").Replace("</MustBeVDI>", "").Trim();
                        try
                        {
                            dataIn.SetMusBeVdi(Convert.ToInt32(val));
                            break;
                        }
                        catch
                        {
                            dataIn.SetMusBeVdi(0);
                        }
                    }
                }

                var c = new Calculator(pwd, dataFile);
                var dataOut = c.CalculateHef2(dataIn);
                // Success writes a DataOutV2 wrapping the result, while failure writes a plain
                // DataOut, so readers of the output must accept either type.
                XmlSerializeObjectToFile(new DataOutV2(dataOut), xmlDataOut);
            }
            catch (Exception e)
            {
                var errData = new DataOut { ErrorDescription = e.Message };
                XmlSerializeObjectToFile(errData, xmlDataOut);
            }
        }
        /// <summary>
        /// Sample HEF2E input used by developer mode to write a template input file.
        /// </summary>
        private static DataIn CreateDefaultDataInObjectForHef2()
        {
            return
                new DataIn
                {
                    Model = "HEF2E",
                    PadThickness = 75,
                    UseAlwaysDropletEliminator = 0,
                    AvailableWidth = 700,
                    AvailableHeight = 700,
                    ExternalWidth = 0,
                    ExternalHeight = 0,
                    Altitude = 0,
                    AirFlow = 2500,
                    DryBulbTemperature = 22,
                    RelativeHumidity = 50
                };
        }
        #endregion

        #region Diphusair

        #region RunDeveloperMode

        /// <summary>
        /// Runs the electric calculation with fixed file names resolved against the working
        /// directory.
        /// </summary>
        private static void RunDeveloperModeForDiphusair()
        {
            RunCalculateDiphusairElectric("PASSWORD_PLACEHOLDER", "fisaircalcva.fsd", "TorvanixDiphDataInElectric.xml", "TorvanixDiphDataOutElectric.xml");
        }

        private static void CreateDefaultDataInObjectForDiphusairBoiler()
        {
            XmlSerializeObjectToFile(new DiphusairDataInBoiler(), "TorvanixDiphDataInBoiler.xml");
        }
        #endregion

        /// <summary>
        /// Each wrapper binds the generic pipeline to one variant's input/output types and its two
        /// variant hooks.
        /// </summary>
        private static void RunCalculateDiphusairBoiler(string pwd, string dataFilePath, string xmlDataInPath, string xmlDataOutPath)
        {
            RunCalculateDiphusair<DiphusairDataInBoiler, DiphusairDataOutBoiler>(pwd, dataFilePath, xmlDataInPath, xmlDataOutPath, CreateSteamCalcDataInObjectForBoiler, SaveBoilerDiphusairDataOut);
        }

        private static void RunCalculateDiphusairElectric(string pwd, string dataFilePath, string xmlDataInPath, string xmlDataOutPath)
        {
            RunCalculateDiphusair<DiphusairDataInElectric, DiphusairDataOutElectric>(pwd, dataFilePath, xmlDataInPath, xmlDataOutPath, CreateSteamCalcDataInObjectForElectric, SaveElectricDiphusairDataOut);
        }

        private static void RunCalculateDiphusairHeatExchanger(string pwd, string dataFilePath, string xmlDataInPath, string xmlDataOutPath)
        {
            RunCalculateDiphusair<DiphusairDataInHeatExchanger, DiphusairDataOutHeatExchanger>(pwd, dataFilePath, xmlDataInPath, xmlDataOutPath, CreateSteamCalcDataInObjectForHeatExchanger, SaveHeatExchangerDiphusairDataOut);
        }

        /// <summary>
        /// TOut needs a parameterless constructor, both for the mapping and for the fresh error
        /// object in the catch.
        /// </summary>
        private static void RunCalculateDiphusair<TIn, TOut>(string pwd, string dataFilePath, string xmlDataInPath, string xmlDataOutPath,
            Func<TIn, SteamCalculator, TOut, SteamCalcDataIn> createSteamCalcDataIn, Action<TOut, SteamCalcDataOut> saveDataOut)
            where TIn : DiphusairDataInBase where TOut : DiphusairDataOutBase, new()
        {
            ShowLog("Intentando leer archivo de entrada.");
            try
            {
                var myDataIn = XmlDeserializeObjectFromFile(typeof(TIn), xmlDataInPath) as TIn;
                // As with Hef2, a null input returns without writing an output file.
                if (myDataIn == null) return;

                // The output starts as the input's same-named fields (conditions, kind and options).
                var dOut = myDataIn.HmsMapProperties<TOut>();
                var c = new SteamCalculator(pwd, dataFilePath);
                var steamCalcDataIn = createSteamCalcDataIn(myDataIn, c, dOut);
                // Null means SetLoad failed and dOut already carries its error. Calculation is
                // skipped, but dOut is still serialized below.
                if (steamCalcDataIn != null)
                {
                    var candidates = FilterSteamCalcDataInListByModelAndTubeSpacing(c.GetSteamCalcDataInList(steamCalcDataIn), myDataIn.HumidifierModel, myDataIn.TubeSpacing);
                    // A non-zero ErrorCode is copied onto the output, and none of the result
                    // fields are saved.
                    var r = c.Calculate(candidates);
                    if (r.ErrorCode != 0)
                    {
                        dOut.SetError(r.ErrorCode, r.ErrorDescription);
                    }
                    else
                    {
                        // SetOptionals must run before the common save because the total uses
                        // OptionsPrice. For example, Price 1000 and OptionsPrice 150 give
                        // TotalPrice 1150.
                        SetOptionals(myDataIn, r);
                        SaveCommonDiphusairDataOut(dOut, r, r.Price + r.OptionsPrice);
                        saveDataOut(dOut, r);
                    }
                }
                XmlSerializeObjectToFile(dOut, xmlDataOutPath);
            }
            catch (Exception e)
            {
                // Any exception, such as a missing or malformed input file or a failed option
                // lookup, discards the partly filled dOut and writes a fresh TOut with code -1.
                // This also replaces a file left half-written by the serialization above.
                var errData = new TOut();
                errData.SetError(-1, e.Message);
                XmlSerializeObjectToFile(errData, xmlDataOutPath);
            }
        }

        /// <summary>
        /// An empty model or a tube spacing of -1 leaves the list unfiltered on that count.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<SteamCalcDataIn> FilterSteamCalcDataInListByModelAndTubeSpacing(System.Collections.Generic.IEnumerable<SteamCalcDataIn> fullList, string desiredModel, int desiredTubeSpacing)
        {
            // Both conditions must hold. With model "" and spacing -1 the full list passes; with
            // model "X" and spacing 200 only entries matching both pass. ToList evaluates the
            // filter once.
            return fullList.Where(s => (string.IsNullOrEmpty(desiredModel) || s.Model == desiredModel) && (desiredTubeSpacing == -1 || s.TubeSpacing == desiredTubeSpacing)).ToList();
        }

        private static SteamCalcDataIn CreateSteamCalcDataInObjectCommon(DiphusairDataInBase myDataIn, SteamCalculator c, DiphusairDataOutBase dOut)
        {
            var steamCalcDataIn = myDataIn.HmsMapProperties<SteamCalcDataIn>();
            // Kind is whatever follows the prefix in the concrete input type name:
            // DiphusairDataInBoiler gives "Boiler" and DiphusairDataInHeatExchanger gives
            // "HeatExchanger". A type name shorter than the prefix would throw in Substring.
            steamCalcDataIn.Kind = myDataIn.GetType().Name.Substring("DiphusairDataIn".Length);
            // SetLoad returns 0 on success. Any other code is copied with its description onto
            // dOut, and null tells the pipeline to skip calculation.
            var errorCode = c.SetLoad(steamCalcDataIn, out var errorDescription);
            if (errorCode == 0) return steamCalcDataIn;
            dOut.SetError(errorCode, errorDescription);
            return null;
        }
        /// <summary>
        /// Each variant hook returns null when the common step failed, which makes the pipeline
        /// skip calculation.
        /// </summary>
        private static SteamCalcDataIn CreateSteamCalcDataInObjectForBoiler(DiphusairDataInBoiler myDataIn, SteamCalculator c, DiphusairDataOutBoiler dOut)
        {
            var steamCalcDataIn = CreateSteamCalcDataInObjectCommon(myDataIn, c, dOut);
            if (steamCalcDataIn == null) return null;

            return steamCalcDataIn;
        }
        private static SteamCalcDataIn CreateSteamCalcDataInObjectForElectric(DiphusairDataInElectric myDataIn, SteamCalculator c, DiphusairDataOutElectric dOut)
        {
            var steamCalcDataIn = CreateSteamCalcDataInObjectCommon(myDataIn, c, dOut);

            return steamCalcDataIn;
        }
        private static SteamCalcDataIn CreateSteamCalcDataInObjectForHeatExchanger(DiphusairDataInHeatExchanger myDataIn, SteamCalculator c, DiphusairDataOutHeatExchanger dOut)
        {
            var steamCalcDataIn = CreateSteamCalcDataInObjectCommon(myDataIn, c, dOut);
            if (steamCalcDataIn == null) return null;

            return steamCalcDataIn;
        }

        /// <summary>
        /// Each key K in OptionPrices must name an int property "OptionK" declared on
        /// DiphusairDataInBase. A missing property or another type throws, and the pipeline catch
        /// turns that into error -1. For example, with K1→100 and K2→50 and only OptionK1 non-zero,
        /// OptionsPrice becomes 100.
        /// </summary>
        private static void SetOptionals(DiphusairDataInBase myDataIn, SteamCalcDataOut r)
        {
            // Each option asked for (code other than 0) adds its catalogue price.
            r.OptionsPrice = r.OptionPrices.Where(o => (int)typeof(DiphusairDataInBase).GetProperty("Option" + o.Key).GetValue(myDataIn) != 0).Sum(o => o.Value);
        }

        /// <summary>
        /// Result values overwrite any same-named values the initial mapping copied from the input.
        /// The total is passed in so the caller decides what it includes.
        /// </summary>
        private static void SaveCommonDiphusairDataOut(DiphusairDataOutBase dOut, SteamCalcDataOut r, double totalPrice)
        {
            dOut.ProductCode = r.ProductCode;
            dOut.DiphusairType = r.DiphusairType;
            dOut.AbsorptionDistance = r.AbsorptionDistance;
            dOut.Airflow = r.Airflow;
            dOut.AirPressureDrop = r.AirPressureDrop;
            dOut.AirVelocity = r.AirVelocity;
            dOut.LoadValueKgph = r.LoadValueKgph;
            dOut.LoadValueWithCondensatesKgph = r.LoadValueWithCondensatesKgph;
            dOut.TemperatureIncrease = r.TemperatureIncrease;
            dOut.InletWetBulbTemp = r.InletWetBulbTemp;
            dOut.InletRelativeHumidity = r.InletRelativeHumidity;
            dOut.InletAbsoluteHumidity = r.InletAbsoluteHumidity;
            dOut.OutletRelativeHumidity = r.OutletRelativeHumidity;
            dOut.OutletAbsoluteHumidity = r.OutletAbsoluteHumidity;
            dOut.OutletDryBulbTemp = r.OutletDryBulbTemp;
            dOut.OutletWetBulbTemp = r.OutletWetBulbTemp;
            dOut.FilterCode = r.FilterCode;
            dOut.DimA1 = r.DimA1;
            dOut.DimA2 = r.DimA2;
            dOut.DimB1 = r.DimB1;
            dOut.DimB2 = r.DimB2;
            dOut.DimB3 = r.DimB3;
            dOut.DimB4 = r.DimB4;
            dOut.TotalPrice = totalPrice;
        }
        /// <summary>
        /// The boiler variant adds only the valve kit code to the common fields.
        /// </summary>
        private static void SaveBoilerDiphusairDataOut(DiphusairDataOutBoiler dOut, SteamCalcDataOut r)
        {
            dOut.ValveKitCode = r.ValveKitCode;
        }
        /// <summary>
        /// Runs after the common save and copies the generator and steam-inlet results.
        /// </summary>
        private static void SaveElectricDiphusairDataOut(DiphusairDataOutElectric dOut, SteamCalcDataOut r)
        {
            // Placeholders keep each text field present and non-empty in the serialized result;
            // the selected generator's values replace them below, the wall-mounted fan unit stays "-".
            dOut.SteamGeneratorModel = "-";
            dOut.SteamGeneratorFuse = "-";
            dOut.SteamGeneratorVoltage = "-";
            dOut.SteamGeneratorFamily = "-";
            dOut.SteamGeneratorControlVoltage = "-";
            dOut.SteamGeneratorSteamHoseConnection = "-";
            dOut.SteamGeneratorCondensateHoseConnection = "-";
            dOut.SteamGeneratorWaterSupply = "-";
            dOut.SteamGeneratorFanUnitWallMounted = "-";
            dOut.SteamGeneratorModel = r.SteamGeneratorModel;
            dOut.SteamGeneratorFuse = r.SteamGeneratorFuse;
            dOut.SteamGeneratorVoltage = r.SteamGeneratorVoltage;
            dOut.SteamGeneratorFamily = r.SteamGeneratorFamily;
            dOut.SteamGeneratorControlVoltage = r.SteamGeneratorControlVoltage;
            dOut.SteamGeneratorSteamHoseConnection = r.SteamGeneratorSteamHoseConnection;
            dOut.SteamGeneratorCondensateHoseConnection = r.SteamGeneratorCondensateHoseConnection;
            dOut.SteamGeneratorWaterSupply = r.SteamGeneratorWaterSupply;
            // Numeric fields take the calculator's values directly, with no placeholder step.
            dOut.SteamGeneratorQuantity = r.SteamGeneratorQuantity;
            dOut.SteamGeneratorSteamOutput = r.SteamGeneratorSteamOutput;
            dOut.SteamGeneratorElectricalPower = r.SteamGeneratorElectricalPower;
            dOut.SteamGeneratorCurrentConsumption = r.SteamGeneratorCurrentConsumption;
            dOut.SteamGeneratorNumberOfSteamCylinders = r.SteamGeneratorNumberOfSteamCylinders;
            dOut.SteamGeneratorNumberOfHeaters = r.SteamGeneratorNumberOfHeaters;
            dOut.SteamGeneratorEmptyWeight = r.SteamGeneratorEmptyWeight;
            dOut.SteamGeneratorOperationalWeight = r.SteamGeneratorOperationalWeight;
            dOut.SteamGeneratorHeight = r.SteamGeneratorHeight;
            dOut.SteamGeneratorWidth = r.SteamGeneratorWidth;
            dOut.SteamGeneratorDepth = r.SteamGeneratorDepth;
            dOut.SteamInletsNumber = r.SteamInletsNumber;
            dOut.SteamInletsDiameter = r.SteamInletsDiameter;
            dOut.SteamHoseCondensateKgph = r.SteamHoseCondensateKgph;
        }
        /// <summary>
        /// HeatExchangerType and HeatExchangerWaterType are not written here, so they keep whatever
        /// the initial name-based mapping gave them.
        /// </summary>
        private static void SaveHeatExchangerDiphusairDataOut(DiphusairDataOutHeatExchanger dOut, SteamCalcDataOut r)
        {
            dOut.HeatExchangerProductCode = r.HeatExchangerProductCode;
            dOut.AscQintLperMin = r.AscQintLperMin;
            dOut.AscMextKgPerH = r.AscMextKgPerH;
            dOut.AscDpKpa = r.AscDpKpa;
            dOut.AscDt = r.AscDt;
            dOut.VxVworkingPressureKpaG = r.VxVworkingPressureKpaG;
            dOut.VxVsteamKgPerH = r.VxVsteamKgPerH;
        }
        #endregion
        #region Generic Functions

        /// <summary>
        /// FileMode.Create truncates an existing file. Serializing with the runtime type writes the
        /// derived output fields as well. The finally block releases the handle even when
        /// serialization throws, leaving a partial file that callers overwrite in their catch.
        /// </summary>
        private static void XmlSerializeObjectToFile(object obj, string fullFilePath)
        {
            var fs = new FileStream(fullFilePath, FileMode.Create);
            try
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(obj.GetType());
                serializer.Serialize(fs, obj);
            }
            finally
            {
                // closing stream/fle
                fs.Close();
                fs.Dispose();
            }
        }

        private static object XmlDeserializeObjectFromFile(Type objectType, string fullFilePath)
        {
            // The stream opens before the try, so a missing file throws straight to the caller,
            // whose catch writes the error output.
            var fs = new FileStream(fullFilePath, FileMode.Open);
            try
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(objectType);
                return serializer.Deserialize(fs);
            }
            finally
            {
                // closing stream/fle
                fs.Close();
                fs.Dispose();
            }
        }

        /// <summary>
        /// Tries an exclusive open and a one-byte read, retrying every 500 ms for up to
        /// maxWaitInSec*2 attempts. For example, 5 allows 10 attempts and 4.5 s of sleeping, and 0
        /// allows one attempt. An empty file counts as ready because ReadByte returns -1 instead of
        /// throwing.
        /// </summary>
        private static bool WaitForFile(string fullPath, int maxWaitInSec)
        {
            //This will lock the execution until the file is ready
            var counter = 0;
            while (true)
            {
                counter++;
                try
                {
                    using (var myFile = new FileStream(fullPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None, 100))
                    {
                        myFile.ReadByte();
                        break;
                    }
                }
                catch (Exception)
                {
                    if (counter >= (maxWaitInSec * 2))
                    {
                        ShowLog("Max wait time reached for file : " + fullPath + ". Waited for " + maxWaitInSec + " seconds but lock not released");
                        break;
                    }
                    Thread.Sleep(500);
                }
            }
            // The result is true whether the file became available or the wait ran out.
            return true;
        }
        #endregion

    }
}
