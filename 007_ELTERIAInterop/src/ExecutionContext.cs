using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuareTro;

namespace ELTERIA.Interop
{
    static class ExecutionContext
    {
        private static readonly object executionContextLock = new object();

        static readonly HybridLocal<UserData> userData = new HybridLocal<UserData>();
        static readonly HybridLocal<CustomerData> customerData = new HybridLocal<CustomerData>();
        static readonly HybridLocal<ProjectData> projectData = new HybridLocal<ProjectData>();

        static readonly HybridLocal<IList<ICollection<Models.ValidationOutcome>>> validationOutcomes = new HybridLocal<IList<ICollection<Models.ValidationOutcome>>>();

        internal static UserData DefaultUserData { get; set; }
        internal static CustomerData DefaultCustomerData { get; set; }

        internal static UserData UserData
        {
            // A null per-operation value falls back to the shared default, so assigning null
            // brings the default back.
            get { return userData.Value ?? DefaultUserData; }
            set { userData.Value = value; }
        }
        internal static CustomerData CustomerData
        {
            get { return customerData.Value ?? DefaultCustomerData; }
            set { customerData.Value = value; }
        }
        internal static ProjectData ProjectData
        {
            // Has no default and returns null when unset.
            get { return projectData.Value; }
            set { projectData.Value = value; }
        }

        internal static IList<ICollection<Models.ValidationOutcome>> ValidationOutcomes
        {
            get { return validationOutcomes.Value; }
            set { validationOutcomes.Value = value; }
        }

        internal static void SetDefaultContext(UserData userData, CustomerData customerData)
        {
            // Both defaults change under one lock, but the getters read them without it.
            lock (executionContextLock)
            {
                DefaultUserData = userData;
                DefaultCustomerData = customerData;
            }
        }

        /// <summary>
        /// Keeps a value in a thread-local store and an async-local store; a set outside a task writes
        /// both, and every get picks one. It is never cached.
        /// </summary>
        class HybridLocal<T>
        {
            readonly ThreadLocal<T> threadLocal = new ThreadLocal<T>();
            readonly AsyncLocal<T> asyncLocal = new AsyncLocal<T>();

            internal T Value
            {
                get { return IsAsyncContext ? asyncLocal.Value : threadLocal.Value; }
                set
                {
                    asyncLocal.Value = value;
                    if (!IsAsyncContext)
                        threadLocal.Value = value;
                }
            }

            static bool IsAsyncContext
            {
                // Counts as asynchronous while a task body is running or a synchronization context
                // is installed. On the same thread the answer can change between a set and a later
                // get, so a set made outside a task is written to both stores.
                get { return Task.CurrentId != null || SynchronizationContext.Current != null; }
            }
        }
    }
}
