namespace QuareTro
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.ExceptionServices;
    using AlvaNix;
    using Renneren;
    using ELTERIA.Interop;

    /// <summary>
    /// Provides the base class for the optimizer.
    /// </summary>
    public abstract class BaseOptimizer
    {
        /// <summary>
        /// Gets the optimization type.
        /// </summary>
        internal OptimizationType OptimizationType { get; }

        /// <summary>
        /// Gets the project.
        /// </summary>
        protected ProjectData Project { get; }

        /// <summary>
        /// Gets the original heat exchanger data.
        /// </summary>
        protected HeatExchangerInputs OriginalInputs { get; }

        /// <summary>
        /// Gets the data provider.
        /// </summary>
        protected IDataProvider DataProvider { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseOptimizer" /> class.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="heatExchangerInputs">The heat exchanger inputs.</param>
        /// <param name="optimizationType">Type of the optimization.</param>
        internal BaseOptimizer(ProjectData project, HeatExchangerInputs heatExchangerInputs, OptimizationType optimizationType)
        {
            // DataProvider is taken from the project when the optimizer is built, so a later
            // change on the project is not seen.
            this.Project = project;
            this.OriginalInputs = heatExchangerInputs;
            this.DataProvider = project.DataProvider;
            this.OptimizationType = optimizationType;
        }

        /// <summary>
        /// Performs the optimization.
        /// </summary>
        /// <param name="throwOnFail">If set to true no exception is thrown.</param>
        /// <returns>The best heat exchanger.</returns>
        /// <exception cref="SolutionNotFoundException">SolutionNotFound</exception>
        public HeatExchanger Optimize(bool throwOnFail)
        {
            // Recupera la lista delle combinazioni
            var heCandidates = this.GetOptimizationCandidates();

            // Esegue la computazione
            var exception = this.Compute(heCandidates, throwOnFail, true);

            // Determina la soluzione migliore
            var compatibles = heCandidates.Where(v => v.CalculationStatus == CalculationStatus.Completed).ToList();

            // Ritorna il migliore
            if (compatibles.Count > 0)
                return this.ChooseBestOptimization(compatibles);

            // When no candidate completed, the last captured exception is rethrown with its
            // original stack trace. SolutionNotFoundException is thrown only when no exception was
            // captured.
            if (exception != null)
                exception.Throw();

            // Nessuna soluzione
            throw new SolutionNotFoundException("SolutionNotFound");
        }

        /// <summary>
        /// Gets the optimization candidates.
        /// </summary>
        /// <returns>The list of candidates.</returns>
        protected abstract IList<HeatExchanger> GetOptimizationCandidates();

        /// <summary>
        /// Chooses the best optimization.
        /// </summary>
        /// <param name="heCandidates">The candidates.</param>
        /// <returns>The best heat exchanger.</returns>
        protected abstract HeatExchanger ChooseBestOptimization(IList<HeatExchanger> heCandidates);

        /// <summary>
        /// Computes the specified candidates.
        /// </summary>
        /// <param name="heCandidates">The he candidates.</param>
        /// <param name="throwOnFail">If true exceptions are avoided.</param>
        /// <param name="useMultithread">If true the computation will be paralellized.</param>
        /// <returns>An output eventually containing an exception.</returns>
        private ExceptionDispatchInfo Compute(IList<HeatExchanger> heCandidates, bool throwOnFail, bool useMultithread = true)
        {
            // Executa il calcolo
            ExceptionDispatchInfo lastException = null;
            // Candidates are computed one after another even though useMultithread is passed. Only
            // the last failure is kept.
            foreach (var item in heCandidates)
            {
                var exception = ComputeSingle(item, throwOnFail);
                if (exception != null)
                    lastException = exception;
            }
            return lastException;
        }

        /// <summary>
        /// Computes the single heat exchanger.
        /// </summary>
        /// <param name="he">The heat exchanger.</param>
        /// <param name="throwOnFail">If true exceptions are avoided.</param>
        /// <returns>An output eventually containing an exception.</returns>
        private static ExceptionDispatchInfo ComputeSingle(HeatExchanger he, bool throwOnFail)
        {
            // Any failure marks the candidate Failed. With throwOnFail the exception propagates at
            // once and stops the remaining candidates.
            try
            {
                // Esegue il calcolo
                ThermoSolverFactory.Create(he).Solve();

                // Calcolo delle variabili constructive
                he.ComputeConstructiveVariables(he.OverallLength, he.OverallHeight, he.OverallDepth, skipInteraxis: false);

                // Ottimizzazione di espansione intero / ricoperto di grafite
                bool isChanged = false;

                // Verifica che includa PED più conservativo rispetto
                var computedPed = he.NormsData.PedClassification.Category;
                // Headers whose norm has a lower PED category than the computed one are raised to
                // at least that category.
                foreach (var header in he.HeadersData.Where(v => v.Norm.PedCategory < computedPed))
                {
                    // Recupera la prima norma Ped disponibile
                    var currentNorm = header.Header.Norms.FirstOrDefault(v => v.PedCategory >= computedPed);
                    // If a norm of the same header satisfies the category, only the norm is
                    // swapped and no recomputation is needed.
                    if (currentNorm != null)
                    {
                        header.Norm = currentNorm;
                        continue;
                    }

                    // Se non ci sono norme compatibili aggiorna l'header e ricalcola
                    var pipe = he.TubesData.FilterHeaders(he.Type, he.NormsData, he.OperatingConditions, header.Header.Material).FirstOrDefault(v => v.Item.Norms.Any(n => n.PedCategory >= computedPed)).Item;
                    // When no compatible pipe exists, the header keeps its lower category and the
                    // loop moves on without failing.
                    if (pipe == null)
                        continue;

                    // The new header takes the first norm of the pipe, which is not necessarily
                    // the one that met the category check.
                    header.Norm = pipe.Norms.First();
                    header.Header = pipe;
                    isChanged = true;
                }

                // Changing a header changes the design, so the whole solve is repeated. This
                // recursion ends only once no header needs replacing.
                if (isChanged)
                    return ComputeSingle(he, throwOnFail);

                // Calcola il costo dello scambiatore
                try
                {
                    // A cost failure does not fail the candidate, so a completed design may lack a
                    // cost.
                    he.ComputeCost();
                }
                catch
                {
                    // Ignore
                }

                // Calcola i segni dello scambiatore
                he.ComputeSign();
            }
            catch (Exception ex)
            {
                he.CalculationStatus = CalculationStatus.Failed;
                if (throwOnFail)
                    throw;
                return ExceptionDispatchInfo.Capture(ex);
            }
            return null;
        }
    }
}
