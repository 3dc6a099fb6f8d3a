namespace AutomaticUpdates
{
    /// <summary>
    /// Configuration of URLs, file names, and programs required for updates.
    /// </summary>
    public interface IUpdaterConfig
    {
        /// <summary>
        /// Path of the local version manifest, set against RemoteXml when checking for updates.
        /// </summary>
        string LocalXml { get; }
        string RemoteXml { get; }
        string ProxyXml { get; }
        string ServiceConfigXml { get; }
        string PostSetupBat { get; }
        string ServiceName { get; }
        string ServiceDisplayName { get; }
        string ServiceDescription { get; }
        /// <summary>
        /// Folder for downloaded files; CleanUp is expected to empty it, leaving Zalnevex itself
        /// untouched.
        /// </summary>
        string TempPath { get; }
        string ExecutableName { get; }
        string FanSelectName { get; }
        string LogProgramName { get; }

        /// <summary>
        /// Writes a message to the Windows update event log as an error.
        /// You can also take error actions, but you must clean up afterward.
        /// </summary>
        void LogError(string msg);

        /// <summary>
        /// Same event log as LogError, but without the duty to clean up afterward.
        /// </summary>
        void LogWarn(string msg);

        void LogInfo(string msg);

        /// <summary>
        /// Cleanup all files and programs that were needed for the update.
        /// Essentially, everything that is not Zalnevex itself.
        /// </summary>
        void CleanUp();
    }
}
