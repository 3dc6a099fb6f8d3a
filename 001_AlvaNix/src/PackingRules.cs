namespace AlvaNix
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Contains the methods that implement the business rules/logic about packing numbers.
    /// </summary>
    public static class PackingRules
    {
        #region Constants.

        public const int SIZES_CUTTING_ROUNDING_FACTOR = 10;

        // Reinforcement bolts and skids.
        public const double SLAT_WIDTH = 100;
        public const double SLAT_HEIGHT = 25;
        public const double REDUCED_SIZE_SLAT_WIDTH = 50;
        public const double REDUCED_SIZE_SLAT_HEIGHT = 25;
        public const double SKID_WIDTH = 100;
        public const double SKID_HEIGHT = 100;
        public const double LOWERED_SKID_WIDTH = 100;
        public const double LOWERED_SKID_HEIGHT = 50;
        public const double SHIM_WIDTH = 100;
        public const double SHIM_HEIGHT = 25;
        public const double SHIM_LENGTH_MARGIN = 5;

        // General limits/constraints.
        public const double GROUP_MAX_DELTA_LENGTH = 300;
        public const double GROUP_MAX_DELTA_HEIGHT = 300;
        public const double STACK_MAX_DELTA_LENGTH = 100;
        public const double STACK_MAX_DELTA_HEIGHT = 0.001;
        public const double STACK_MAX_ITEM_WEIGHT = 20;
        public const double STACK_MAX_INTERNAL_H = 1100;

        // Pallet limits/constraints.
        public const double PALLET_MAX_WEIGHT = 800;
        public const double PALLET_MAX_WIDTH = 1200;
        public const double PALLET_STANDARD_MIN_LENGTH = 850;
        public const double PALLET_ABSOLUTE_MIN_LENGTH = 350;
        public const double PALLET_LAT_PITCH = 200;
        public const double PALLET_MIN_LON_GAP = 550;
        public const double PALLET_ABSOLUTE_MIN_LON_GAP = 50;
        public const double PALLET_MAX_LON_GAP = 800;
        public const double PALLET_MIN_LON_OVERHANG = 50;
        public const double PALLET_MAX_LON_OVERHANG = 250;
        public const double PALLET_LAT_OVERHANG = 0;

        // Reinforced pallet limits/constraints.
        private const double REINFORCED_PALLET_MAX_WEIGHT = 2500;
        private const double REINFORCED_PALLET_MAX_WIDTH = 1200;
        public const double REINFORCED_PALLET_STANDARD_MIN_LENGTH = 850;
        public const double REINFORCED_PALLET_ABSOLUTE_MIN_LENGTH = 350;
        public const double REINFORCED_PALLET_LAT_PITCH = 100;
        public const double REINFORCED_PALLET_MIN_LON_GAP = 550;
        public const double REINFORCED_PALLET_ABSOLUTE_MIN_LON_GAP = 50;
        public const double REINFORCED_PALLET_MAX_LON_GAP = 800;
        public const double REINFORCED_PALLET_MIN_LON_OVERHANG = 50;
        public const double REINFORCED_PALLET_MAX_LON_OVERHANG = 250;
        public const double REINFORCED_PALLET_LAT_OVERHANG = 0;

        // EURO pallet.
        public const double EURO_PALLET_UNI_EN_13698_1_LENGTH = 1200;
        public const double EURO_PALLET_UNI_EN_13698_1_HEIGHT = 144;
        public const double EURO_PALLET_UNI_EN_13698_1_WIDTH = 800;

        // Crate limits/constraints.
        public const double CRATE_MAX_MULTI_ITEM_WEIGHT = 1500;
        public const double CRATE_MAX_INTERNAL_WIDTH = 1100;
        public const double CRATE_STANDARD_MIN_LENGTH = 700;
        public const double CRATE_ABSOLUTE_MIN_LENGTH = 400;
        public const double CRATE_BTSD_LAT_PITCH = 300;
        public const double CRATE_BT_LAT_OVERHANG = 0;
        public const double CRATE_BTBF_MIN_LON_GAP = 350;
        public const double CRATE_ABSOLUTE_BTBF_MIN_LON_GAP = 50;
        public const double CRATE_BTBF_MAX_LON_GAP = 500;
        public const double CRATE_BTBF_MIN_LON_OVERHANG = 50;
        public const double CRATE_BTBF_MAX_LON_OVERHANG = 250;
        public const double CRATE_BF_LAT_PITCH = 500;
        public const double CRATE_BF_LAT_OVERHANG = 200;
        public const double CRATE_V_SLATS_GROUND_DISTANCE = 30;

        // Reinforced crates limits/constraints.
        public const double REINFORCED_CRATE_TRANSPORT_HEIGHT_DIFFERENCE = 50;
        public const double REINFORCED_CRATE_MAX_MULTI_ITEM_WEIGHT = 2500;
        public const double REINFORCED_CRATE_MAX_INTERNAL_WIDTH = 1100;
        public const double REINFORCED_CRATE_STANDARD_MIN_LENGTH = 700;
        public const double REINFORCED_CRATE_ABSOLUTE_MIN_LENGTH = 400;
        public const double REINFORCED_CRATE_BT_LAT_PITCH = 100;
        public const double REINFORCED_CRATE_TPSD_LAT_PITCH = 300;
        public const double REINFORCED_CRATE_BT_LAT_OVERHANG = 0;
        public const double REINFORCED_CRATE_BTBF_MIN_LON_GAP = 350;
        public const double REINFORCED_CRATE_ABSOLUTE_BTBF_MIN_LON_GAP = 50;
        public const double REINFORCED_CRATE_BTBF_MAX_LON_GAP = 500;
        public const double REINFORCED_CRATE_BTBF_MIN_LON_OVERHANG = 50;
        public const double REINFORCED_CRATE_BTBF_MAX_LON_OVERHANG = 250;
        public const double REINFORCED_CRATE_BF_LAT_PITCH = 500;
        public const double REINFORCED_CRATE_BF_LAT_OVERHANG = 200;
        public const double REINFORCED_CRATE_V_SLATS_GROUND_DISTANCE = 30;

        // Box (customized crate) limits/constraints.
        public const double BOX_MAX_MULTI_ITEM_WEIGHT = 2500;
        public const double BOX_MAX_INTERNAL_WIDTH = 1100;
        public const double BOX_STANDARD_MIN_LENGTH = 700;
        public const double BOX_ABSOLUTE_MIN_LENGTH = 400;
        public const double BOX_ALL_LAT_PITCH = 100;
        public const double BOX_BT_LAT_OVERHANG = 0;
        public const double BOX_BTBF_MIN_LON_GAP = 350;
        public const double BOX_ABSOLUTE_BTBF_MIN_LON_GAP = 50;
        public const double BOX_BTBF_MAX_LON_GAP = 500;
        public const double BOX_BTBF_MIN_LON_OVERHANG = 50;
        public const double BOX_BTBF_MAX_LON_OVERHANG = 250;
        public const double BOX_BF_LAT_OVERHANG = 200;
        public const double BOX_V_SLATS_GROUND_DISTANCE = 30;

        // Extra sizes of the packing's sizes that create enough room for internal elements, and room for external needs.
        public const double INTERNAL_LENGTH_EXTRA_SIZE_NORMAL = 50;
        public const double INTERNAL_LENGTH_EXTRA_SIZE_BIPHASE = 100;
        public const double INTERNAL_LENGTH_EXTRA_SIZE_BIG_HE = 150;
        public const double INTERNAL_LENGTH_BIG_HE_LEN_MIN = 5000;
        public const double INTERNAL_LENGTH_BIG_HE_WEIGHT_MIN = 1500;
        public const double EXTERNAL_LENGTH_EXTRA_SIZE = 100;
        public const double INTERNAL_HEIGHT_STD_CONNECTIONS_EXTRA = 10;
        public const double INTERNAL_HEIGHT_UP_CONNECTIONS_EXTRA = 20;
        public const double INTERNAL_HEIGHT_STACKED_COIL_EXTRA = 25;
        public const double EXTERNAL_HEIGHT_LOWERED_THRESHOLD = 2450;
        public const double EXTERNAL_HEIGHT_SKID_EXTRA = 175;
        public const double EXTERNAL_HEIGHT_LOWERED_SKID_EXTRA = 125;
        public const double EXTERNAL_HEIGHT_PALLET_SKID_EXTRA = 125;
        public const double EXTERNAL_HEIGHT_PALLET_LOWERED_SKID_EXTRA = 75;
        public const double INTERNAL_WIDTH_SPACING_EXTRA = 10;
        public const double INTERNAL_WIDTH_STD_CONN_EXTRA = 10;
        public const double INTERNAL_WIDTH_SQUARE_CONN_EXTRA = 50;
        public const double INTERNAL_WIDTH_EXTRA_TREATMENT = 20;
        public const double EXTERNAL_WIDTH_EXTRA = 100;
        #endregion Constants.

        #region General size calculations.

        /// <summary>
        /// Gets the heat exchanger's maximum internal length (at its base), extrapolated from the provided parameters.
        /// </summary>
        /// <param name="maxLengthWithConnections">The heat exchanger's maximum length, including connections located on its base.</param>
        /// <param name="totalWeight">The heat exchanger's weight.</param>
        /// <param name="containsEdCondRev">A flag informing if the heat exchanger's type is either ED, COND, or REV.</param>
        /// <param name="packingCode">The packing code.</param>
        /// <returns>The heat exchanger's maximum internal length.</returns>
        public static double GetInternalLength(double maxLengthWithConnections, double totalWeight, bool containsEdCondRev, PackingCode packingCode)
        {
            double extraLength;
            // The big-exchanger margin takes priority over the biphase one, even for ED, COND or
            // REV types.
            if (maxLengthWithConnections > PackingRules.INTERNAL_LENGTH_BIG_HE_LEN_MIN || totalWeight > PackingRules.INTERNAL_LENGTH_BIG_HE_WEIGHT_MIN)
            {
                extraLength = PackingRules.INTERNAL_LENGTH_EXTRA_SIZE_BIG_HE;
            }
            else if (containsEdCondRev)
            {
                extraLength = PackingRules.INTERNAL_LENGTH_EXTRA_SIZE_BIPHASE;
            }
            else
            {
                extraLength = PackingRules.INTERNAL_LENGTH_EXTRA_SIZE_NORMAL;
            }

            double length = maxLengthWithConnections + extraLength;
            // Small sizes (under 200) and packing codes other than none, pallet or a plain wooden
            // crate round up to 100 mm steps. All others round to 10 mm steps. Example: 1234 on a
            // pallet gives 1240.
            bool useRoundingFactor = ((maxLengthWithConnections + extraLength) < 200) || !(packingCode == PackingCode.None || packingCode == PackingCode.Pallet || packingCode == PackingCode.WoodenCrate || packingCode == PackingCode.HeatTreatedWoodenCrate);
            double result = Utils.CeilingToMultiple(length, useRoundingFactor ? 100 : PackingRules.SIZES_CUTTING_ROUNDING_FACTOR);
            return result;
        }

        /// <summary>
        /// Returns the outermost length of the heat exchanger based on the parameters passed.
        /// </summary>
        /// <param name="maxLengthWithConnections">The heat exchanger's max length including the connections (theoretically located at the base of the heat exchanger).</param>
        /// <param name="totalWeight">The heat exchanger's weight.</param>
        /// <param name="containsEdCondRev">A flag informing if the heat exchanger's type is either ED, COND, or REV.</param>
        /// <param name="packingCode">The packing code.</param>
        /// <param name="useEuroPallet">A flag used for suggesting the use of an expensive (but safer) &quot;EURO&quot; pallet.</param>
        /// <returns>The heat exchanger's outermost length.</returns>
        public static double GetExternalLength(double maxLengthWithConnections, double totalWeight, bool containsEdCondRev, PackingCode packingCode, bool useEuroPallet = false)
        {
            if (useEuroPallet)
            {
                // A EURO pallet has a fixed length whatever the exchanger size, so a longer
                // exchanger is not reflected here.
                return PackingRules.EURO_PALLET_UNI_EN_13698_1_LENGTH;
            }

            return PackingRules.GetInternalLength(maxLengthWithConnections, totalWeight, containsEdCondRev, packingCode) + PackingRules.EXTERNAL_LENGTH_EXTRA_SIZE;
        }

        /// <summary>
        /// Gets the heat exchanger's maximum internal height (at its base), calculated from the specified parameters.
        /// </summary>
        /// <param name="totalHeight">The heat exchanger's total height.</param>
        /// <param name="hasUpConnections">A flag informing if the heat exchanger is to be packed to a crate and has up connections.</param>
        /// <param name="packingCode">The packing code.</param>
        /// <param name="isTwoStackedCoils">A flag informing if the heat exchanger is to be packed to a crate and has two stacked coils.</param>
        /// <returns>The heat exchanger's maximum internal height (at its base).</returns>
        public static double GetInternalHeight(double totalHeight, bool hasUpConnections, PackingCode packingCode, bool isTwoStackedCoils)
        {
            double extra = PackingRules.GetStackedItemsSpacing(hasUpConnections, isTwoStackedCoils);
            double height = totalHeight + extra;
            // The same rounding rule as for length: under 200, or a code outside the list, rounds
            // to 100 mm steps.
            bool useRoundingFactor = (totalHeight + extra < 200) || !(packingCode == PackingCode.None || packingCode == PackingCode.Pallet || packingCode == PackingCode.WoodenCrate || packingCode == PackingCode.HeatTreatedWoodenCrate);
            double result = Utils.CeilingToMultiple(height, useRoundingFactor ? 100 : PackingRules.SIZES_CUTTING_ROUNDING_FACTOR);
            return result;
        }

        /// <summary>
        /// Gets the heat exchanger's outermost height (at its base), calculated from the specified parameters.
        /// </summary>
        /// <param name="totalHeight">The heat exchanger's total height.</param>
        /// <param name="hasUpConnections">A flag informing if the heat exchanger has connections located on its upside.</param>
        /// <param name="isTwoStackedCoils">A flag informing if the heat exchanger is packed to a crate and has two stacked coils, or if it is packed to a pallet.</param>
        /// <param name="hasLoweredSkid">A flag informing if the heat exchanger is to be packed to a pallet and has a lowered skid.</param>
        /// <param name="packingCode">The packing code.</param>
        /// <param name="useEuroPallet">A flag used for suggesting the use of an expensive (but safer) &quot;EURO&quot; pallet.</param>
        /// <returns>The heat exchanger's outermost height (at its base).</returns>
        public static double GetExternalHeight(double totalHeight, bool hasUpConnections, bool isTwoStackedCoils, bool hasLoweredSkid, PackingCode packingCode, bool useEuroPallet = false)
        {
            double internalHeight = PackingRules.GetInternalHeight(totalHeight, hasUpConnections, packingCode, isTwoStackedCoils);
            double extraHeight;
            if (useEuroPallet)
            {
                extraHeight = PackingRules.EURO_PALLET_UNI_EN_13698_1_HEIGHT;
            }
            else if (packingCode == PackingCode.Pallet || packingCode == PackingCode.ReinforcedPallet)
            {
                // A pallet uses a smaller extra above the lowered threshold, whatever
                // hasLoweredSkid says.
                extraHeight = internalHeight >= PackingRules.EXTERNAL_HEIGHT_LOWERED_THRESHOLD ? PackingRules.EXTERNAL_HEIGHT_PALLET_LOWERED_SKID_EXTRA : PackingRules.EXTERNAL_HEIGHT_PALLET_SKID_EXTRA;
            }
            else
            {
                extraHeight = hasLoweredSkid ? PackingRules.EXTERNAL_HEIGHT_LOWERED_SKID_EXTRA : PackingRules.EXTERNAL_HEIGHT_SKID_EXTRA;
            }

            return internalHeight + extraHeight;
        }

        /// <summary>
        /// Gets the heat exchanger's maximum internal width (at its base), calculated from the parameters specified.
        /// </summary>
        /// <param name="totalWidth">The heat exchanger's total width.</param>
        /// <param name="stdConnCount">The number of standard connections.</param>
        /// <param name="stdConnCountTreatment">The number of standard connections, heat treated.</param>
        /// <param name="squareConnCount">The number of square connections.</param>
        /// <param name="squareConnCountTreatment">The number of square connections, hea treated.</param>
        /// <param name="packingCode">The packing code.</param>
        /// <returns>The heat exchanger's maximum internal width (at its base).</returns>
        public static double GetInternalWidth(double totalWidth, int stdConnCount, int stdConnCountTreatment, int squareConnCount, int squareConnCountTreatment, PackingCode packingCode)
        {
            int connCount = stdConnCount + stdConnCountTreatment + squareConnCount + squareConnCountTreatment;

            double connExtra;
            double cutExtra;

            // With a single connection, clearance depends on whether it is square or treated, and
            // treatment raises both extras to at least 20.
            if (connCount == 1)
            {
                bool isTreat = stdConnCountTreatment > 0 || squareConnCountTreatment > 0;
                bool isSquare = squareConnCount > 0 || squareConnCountTreatment > 0;
                connExtra = 0;
                cutExtra = isSquare ? PackingRules.INTERNAL_WIDTH_SQUARE_CONN_EXTRA : PackingRules.INTERNAL_WIDTH_STD_CONN_EXTRA;
                if (isTreat)
                {
                    connExtra = Math.Max(connExtra, PackingRules.INTERNAL_WIDTH_EXTRA_TREATMENT);
                    cutExtra = Math.Max(cutExtra, PackingRules.INTERNAL_WIDTH_EXTRA_TREATMENT);
                }
            }
            else
            {
                bool isTreat = stdConnCountTreatment > 0 || squareConnCountTreatment > 0;
                connExtra = isTreat ? PackingRules.INTERNAL_WIDTH_EXTRA_TREATMENT : 0;
                cutExtra = isTreat ? PackingRules.INTERNAL_WIDTH_EXTRA_TREATMENT : 0;
            }

            // Each extra connection of one kind adds that kind's pitch. Treated square connections
            // use the square pitch.
            double spacingExtra = (Math.Max(0, stdConnCount - 1) * PackingRules.INTERNAL_WIDTH_STD_CONN_EXTRA) + (Math.Max(0, stdConnCountTreatment - 1) * PackingRules.INTERNAL_WIDTH_EXTRA_TREATMENT) + (Math.Max(0, squareConnCount - 1) * PackingRules.INTERNAL_WIDTH_SQUARE_CONN_EXTRA) + (Math.Max(0, squareConnCountTreatment - 1) * PackingRules.INTERNAL_WIDTH_SQUARE_CONN_EXTRA);

            int[] counts = new int[] { stdConnCount, stdConnCountTreatment, squareConnCount, squareConnCountTreatment };
            double[] extras = new double[] { PackingRules.INTERNAL_WIDTH_STD_CONN_EXTRA, PackingRules.INTERNAL_WIDTH_EXTRA_TREATMENT, PackingRules.INTERNAL_WIDTH_SQUARE_CONN_EXTRA, PackingRules.INTERNAL_WIDTH_SQUARE_CONN_EXTRA };
            double consecutiveExtra = 0;
            int previousCount = -1;
            // Between each adjacent pair of kinds that are present, the larger of their two
            // pitches is added once.
            for (int i = 0; i < counts.Length; i++)
            {
                if (counts[i] > 0)
                {
                    if (previousCount >= 0)
                    {
                        consecutiveExtra += Math.Max(extras[previousCount], extras[i]);
                    }

                    previousCount = i;
                }
            }

            double result = totalWidth + connExtra + spacingExtra + consecutiveExtra + cutExtra;
            // With standard connections only, the sum is replaced by 10 plus 10 for every full
            // pair. Example: 3 connections add 10 + 1×10 = 20.
            if (connCount > 0 && stdConnCount == connCount)
            {
                double extraCopper = PackingRules.INTERNAL_WIDTH_STD_CONN_EXTRA + ((connCount / 2) * PackingRules.INTERNAL_WIDTH_STD_CONN_EXTRA);
                result = totalWidth + extraCopper;
            }

            // Pallet rounding ignores crates here; only none and pallet round to 10 mm steps.
            bool useRoundingFactor = (result < 200) || !(packingCode == PackingCode.None || packingCode == PackingCode.Pallet);
            // Crates and boxes override the general rounding: they have a minimum width of 100,
            // and plain crates step by 10 while all others step by 50.
            if (packingCode == PackingCode.WoodenCrate || packingCode == PackingCode.HeatTreatedWoodenCrate || packingCode == PackingCode.ReinforcedWoodenCrate
                || packingCode == PackingCode.ReinforcedHeatTreatedWoodenCrate || packingCode == PackingCode.WoodenBox || packingCode == PackingCode.HeatTreatedWoodenBox
                || packingCode == PackingCode.WatertightWoodenBox || packingCode == PackingCode.WoodenBoxWithScrews || packingCode == PackingCode.Box)
            {
                int internalWidthRoundingFactor = packingCode == PackingCode.WoodenCrate || packingCode == PackingCode.HeatTreatedWoodenCrate ? 10 : 50;
                result = Math.Max(result, 100);
                return Utils.CeilingToMultiple(result, internalWidthRoundingFactor);
            }

            return Utils.CeilingToMultiple(result, useRoundingFactor ? 100 : PackingRules.SIZES_CUTTING_ROUNDING_FACTOR);
        }

        /// <summary>
        /// Gets the heat exchanger's outermost width (at its base), calculated from the specified parameters.
        /// </summary>
        /// <param name="totalWidth">The heat exchanger's total width.</param>
        /// <param name="stdConnCount">The number of standard connections.</param>
        /// <param name="stdConnCountTreatment">The number of standard connections, heat treated.</param>
        /// <param name="squareConnCount">The number of square connections.</param>
        /// <param name="squareConnCountTreatment">The number of square connections, hea treated.</param>
        /// <param name="packingCode">The packing code.</param>
        /// <param name="useEuroPallet">A flag used for suggesting the use of an expensive (but safer) &quot;EURO&quot; pallet.</param>
        /// <returns>The heat exchanger's outermost width (at its base).</returns>
        public static double GetExternalWidth(double totalWidth, int stdConnCount, int stdConnCountTreatment, int squareConnCount, int squareConnCountTreatment, PackingCode packingCode, bool useEuroPallet = false)
        {
            if (useEuroPallet)
            {
                return PackingRules.EURO_PALLET_UNI_EN_13698_1_WIDTH;
            }

            double width = PackingRules.GetInternalWidth(totalWidth, stdConnCount, stdConnCountTreatment, squareConnCount, squareConnCountTreatment, packingCode) + PackingRules.EXTERNAL_WIDTH_EXTRA;
            if (packingCode == PackingCode.ReinforcedPallet)
            {
                // A reinforced pallet is widened by half a slat beyond the usual external margin.
                width += SLAT_WIDTH / 2;
            }

            return width;
        }
        #endregion General size calculations.

        /// <summary>
        /// Gets the extra height for the heat exchanger needed for connections poking on the top)
        /// </summary>
        /// <param name="hasUpConnections">A flag informing if the heat exchanger has connections located on its upside.</param>
        /// <param name="isTwoStackedCoils">A flag informing if the heat exchanger has two stacked coils.</param>
        /// <returns>The stacked item spacing.</returns>
        public static double GetStackedItemsSpacing(bool hasUpConnections, bool isTwoStackedCoils)
        {
            // Top connections need a larger gap, and a second stacked coil adds its own gap on top
            // of it.
            var extConnections = hasUpConnections
                ? INTERNAL_HEIGHT_UP_CONNECTIONS_EXTRA
                : INTERNAL_HEIGHT_STD_CONNECTIONS_EXTRA;

            var extStackedCoils = isTwoStackedCoils
                ? PackingRules.INTERNAL_HEIGHT_STACKED_COIL_EXTRA
                : 0;

            return extConnections + extStackedCoils;
        }

        #region Checks.

        /// <summary>
        /// Checks constraints that cannot be overcome when trying to pack the heat exchanger into a pallet.
        /// </summary>
        /// <param name="length">The heat exchanger's length.</param>
        /// <param name="width">The heat exchanger's width.</param>
        /// <param name="weight">The heat exchanger's weight.</param>
        /// <param name="errors">When this method returns, the list of errors that have been encountered, if any; <c>null</c> otherwise.</param>
        /// <returns><c>true</c> if all constraints are met; <c>false</c> otherwise.</returns>
        public static bool CheckConstraintsPallet(double length, double width, double weight, out ICollection<string> errors)
        {
            List<string> messages = new List<string>();
            // All failing checks are collected; errors is always a list, empty when the checks
            // pass, never null.
            if (width > PackingRules.PALLET_MAX_WIDTH)
            {
                messages.Add("ErrorExcessiveWidth");
            }

            if (weight > PackingRules.PALLET_MAX_WEIGHT)
            {
                messages.Add("ErrorExcessiveWeight");
            }

            if (length < PackingRules.PALLET_ABSOLUTE_MIN_LENGTH)
            {
                messages.Add("ErrorLengthTooLow");
            }

            errors = new List<string>(messages);
            return messages.Count == 0;
        }

        /// <summary>
        /// Checks constraints that cannot be overcome when trying to pack the heat exchanger into a reinforced pallet.
        /// </summary>
        /// <param name="length">The heat exchanger's length.</param>
        /// <param name="width">The heat exchanger's width.</param>
        /// <param name="weight">The heat exchanger's weight.</param>
        /// <param name="errors">When this method returns, the list of errors that have been encountered, if any; <c>null</c> otherwise.</param>
        /// <returns><c>true</c> if all constraints are met; <c>false</c> otherwise.</returns>
        public static bool CheckConstraintsReinforcedPallet(double length, double width, double weight, out ICollection<string> errors)
        {
            List<string> messages = new List<string>();
            if (width > REINFORCED_PALLET_MAX_WIDTH)
            {
                messages.Add("ErrorExcessiveWidth");
            }

            if (weight > REINFORCED_PALLET_MAX_WEIGHT)
            {
                messages.Add("ErrorExcessiveWeight");
            }

            // The reinforced pallet reuses the plain pallet's minimum length.
            if (length < PackingRules.PALLET_ABSOLUTE_MIN_LENGTH)
            {
                messages.Add("ErrorLengthTooLow");
            }

            errors = new List<string>(messages);
            return messages.Count == 0;
        }

        /// <summary>
        /// Checks constraints that cannot be overcome when trying to pack the heat exchanger into a crate.
        /// </summary>
        /// <param name="length">The heat exchanger's length.</param>
        /// <param name="height">The heat exchanger's height.</param>
        /// <param name="internalWidth">The heat exchanger's internal width.</param>
        /// <param name="weight">The heat exchanger's weight.</param>
        /// <param name="itemsCount">The heat exchanger's items count.</param>
        /// <param name="errors">When this method returns, the list of errors that have been encountered, if any; <c>null</c> otherwise.</param>
        /// <returns><c>true</c> if all constraints are met; <c>false</c> otherwise.</returns>
        public static bool CheckConstraintsCrate(double length, double height, double internalWidth, double weight, int itemsCount, out ICollection<string> errors)
        {
            List<string> messages = new List<string>();
            if (internalWidth > PackingRules.CRATE_MAX_INTERNAL_WIDTH)
            {
                messages.Add("ErrorExcessiveInternalWidth");
            }

            // The weight limit only applies to crates holding more than one item; a single heavy
            // item passes. The height argument is not checked.
            if (itemsCount > 1 && weight > PackingRules.CRATE_MAX_MULTI_ITEM_WEIGHT)
            {
                messages.Add("ErrorExcessiveWeight");
            }

            if (length < PackingRules.CRATE_ABSOLUTE_MIN_LENGTH)
            {
                messages.Add("ErrorLengthTooLow");
            }

            errors = new List<string>(messages);
            return messages.Count == 0;
        }

        /// <summary>
        /// Checks constraints that cannot be overcome when trying to pack the heat exchanger into a reinforced crate.
        /// </summary>
        /// <param name="length">The heat exchanger's length.</param>
        /// <param name="height">The heat exchanger's height.</param>
        /// <param name="internalWidth">The heat exchanger's internal width.</param>
        /// <param name="weight">The heat exchanger's weight.</param>
        /// <param name="itemsCount">The heat exchanger's items count.</param>
        /// <param name="errors">When this method returns, the list of errors that have been encountered, if any; <c>null</c> otherwise.</param>
        /// <returns><c>true</c> if all constraints are met; <c>false</c> otherwise.</returns>
        public static bool CheckConstraintsReinforcedCrate(double length, double height, double internalWidth, double weight, int itemsCount, out ICollection<string> errors)
        {
            List<string> messages = new List<string>();
            if (internalWidth > PackingRules.REINFORCED_CRATE_MAX_INTERNAL_WIDTH)
            {
                messages.Add("ErrorExcessiveInternalWidth");
            }

            if (itemsCount > 1 && weight > PackingRules.REINFORCED_CRATE_MAX_MULTI_ITEM_WEIGHT)
            {
                messages.Add("ErrorExcessiveWeight");
            }

            if (length < PackingRules.REINFORCED_CRATE_ABSOLUTE_MIN_LENGTH)
            {
                messages.Add("ErrorLengthTooLow");
            }

            errors = new List<string>(messages);
            return messages.Count == 0;
        }

        /// <summary>
        /// Checks constraints that cannot be overcome when trying to pack the heat exchanger into a box.
        /// </summary>
        /// <param name="length">The heat exchanger's length.</param>
        /// <param name="height">The heat exchanger's height.</param>
        /// <param name="internalWidth">The heat exchanger's internal width.</param>
        /// <param name="weight">The heat exchanger's weight.</param>
        /// <param name="itemsCount">The heat exchanger's items count.</param>
        /// <param name="errors">When this method returns, the list of errors that have been encountered, if any; <c>null</c> otherwise.</param>
        /// <returns><c>true</c> if all constraints are met; <c>false</c> otherwise.</returns>
        public static bool CheckConstraintsBox(double length, double height, double internalWidth, double weight, int itemsCount, out ICollection<string> errors)
        {
            List<string> messages = new List<string>();
            if (internalWidth > BOX_MAX_INTERNAL_WIDTH)
            {
                messages.Add("ErrorExcessiveInternalWidth");
            }

            if (itemsCount > 1 && weight > BOX_MAX_MULTI_ITEM_WEIGHT)
            {
                messages.Add("ErrorExcessiveWeight");
            }

            if (length < BOX_ABSOLUTE_MIN_LENGTH)
            {
                messages.Add("ErrorLengthTooLow");
            }

            errors = new List<string>(messages);
            return messages.Count == 0;
        }
        #endregion Checks.
    }
}
