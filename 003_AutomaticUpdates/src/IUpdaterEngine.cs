namespace AutomaticUpdates
{
    /// <summary>
    /// Drives a single update through the states Idle, Downloading, Waiting, Updating and back to
    /// Idle; each method checks the current state first.
    /// </summary>
    public interface IUpdaterEngine
    {
        /// <summary>
        /// Restore the state after an Idle with Zalnevex already installed.
        /// Throws an exception if not Idle or Updating. Does nothing if Updating.
        /// No exceptions are thrown after Downloading or Waiting.
        /// Zalnevex is kept shutdown during this process.
        /// This will change the state to Updating if it was Idle.
        /// </summary>
        /// <exception>Throws an exception upon any abnormal conditions.</exception>
        void RestoreState();

        /// <summary>
        /// Check and report if updates are needed, downloaded, or available.
        /// This method does not change the state.
        /// </summary>
        /// <exception>Throws an exception upon any abnormal conditions.</exception>
        CheckForUpdateResult CheckForUpdates();

        /// <summary>
        /// Cleanup, and then download all update files.
        /// This potentially lets the state go to the Downloading then the Waiting state.
        /// </summary>
        /// <exception>Throws an exception if the state is not Idle.</exception>
        void DownloadUpdates();

        /// <summary>
        /// Check for the proper conditions, and waits for Zalnevex to close.
        /// Everything downloaded is then cleaned up.
        /// This potentially lets the state go to the Updating state.
        /// </summary>
        /// <exception>Throws an exception if the state is not Waiting or Updating.</exception>
        WaitForCloseResult WaitForProgramClose();

        /// <summary>
        /// Check for the proper conditions, and applies the update.
        /// Multiple calls to this function are allowed, until Idle is reached.
        /// Zalnevex is automatically restarted only once, even with multiple applies.
        /// This potentially lets the state go back to the Idle state.
        /// </summary>
        /// <exception>Throws an exception if the state is not Waiting or Downloading (and calls CleanUp).</exception>
        /// <exception>No exceptions are thrown while in the Updating state.</exception>
        void ApplyPatch();

        /// <summary>
        /// Check for and incrementally apply a self update.
        /// This potentially lets the state go back to the Idle state.
        /// </summary>
        /// <returns>True if a self update restart is needed ASAP, and false otherwise.</returns>
        bool ApplySelfUpdate();

        /// <summary>
        /// Starts the Windows service, and waits until it is no longer Stopped.
        /// Does nothing if the state is not Updating.
        /// This method remains the same Updating state when it returns.
        /// </summary>
        /// <exception>Throws an exception if anything fails.</exception>
        void RestartService();
    }

    /// <summary>
    /// Values are fixed explicitly, so a stored or transmitted number keeps its meaning if members
    /// are reordered.
    /// </summary>
    public enum WaitForCloseResult
    {
        /// <summary>
        /// Zalnevex is still running, so the patch cannot be applied yet.
        /// </summary>
        ZalnevexOn = 0,
        FanSelectOn = 1,
        /// <summary>
        /// A downloaded file is absent, so applying would fail.
        /// </summary>
        MissingFile = 2,
        /// <summary>
        /// Nothing blocks the patch; the state can move on to Updating.
        /// </summary>
        AllClear = 3
    }

    /// <summary>
    /// Member order follows the update cycle; RestoreState leaves Updating alone and moves Idle to
    /// Updating.
    /// </summary>
    public enum UpdaterState
    {
        Idle,
        Downloading,
        Waiting,
        /// <summary>
        /// Patch is being applied; ApplyPatch may repeat here and does not throw.
        /// </summary>
        Updating
    }
}
