/*
 * Public JSON entry point for coil calculations. SolleVioJSON forwards to
 * SolleVioCalculator.ExecuteRequest, which runs ExecuteRequestDLL and, for coil-result actions,
 * reshapes that JSON into WaterHeaterOutput. ExecuteRequestDLL runs ReadJson, which sets action,
 * input and the database path. It then builds a new Handler on that database, maps compact input,
 * and either answers the version, flow cycle and tube position actions or runs Validate, Calculate
 * and a Select or All action. Errors collect in handler.ErrorManager and come back as {"error":
 * ...} JSON with the ERRORS code as the return value; success returns 0. Per-request state lives
 * in fields that each call overwrites.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Data.SQLite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SolleVioLib.JsonReaders;
using BradeRio.Calculations;
using BradeRio.Calculations.Compact;
using System.Globalization;
using System.Threading;
using BradeRio.Utilities;

namespace SolleVioLib
{
    /// <summary>
    /// Valid values of the request's "action" field.
    /// </summary>
    public static class ACTIONS
    {
        /// <summary>
        /// ReadJson accepts only actions in this array. A new constant must be added here too, or
        /// requests using it get ACTION_NOT_FOUND.
        /// </summary>
        public static readonly string[] ACTION_LIST = new[] {
            SELECT,
            GETOPTIMAL,
            GETALL,
            VERSION,
            FLOWCYCLES,
            FLOWCYCLES2,
            GETTUBE,
            COMPACT_SELECT
        };

        public const string VERSION = "getversion";
        public const string FLOWCYCLES = "getflowcycles";
        public const string FLOWCYCLES2 = "getflowcycles2";
        public const string GETALL = "findall";
        public const string GETOPTIMAL = "findoptimal";
        public const string SELECT = "select";
        public const string GETTUBE = "gettubeposition";
        public const string COMPACT_SELECT = "select_compact";
    }


    /// <summary>
    /// Ordered list of errors in which the first added is reported. GetFirstError throws
    /// ArgumentOutOfRangeException on an empty list, so check ErrorFound first. Clear replaces the
    /// list instead of emptying it.
    /// </summary>
    class DLLErrorManager
    {
        private List<BradeRio.ERRORS> errors;
        private InputJsonMessages message_manager;

        public DLLErrorManager(InputJsonMessages message_manager)
        {
            this.message_manager = message_manager;
            Clear();
        }
        public BradeRio.ERRORS GetFirstError()
        {
            return errors[0];
        }
        public bool ErrorFound()
        {
            return errors.Count > 0;
        }
        public void Add(BradeRio.ERRORS error)
        {
            errors.Add(error);
        }
        public void AddRange(List<BradeRio.ERRORS> errors)
        {
            this.errors.AddRange(errors);
        }
        public void Clear()
        {
            errors = new List<BradeRio.ERRORS>();
        }
    }

    /// <summary>
    /// Loads error texts once from the Messages table of the handler's database into a dictionary
    /// keyed by ERRORS.
    /// </summary>
    public class InputJsonMessages
    {
        private Dictionary<BradeRio.ERRORS, String> messages;

        public InputJsonMessages(BradeRio.Handler handler)
        {
            messages = new Dictionary<BradeRio.ERRORS, string>();

            // Uses handler.DatabaseManager.sql_conn, so the handler must already be initialised.
            SQLiteCommand select_all = new SQLiteCommand("SELECT tag, message_en FROM Messages", handler.DatabaseManager.sql_conn);
            SQLiteDataReader sql_reader = select_all.ExecuteReader();

            if (sql_reader.FieldCount > 0)
            {
                while (sql_reader.Read())
                {
                    BradeRio.ERRORS row_id;

                    // Rows whose tag does not parse as an ERRORS name, or as a number, since
                    // Enum.TryParse also accepts numeric strings, are skipped. A duplicate tag
                    // makes Dictionary.Add throw ArgumentException.
                    if (Enum.TryParse(sql_reader["tag"].ToString(), out row_id))
                    {
                        String message = sql_reader["message_en"].ToString().Trim();
                        messages.Add(row_id, message);
                    }
                }
            }
        }
        /// <summary>
        /// Falls back to the enum name when the table has no message; for example, a missing entry
        /// yields "UNKNOWN_ERROR".
        /// </summary>
        public string getMessage(BradeRio.ERRORS error)
        {
            string result = "";
            if (messages.TryGetValue(error, out result))
            {
                return result;
            }
            else
            {
                return error.ToString();
            }
        }
    }


    public class SolleVioCalculator
    {
        private string action = "";

        private string database_path = "";
        private string input_db_path = "";

        private BradeRio.Handler handler;

        private BradeRio.Calculations.CalculationObject input;

        private BradeRio.Calculations.CalculationManager calculator;

        private InputJsonMessages message_manager;

        /// <summary>
        /// Sets the decimal separator, then builds a handler with an empty path and no input so
        /// that messages exist before the first request. InitiationProcess replaces both on every
        /// request that gets past the action check.
        /// </summary>
        public SolleVioCalculator()
        {
            SetCulture();
            handler = new BradeRio.Handler("");
            handler.Init(null);

            message_manager = new InputJsonMessages(handler);
        }

        /// <summary>
        /// A path set here takes priority over any database path given in the request.
        /// </summary>
        public void SetDataBasePath(string path)
        {
            database_path = path;
        }

        /// <summary>
        /// A configured path is treated as a directory and has coils.sqlite appended; otherwise the
        /// path from the request is used as given. Any "SolleVioLib.dll" text is removed so the
        /// assembly location can be passed in.
        /// </summary>
        private string GetDatabasePath()
        {
            if (database_path != "")
            {
                database_path = database_path.Replace("SolleVioLib.dll", "");
                // For example, "bin/SolleVioLib.dll" becomes "bin/" and then "bin///coils.sqlite".
                // The stripped value is written back to the field.
                return database_path + "//coils.sqlite";
            }
            return input_db_path.Replace("SolleVioLib.dll", "");
        }

        /// <summary>
        /// Returns the code from ExecuteRequestDLL unchanged. Only the output text is reshaped, and
        /// only for coil-result actions that succeeded.
        /// </summary>
        public int ExecuteRequest(string inputRequestJSONString, ref string outputResultJSONString)
        {
            int result;

            var settings = new JsonSerializerSettings();
            settings.Formatting = Newtonsoft.Json.Formatting.Indented;

            // Deserialising into WaterHeaterInput only to read action; a request that cannot be
            // read gets the same error JSON as ExecuteRequestDLL gives.
            BradeRio.Utilities.WaterHeaterInput request;
            try
            {
                // A JSON null literal deserialises to null, so an empty WaterHeaterInput is used
                // instead and the action is null.
                request = JsonConvert.DeserializeObject<BradeRio.Utilities.WaterHeaterInput>(inputRequestJSONString) ?? new BradeRio.Utilities.WaterHeaterInput();
            }
            catch (Exception e)
            {
                return new OutputError("Unrecognised error has occured, please check your input fields. " + e.Message, BradeRio.ERRORS.UNKNOWN_ERROR).GetCodeAndMessage(ref outputResultJSONString);
            }

            string outputResultJSONStringDLL = "";

            result = ExecuteRequestDLL(inputRequestJSONString, ref outputResultJSONStringDLL);

            // These literals equal ACTIONS.FLOWCYCLES, VERSION and GETTUBE; a change to those
            // constants must be copied here. Their output is a list or version object rather than
            // a result envelope, so it is passed through.
            if (request.action != "getflowcycles" && request.action != "getversion" && request.action != "gettubeposition")
            {
                BradeRio.Utilities.WaterHeaterOutputDLL output = JsonConvert.DeserializeObject<BradeRio.Utilities.WaterHeaterOutputDLL>(outputResultJSONStringDLL);

                // Every error reply, including ACTION_NOT_FOUND, has an "error" key, so it sets
                // output.error and is passed through unmapped.
                if(output.error == null || output.error == "") {

                    BradeRio.Utilities.WaterHeaterOutput mapped_output = BradeRio.Utilities.WaterHeaterOutputDLL.mapOutput(output);

                    outputResultJSONString = JsonConvert.SerializeObject(mapped_output, settings); 
                    return result;
                } else
                {
                    outputResultJSONString = outputResultJSONStringDLL;
                    return result;
                }
            } else
            {
                outputResultJSONString = outputResultJSONStringDLL;
                return result;
            }
        }

        /// <summary>
        /// Runs read, database setup, validation, calculation and output in that order; any
        /// exception becomes an error JSON with code UNKNOWN_ERROR rather than escaping.
        /// </summary>
        private int ExecuteRequestDLL(string inputRequestJSONString, ref string outputResultJSONString)
        {
            try
            {
                ReadJson(inputRequestJSONString);
                // Only an unknown action is left here; it is reported before any calculation.
                if (handler.ErrorManager.HasErrors())
                {
                    return new OutputError(message_manager.getMessage(handler.ErrorManager.GetError()), handler.ErrorManager.GetError()).GetCodeAndMessage(ref outputResultJSONString);
                }

                // Must follow ReadJson, which supplies the database path and the parsed input that
                // Handler.Init receives.
                InitiationProcess();

                PreparationProcess();

                // Version, flow cycle and tube position requests return here, without Validate or
                // Calculate. Every other action is validated first.
                switch (action)
                {
                    case ACTIONS.VERSION:
                        return VersionAction(ref outputResultJSONString);

                    case ACTIONS.FLOWCYCLES:
                        return FlowCyclesAction(inputRequestJSONString, ref outputResultJSONString);

                    case ACTIONS.GETTUBE:
                        return GetTubePositionAction(inputRequestJSONString, ref outputResultJSONString);

                    default:
                        Validate();
                        if (handler.ErrorManager.HasErrors())
                        {
                            return ShowValidationError(ref outputResultJSONString);
                        }
                        break;
                }

                Calculate();
                if(handler.ErrorManager.HasErrors())
                {
                    return ShowCalculationError(ref outputResultJSONString);
                }

                // Calculate has succeeded here; the action decides whether one selected coil or
                // all coils are mapped.
                switch (action)
                {
                    case ACTIONS.SELECT:
                    case ACTIONS.GETOPTIMAL:
                    case ACTIONS.COMPACT_SELECT:
                        return SelectAction(ref outputResultJSONString);

                    case ACTIONS.GETALL:
                        return AllAction(ref outputResultJSONString);

                    default:
                        return new OutputError("Unknown error has occured. Coil not found. ", BradeRio.ERRORS.UNKNOWN_ERROR).GetCodeAndMessage(ref outputResultJSONString);
                }

            }
            catch (Exception e)
            {
                return new OutputError("Unrecognised error has occured, please check your input fields. " + e.Message, BradeRio.ERRORS.UNKNOWN_ERROR).GetCodeAndMessage(ref outputResultJSONString);
            }
        }

        /// <summary>
        /// Clones the thread's culture and sets "." as the decimal separator. Only the thread that
        /// constructs the calculator is affected.
        /// </summary>
        private void SetCulture()
        {
            CultureInfo customCulture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
            customCulture.NumberFormat.NumberDecimalSeparator = ".";
            Thread.CurrentThread.CurrentCulture = customCulture;
        }

        /// <summary>
        /// The new handler works on the request's database. Messages are reloaded from it, so error
        /// texts come from that database.
        /// </summary>
        private void InitiationProcess()
        {
            handler = new BradeRio.Handler(GetDatabasePath());
            handler.Init(input);

            message_manager = new InputJsonMessages(handler);
        }
        /// <summary>
        /// Only select_compact is mapped. What Map returns is added to the error manager, so the
        /// later HasErrors checks see it.
        /// </summary>
        private void PreparationProcess()
        {
            if (action == ACTIONS.COMPACT_SELECT)
            {
                CompactInputMapper mapper = new CompactInputMapper(handler);
                handler.ErrorManager.Add(mapper.Map(input));
            }
        }
        /// <summary>
        /// A fresh reader parses the request. The action and database path are taken before Read
        /// builds the calculation input.
        /// </summary>
        private void ReadJson(string inputRequestJSONString)
        {
            SolleVioInputReader reader = new SolleVioInputReader(inputRequestJSONString, handler.ErrorManager);

            action = reader.GetAction();
            input_db_path = reader.GetDatabasePath();

            input = reader.Read();
            // Only select and select_compact keep a model from the request; for every other action
            // it is blanked before validation and calculation.
            if (action != ACTIONS.SELECT && action != ACTIONS.COMPACT_SELECT && input != null)
            {
                input.model = "";
            }
            // Reader errors are dropped here (the validators check the calculating actions again);
            // an unknown action is kept and reported.
            handler.ErrorManager.Clear();
            if (Array.IndexOf(ACTIONS.ACTION_LIST, action) == -1)
            {
                handler.ErrorManager.Add(BradeRio.ERRORS.ACTION_NOT_FOUND);
            }
        }

        /// <summary>
        /// A null input, from a reader that could not build one, is reported as BAD_JSON_INPUT. The
        /// model check is skipped only for select; select_compact still has its model validated.
        /// </summary>
        private void Validate()
        {
            ValidationManager validator = new ValidationManager(handler.ErrorManager);
            if (input == null)
            {
                handler.ErrorManager.Add(BradeRio.ERRORS.BAD_JSON_INPUT);
                return;
            }
            bool skip_model = action == ACTIONS.SELECT;
            validator.Validate(input, handler, input.coil_type, skip_model);
        }

        /// <summary>
        /// Reports the file version of the executing assembly as {"version": ...} and always
        /// returns 0.
        /// </summary>
        private int VersionAction(ref string outputResultJSONString)
        {
            String version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            JObject obj = new JObject();
            obj.Add("version", version);

            outputResultJSONString = obj.ToString();

            return 0;
        }

        /// <summary>
        /// Parses the request again with FlowcyclesInputReader; the COIL_TYPES value is a
        /// placeholder that this reader's Read does not use. The list picked is the one for the row
        /// count, so rows 3 gives lists[2]. A missing rows field adds INCORRECT_ROWS and takes the
        /// error branch. A row count outside the returned lists throws, and ExecuteRequestDLL turns
        /// that into UNKNOWN_ERROR.
        /// </summary>
        private int FlowCyclesAction(string inputRequestJSONString, ref string outputResultJSONString)
        {
            FlowcycleManager fcm = new FlowcycleManager(handler, BradeRio.CALCULATION_MODES.NORMAL);
            FlowcyclesInputReader reader = new FlowcyclesInputReader(inputRequestJSONString, handler.ErrorManager);
            reader.Read(unchecked((BradeRio.COIL_TYPES)(-1)));

            // 0 and 140 are fixed arguments. The last argument is true only when the collector
            // type read is "T4", which is also the reader's default.
            List<List<int>> lists = fcm.Calculate(reader.GetInnerHeight(), reader.GetInnerLength(), reader.GetRows(), reader.GetFlowcycles(), reader.GetCollectorConnection(), 0, 140, reader.GetCollectorType() == "T4");
            if (handler.ErrorManager.HasErrors())
            {
                return reader.GetFirstError(message_manager, ref outputResultJSONString);
            }
            else
            {
                outputResultJSONString = JsonConvert.SerializeObject(lists[reader.GetRows() - 1], Newtonsoft.Json.Formatting.Indented);
                return 0;
            }
        }

        /// <summary>
        /// Reads the model with TubePositionReader and checks it before computing positions. A
        /// nonzero checkModel result is returned as the code by itself, and no JSON is written to
        /// the output on that path.
        /// </summary>
        private int GetTubePositionAction(string inputRequestJSONString, ref string outputResultJSONString)
        {
            BradeRio.TubePositionCalculator calc = new BradeRio.TubePositionCalculator(handler);
            TubePositionReader reader = new TubePositionReader(inputRequestJSONString, handler.ErrorManager);
            reader.Read(unchecked((BradeRio.COIL_TYPES)(-1)));

            if (handler.ErrorManager.HasErrors())
            {
                return reader.GetFirstError(message_manager, ref outputResultJSONString);
            }

            if (handler.ModelHandler.checkModel(reader.GetModel(), BradeRio.CALCULATION_MODES.NORMAL, null) != 0)
            {
                return handler.ModelHandler.checkModel(reader.GetModel(), BradeRio.CALCULATION_MODES.NORMAL, null);
            }

            var lists = calc.Calculate(reader.GetModel());

            outputResultJSONString = JsonConvert.SerializeObject(lists, Newtonsoft.Json.Formatting.Indented);
            return 0;
        }

        /// <summary>
        /// The manager is kept in the calculator field, because SelectAction and AllAction read its
        /// results afterwards.
        /// </summary>
        private void Calculate()
        {
            calculator = new BradeRio.Calculations.CalculationManager(handler);
            calculator.Calculate(input, input.coil_type);
        }

        /// <summary>
        /// -1 is passed instead of a selected coil index, and the mapped output holds every
        /// calculated coil.
        /// </summary>
        private int AllAction(ref string outputResultJSONString)
        {
            BradeRio.MappingManager map = new BradeRio.MappingManager();
            BradeRio.Calculations.CalculationObject calculation_data = calculator.GetResults();

            if (!calculation_data.HasResults())
            {
                return ShowCalculationError(ref outputResultJSONString);
            }

            BradeRio.SolleVioObject wh_output = map.Map(calculation_data, calculation_data.coil_type, -1);

            wh_output.warnings = GetWarnings(calculation_data);

            outputResultJSONString = JsonConvert.SerializeObject(wh_output, Newtonsoft.Json.Formatting.Indented);

            return 0;
        }

        /// <summary>
        /// The same as AllAction, except that it passes the coil index chosen by the calculation.
        /// </summary>
        private int SelectAction(ref string outputResultJSONString)
        {
            BradeRio.MappingManager map = new BradeRio.MappingManager();
            BradeRio.Calculations.CalculationObject calculation_data = calculator.GetResults();

            if (!calculation_data.HasResults())
            {
                return ShowCalculationError(ref outputResultJSONString);
            }

            BradeRio.SolleVioObject wh_output = map.Map(calculation_data, calculation_data.coil_type, calculator.GetSelectedCoil());

            wh_output.warnings = GetWarnings(calculation_data);

            outputResultJSONString = JsonConvert.SerializeObject(wh_output, Newtonsoft.Json.Formatting.Indented);

            return 0;
        }

        /// <summary>
        /// Reports the first validation error the error manager returns, with its database message
        /// or, failing that, its enum name.
        /// </summary>
        private int ShowValidationError(ref string outputResultJSONString)
        {
            if (message_manager == null)
            {
                return new OutputError("Message manager not found.", BradeRio.ERRORS.UNKNOWN_ERROR).GetCodeAndMessage(ref outputResultJSONString);
            }
            return new OutputError(message_manager, handler.ErrorManager.GetError()).GetCodeAndMessage(ref outputResultJSONString);
        }

        /// <summary>
        /// Called after a failed Calculate and also when there are no results. With no recorded
        /// error, it answers "Coil not found" with UNKNOWN_ERROR.
        /// </summary>
        private int ShowCalculationError(ref string outputResultJSONString)
        {
            if (handler.ErrorManager.HasErrors())
            {
                return new OutputError(message_manager, handler.ErrorManager.GetError()).GetCodeAndMessage(ref outputResultJSONString);
            }
            else
            {
                return new OutputError("Coil not found, please check your input parameters.", BradeRio.ERRORS.UNKNOWN_ERROR).GetCodeAndMessage(ref outputResultJSONString);
            }
        }

        /// <summary>
        /// Uses a fresh ErrorManager, so collecting warnings cannot add to the request's errors.
        /// Each integer code is paired with its ERRORS name as text.
        /// </summary>
        private List<BradeRio.Errors> GetWarnings(BradeRio.Calculations.CalculationObject calculation_data)
        {
            List<BradeRio.Errors> warnings = new List<BradeRio.Errors>();
            ValidationManager manager = new ValidationManager(new ErrorManager());
            foreach (int error in manager.GetWarnings(calculation_data, handler, calculation_data.coil_type))
            {
                BradeRio.Errors e = new BradeRio.Errors(error, ((BradeRio.ERRORS)error).ToString());
                warnings.Add(e);
            }
            return warnings;
        }
    }

    /// <summary>
    /// Fixed texts for numeric model check codes. Any other code is echoed in the text: 999 gives
    /// "Unknown model error: 999".
    /// </summary>
    class ModelErrorHandler
    {
        public string GetError(int error)
        {
            switch (error)
            {
                case 226:
                    return "Incorrect model format";
                case 400:
                    return "Incorrect model length";
                case 401:
                    return "Incorrect model height";
                case 402:
                    return "Incorrect model width";
                case 403:
                    return "Incorrect model rows";
                case 404:
                    return "Incorrect model tubes";
                case 405:
                    return "Incorrect model fin pitch";
                case 406:
                    return "Incorrect model flowcycles";
                case 407:
                    return "Incorrect model collector connection";
                case 408:
                    return "Incorrect model air removal connection";
                case 409:
                    return "Incorrect model DN connection";
                case 410:
                    return "Incorrect model type";
                default:
                    return "Unknown model error: " + error.ToString();
            }
        }
    }

    /// <summary>
    /// Public facade with one calculator per instance. A path given to SetDatabasePath applies to
    /// every later request on that instance.
    /// </summary>
    public class SolleVioJSON
    {
        private SolleVioCalculator SolleVioCalculator;

        public SolleVioJSON()
        {
            this.SolleVioCalculator = new SolleVioCalculator();
        }

        public void SetDatabasePath(string path)
        {
            this.SolleVioCalculator.SetDataBasePath(path);
        }
        public int ExecuteRequest(string inputRequestJSONString, ref string outputResultJSONString)
        {
            return this.SolleVioCalculator.ExecuteRequest(inputRequestJSONString, ref outputResultJSONString);
        }
    }

}
