/*
 * Collects error codes in the order they were added and drops NO_ERRORS, so HasErrors and GetError
 * report only real errors; GetError returns the first one, or NO_ERRORS when empty.
 */
using System.Collections.Generic;

namespace BradeRio.Calculations
{
    public class ErrorManager
    {
        /// <summary>
        /// Error list.
        /// </summary>
        private List<ERRORS> errors;

        public ErrorManager()
        {
            errors = new List<ERRORS>();
        }

        public ERRORS GetError()
        {
            if (HasErrors())
            {
                return errors[0];
            }

            return ERRORS.NO_ERRORS;
        }

        public List<ERRORS> GetErrors()
        {
            // Returns the internal list itself, so caller changes show up here.
            return errors;
        }

        public bool HasErrors()
        {
            return errors.Count > 0;
        }

        public void Add(ERRORS error)
        {

            if (error == ERRORS.NO_ERRORS)
            {
                return;
            }

            // Duplicate codes are kept.
            errors.Add(error);
        }

        public void Add(List<ERRORS> range)
        {
            foreach(ERRORS error in range)
            {
                Add(error);
            }
        }

        public void Clear()
        {
            errors.Clear();
        }
    }
}
