namespace AlvaNix
{
    public static class EnumsHelper
    {
        /// <summary>
        /// This is a subset of IsCoupling. Male/female butt-weld and lap-joint ends count as
        /// couplings but not as coupling-only.
        /// </summary>
        public static bool IsCouplingOnly(this ConnectionEndType input)
            => input == ConnectionEndType.LapJointStubEnd
            || input == ConnectionEndType.PressedCollar
            || input == ConnectionEndType.Adaptor;

        public static bool IsCoupling(this ConnectionEndType input)
            => input.IsCouplingOnly()
            || input == ConnectionEndType.ButtWeldMale
            || input == ConnectionEndType.ButtWeldFemale
            || input == ConnectionEndType.LapJointMale
            || input == ConnectionEndType.LapJointFemale;

        /// <summary>
        /// None of these flange types appears in either coupling list.
        /// </summary>
        public static bool IsFlange(this ConnectionEndType input)
            => input == ConnectionEndType.BlindFlange
            || input == ConnectionEndType.LapJointFlange_LoosePlateFlange
            || input == ConnectionEndType.SlipOnFlange_PlateFlange
            || input == ConnectionEndType.ThreadedFlange
            || input == ConnectionEndType.WeldingNeckFlange;

        /// <summary>
        /// Swaps butt-weld and lap-joint for the same gender or plain end, so applying it twice
        /// returns the input for those six types. Every other input gives None.
        /// </summary>
        public static ConnectionEndType GetConnectionEndTypeWithAlternativeJoint(ConnectionEndType input)
        {
            return input == ConnectionEndType.ButtWeldMale
                ? ConnectionEndType.LapJointMale
                : input == ConnectionEndType.LapJointMale
                    ? ConnectionEndType.ButtWeldMale
                    : input == ConnectionEndType.ButtWeldFemale
                        ? ConnectionEndType.LapJointFemale
                        : input == ConnectionEndType.LapJointFemale
                            ? ConnectionEndType.ButtWeldFemale
                            : input == ConnectionEndType.LapJointPlainEnd
                                ? ConnectionEndType.ButtWeldPlainEnd
                                : input == ConnectionEndType.ButtWeldPlainEnd
                                    ? ConnectionEndType.LapJointPlainEnd
                                    : ConnectionEndType.None;
        }

        /// <summary>
        /// Checks if two coating application types overlap (i.e., have a common part or one includes the other).
        /// This also correctly handles the 'WholeCoil' flag.
        /// </summary>
        /// <param name="firstCoatedPart">The first application to check.</param>
        /// <param name="secondCoatedPart">The second application to check.</param>
        /// <returns>True if there is any overlap, otherwise false.</returns>
        public static bool OverlapsWith(this CoatingApplicability firstCoatedPart, CoatingApplicability secondCoatedPart)
        {
            // Rules 1 and 2 test exact equality, so they fire only when an argument is exactly
            // WholeCoil or FinsBlock, not a combination containing it. The result does not depend
            // on argument order, and rule 3 is false whenever either side is None.
            return
                // Rule 1: 'WholeCoil' overlaps with any non-empty selection.
                (firstCoatedPart == CoatingApplicability.WholeCoil && secondCoatedPart != CoatingApplicability.None) ||
                (secondCoatedPart == CoatingApplicability.WholeCoil && firstCoatedPart != CoatingApplicability.None) ||

                // Rule 2: 'FinsBlock' overlaps with 'Tubes' or 'Fins'.
                (firstCoatedPart == CoatingApplicability.FinsBlock && (secondCoatedPart.HasFlag(CoatingApplicability.Tubes) || secondCoatedPart.HasFlag(CoatingApplicability.Fins))) ||
                (secondCoatedPart == CoatingApplicability.FinsBlock && (firstCoatedPart.HasFlag(CoatingApplicability.Tubes) || firstCoatedPart.HasFlag(CoatingApplicability.Fins))) ||

                // Rule 3: Check for a common flag with a simple bitwise AND.
                (firstCoatedPart & secondCoatedPart) != 0;
        }
    }
}
