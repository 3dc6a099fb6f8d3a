/*
 * Builds and wires the program's services: error manager, users, database manager, model handler,
 * price calculator, collector service and compact item manager, most of them given a
 * back-reference to this Handler. The constructor only stores the database path, so Init must run
 * before any property is used. Init connects to the database, reads coils, resets the collector
 * selection table and then logs in. The file also holds a lazily created Logger singleton that
 * appends JSON dumps of objects to a fixed file.
 */
using BradeRio.Services;
using System;
using System.IO;

namespace BradeRio
{
    public class Handler
    {
        private BradeRio.Calculations.Compact.CompactItemManager compactItemManager;
        public double testValue;
        private CollectorService CollectorService;

        public Users Users { get; set; }

        public PriceCalculator PriceCalculator { get; set; }

        public DatabaseManager DatabaseManager { get; set; }

        public ModelHandler ModelHandler { get; set; }

        public BradeRio.Calculations.Compact.CompactItemManager CompactItemManager
        {
            get { return compactItemManager; }
            set { compactItemManager = value; }
        }

        public BradeRio.Calculations.ErrorManager ErrorManager { get; set; }

        private string database_path = "";

        public readonly double[] ALLOWED_FIN_PITCH = new double[] { 1.8, 1.9, 2, 2.1, 2.2, 2.3, 2.4, 2.5, 2.6, 2.7, 2.8, 2.9, 3, 3.1, 3.2, 3.3, 3.4, 3.5, 3.6, 3.7, 3.8, 3.9, 4, 4.1, 4.2, 4.3, 4.4, 4.5, 4.6, 4.7, 4.8, 4.9, 5, 5.1, 5.2, 5.3, 5.4, 5.5, 5.6, 5.7, 5.8, 5.9, 6 };

        /// <summary>
        /// The path is kept until Init hands it to the freshly created DatabaseManager; an empty
        /// default is passed on as is.
        /// </summary>
        public Handler(string db_path = "")
        {
            this.database_path = db_path;
        }

        /// <summary>
        /// Dereferences DatabaseManager, so it may only be called after that property has been
        /// assigned, as Init does.
        /// </summary>
        private void SetDatabasePath(string path)
        {
            this.DatabaseManager.DatabaseDirectory = path;
        }

        /// <summary>
        /// Takes credentials from the calculation object; a null object leads to a login with empty
        /// username and code. SetDatabasePath must follow the creation of DatabaseManager and
        /// precede its connect call. Login must come last because it uses both PriceCalculator and
        /// Users.
        /// </summary>
        public void Init(BradeRio.Calculations.CalculationObject calculation_object)
        {
            string user_code = "";
            string username = "";
            if (calculation_object != null)
            {
                user_code = calculation_object.user_code;
                username = calculation_object.username;
            }
            this.ErrorManager = new BradeRio.Calculations.ErrorManager();
            this.Users = new Users(this);
            this.DatabaseManager = new DatabaseManager();
            this.SetDatabasePath(this.database_path);
            this.DatabaseManager.connectToDatabasePassword();
            this.ModelHandler = new ModelHandler();
            this.ModelHandler.setHandler(this);
            this.ModelHandler.ReadCoils();
            this.PriceCalculator = new PriceCalculator(this);
            this.CollectorService = new CollectorService(this);
            this.compactItemManager = new BradeRio.Calculations.Compact.CompactItemManager(this);
            this.ModelHandler.GetCollectorManager().ResetSelectedTable();
            Login(username, user_code);
        }

        /// <summary>
        /// Runs the same sequence with credentials passed directly. Every call recreates all
        /// services, including a new Users, so any previous login state is discarded.
        /// </summary>
        public void Init(string username = "", string encodedPsw = "")
        {
            this.ErrorManager = new BradeRio.Calculations.ErrorManager();
            this.Users = new Users(this);
            this.DatabaseManager = new DatabaseManager();
            this.SetDatabasePath(this.database_path);
            this.DatabaseManager.connectToDatabasePassword();
            this.ModelHandler = new ModelHandler();
            this.ModelHandler.setHandler(this);
            this.ModelHandler.ReadCoils();
            this.PriceCalculator = new PriceCalculator(this);
            this.CollectorService = new CollectorService(this);
            this.compactItemManager = new BradeRio.Calculations.Compact.CompactItemManager(this);
            this.ModelHandler.GetCollectorManager().ResetSelectedTable();
            Login(username, encodedPsw);
        }

        /// <summary>
        /// Lets callers log in again without re-running Init; a null object still attempts a login
        /// with empty strings.
        /// </summary>
        public void Login(BradeRio.Calculations.CalculationObject calculation_object)
        {
            string user_code = "";
            string username = "";
            if (calculation_object != null)
            {
                user_code = calculation_object.user_code;
                username = calculation_object.username;
            }
            this.Login(username, user_code);
        }

        /// <summary>
        /// Price data is loaded with the credentials before Users checks them, so that call runs
        /// even when the login check then fails. Users.Login ignores the call if a user is already
        /// logged in.
        /// </summary>
        public void Login(string username = "", string encodedPsw = "")
        {
            this.PriceCalculator.setKainosIkainiaiFromDatabaseWH(encodedPsw, username);
            this.Users.Login(username, encodedPsw);
        }

        public CollectorService GetCollectorService()
        {
            return this.CollectorService;
        }
    }

    /// <summary>
    /// Created once, on first access to Instance.
    /// </summary>
    public sealed class Logger
    {
        private static string logging_file = "C://test//logger.txt";

        /// <summary>
        /// Deleting any existing file here means each process run starts its log from empty.
        /// </summary>
        private Logger()
        {
            if (File.Exists(logging_file))
            {
                File.Delete(logging_file);
            }
        }

        /// <summary>
        /// Entries are appended with no separator, so consecutive calls produce back-to-back
        /// indented JSON texts in one file.
        /// </summary>
        public void Log(object object_to_save)
        {
            File.AppendAllText(logging_file, Newtonsoft.Json.JsonConvert.SerializeObject(object_to_save, Newtonsoft.Json.Formatting.Indented));
        }

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode constructs the instance exactly once, even if several
        /// threads read Instance at the same time.
        /// </summary>
        private static readonly Lazy<Logger> lazy =
            new Lazy<Logger>(() => new Logger());

        public static Logger Instance
        {
            get
            {
                return lazy.Value;
            }
        }
    }
}
