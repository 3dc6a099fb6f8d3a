namespace QuareTro
{
    /// <summary>
    /// Informazioni sull'esecuzione del solver
    /// </summary>
    public sealed class DllOutputInfo
    {
        /// <summary> Tempo di risoluzione (s) </summary>
        public double ExecutionTime { get; }

        /// <summary>  iterazioni per raggiungere la convergenza </summary>
        public int IterationsCount { get; }

        /// <summary> Codice di fine esecuzione del solver </summary>
        public int ExitCode { get; }

        #region [ construction ]

        /// <summary>
        /// Values are stored exactly as given. No range check is made on time, iterations or exit
        /// code.
        /// </summary>
        public DllOutputInfo(double executionTime, int iterationsCount, int exitCode)
        {
            ExecutionTime = executionTime;
            IterationsCount = iterationsCount;
            ExitCode = exitCode;
        }

        public DllOutputInfo(DllOutputInfo other)
        {
            IterationsCount = other.IterationsCount;
            ExitCode = other.ExitCode;
            ExecutionTime = other.ExecutionTime;
        }

        #endregion

        #region [ public methods ]

        /// <summary> Rappresentazione in stringa dei parametri di dell'info </summary>
        public override string ToString() => $"Iteration: {IterationsCount} ExitCode: {ExitCode} ElapsedSeconds: {ExecutionTime}";

        /// <summary>
        /// Compares all three fields through a value tuple, so ExecutionTime must match exactly.
        /// Two runs with the same result but different timings are not equal.
        /// </summary>
        public override bool Equals(object obj) =>
            obj is DllOutputInfo other ? (IterationsCount, ExitCode, ExecutionTime).Equals((other.IterationsCount, other.ExitCode, other.ExecutionTime)) : false;

        /// <summary>
        /// Built from the same tuple as Equals, so the two stay consistent.
        /// </summary>
        public override int GetHashCode() => (IterationsCount, ExitCode, ExecutionTime).GetHashCode();

        #endregion
    }
}
