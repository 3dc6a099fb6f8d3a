using System;

namespace AlvaNix
{
    /// <summary>
    /// Gets the rules for price calculation.
    /// </summary>
    public static class PriceRules
    {

        /// <summary>
        /// Compute the amortisation cost per second, in euros.
        /// </summary>
        /// <param name="cost">The initial cost, in euros</param>
        /// <param name="residualValue">Residual value after the end of operating life, in euros</param>
        /// <param name="expectedOperatingLife">Expected operating life, in years</param>
        /// <param name="interest">Interest rate (0.1 for 10%)</param>
        /// <param name="consumedPower">Consumed power, in kW</param>
        /// <param name="electricityCost">Electricity cost, in euros per kWh</param>
        /// <param name="maintenanceCost">Yearly maintenance cost, in euros</param>
        /// <param name="workingDays">Number of working days per year.</param>
        /// <param name="dailyHours">Number of hours per working day.</param>
        /// <returns></returns>
        public static decimal MachineryAmortisation(decimal cost, decimal residualValue, double expectedOperatingLife, decimal interest, double consumedPower, decimal electricityCost, decimal maintenanceCost, int workingDays, int dailyHours)
        {
            // Compound interest over the whole life, then spread evenly per year. Example: 10000
            // cost, 0 residual, 10% over 10 years gives about 2594 per year.
            decimal amortisationCost = (cost - residualValue) *
                (decimal)Math.Pow(1 + (double)interest, expectedOperatingLife) /
                (decimal)expectedOperatingLife;

            var electricityCostPerMinute = (decimal)consumedPower * electricityCost / 60;
            // Amortisation and maintenance are spread over working minutes per year; the final
            // division by 60 applies to the whole sum, electricity included.
            var result = (amortisationCost / (decimal)(workingDays * dailyHours * 60) + electricityCostPerMinute +
                maintenanceCost / (decimal)(workingDays * dailyHours * 60)) / 60;

            // A result of zero or less, for example from a residual value above the cost, throws
            // instead of pricing at no cost.
            if (result <= 0)
                throw new InvalidOperationException("Wrong machinery amortisation.");

            return result;
        }

        /// <summary>
        /// Get the minimum price factor, to ensure that with the chosen margin and the PED category, we match an expected profit factor.
        /// </summary>
        /// <param name="priceFactor">The default price factor.</param>
        /// <param name="finnedLength">The finned length in mm.</param>
        /// <param name="tubesMaterialGroup">Tube material group.</param>
        /// <param name="ped_Cat">PED category.</param>
        public static decimal GetExpectedProfitFactor(decimal priceFactor, double finnedLength, MaterialGroupType tubesMaterialGroup, PedCategory ped_Cat)
        {
            var result = 0.0M;
            // A price factor of zero or less returns 0 rather than a factor.
            if (priceFactor > 0)
            {
                // Margin is 0.05 for copper, 0.12 for other tubes, and 0.22 for titanium, which
                // gets 0.12 plus 0.1.
                decimal Expected_Margin = (tubesMaterialGroup == MaterialGroupType.Copper ? 0.05M : 0.12M) +
                    (tubesMaterialGroup == MaterialGroupType.Titanium ? 0.1M : 0.0M);
                // The price factor is relative to 1.95; the floor keeps the result from falling
                // below the margin itself.
                result = Math.Max(Expected_Margin,
                    1 + Expected_Margin +
                    ((priceFactor / 1.95M) - 1.0M) +
                    Correction_factor(finnedLength) + Correction_factor_PED_ASME(ped_Cat));

            }
            return result;
        }

        public static decimal Correction_factor(double finnedLength)
        {
            // Example: a finned length of 2500 mm gives 0.02 + 0.02 = 0.04.
            return 0.02M + 8E-06M * (decimal)finnedLength;
        }

        public static decimal Correction_factor_PED_ASME(PedCategory ped_Cat)
        {
            decimal result = 0.0M;

            // ClassII adds 0.05 and ClassIII or ClassIV add 0.08; other categories add nothing.
            if (ped_Cat == PedCategory.ClassII)
            {
                result = result + 0.05M;
            }

            if (ped_Cat == PedCategory.ClassIII || ped_Cat == PedCategory.ClassIV)
            {
                result = result + 0.08M;
            }

            return result;
        }

        /// <summary>
        /// Computes the cost per piece if the cost is folded on a batch of pieces larger than the previous defined batch count
        /// </summary>
        /// <param name="cost">The total cost</param>
        /// <param name="batchCount">Number of units in the total cost</param>
        /// <param name="appliedToQuantity">Size of the batch, the cost will be folded of the next batch if appliedToQuantity is exceded</param>
        public static decimal ComputeExtraCostsForPiece(decimal cost, int batchCount, int appliedToQuantity)
        {
            // The cost is charged once per started batch and then shared over the pieces. Example:
            // cost 100, 250 pieces, batches of 100 gives 3 batches, so 300 / 250 = 1.2 per piece.
            // A batch count or quantity of zero divides by zero and throws.
            return cost * Math.Ceiling((decimal)batchCount / (decimal)appliedToQuantity) / (decimal)batchCount ;
        }
        #region pricing of drop eliminators

        private static readonly decimal MULTIPLIER_COST_CDZ = 1.25M;
        private static readonly decimal MULTIPLIER_COST_FGA = 1.00M;
        private static readonly decimal MULTIPLIER_COST_FOR_MARGIN = 1.00M;
        
        private const double MAX_LENGTH_FOR_PRICE = 3000;
        private const double MAX_HEIGHT_FOR_PRICE = 1500;

        /// <summary>
        /// Regsys formula
        ///CDZ price, in PLN (for a height of 10, 15, 17, 20, 25, 30, 50, 70, 100
        ///Number of shunts <=1000  CDZ formula: (-440,610427 + 0,843831* L + 0,437533* H) * 125%
        ///                  >1000  CDZ formula: (-511,58163 + 0,89171* L+ 0,45823* H) *125%
        ///  
        /// Step 1 : Find vertical sections
        /// #vertical section  = ~ sections  = roundup(H/1500<6)
        /// Step 2 : price One vertical section (<=1500)
        /// if #Plots_depth=4: use Formula01=6.053116612+0.01413077886*L
        /// if #Plots_depth=6: use Formula01=6.456123722+0.01382148932*L
        /// Step 3 : Compute price of section 1, 2, 3 (<=6)
        ///  If #sections<=3 then
        ///     price(section1) = (0.85477454 + 0.00247527*H + 0.00650789*L)*1.1802294
        ///     price(section2) = (0.97617763 + 0.00255445*H + 0.00737532*L)*1.1802294
        ///     price(section3) = (1.13852928 + 0.00260533*H + 0.00862742*L)*1.1802294
        ///     
        ///  Else <=6 sections
        ///     price(section1) = (1.00196273  + 0.00246173*H +  0.00761811*L)*1.1802294
        ///     price(section2) = (0.9727427 + 0.00257254*H + 0.00738629*L)*1.1802294
        ///     price(section3) = (1.23116177  + 0.0026047*H + 0.00942244*L)*1.1802294
        /// endif
        /// Step 4 : Integrate section 1,...6, depending on #Sections  add the 2nd or more vert. sections
        /// if #Vert_sections=2
        ///  h2=(H-1500)
        /// PriceFG01=price(section1) *L 
        ///         + price(section2) * L
        ///         
        /// else if #Vert_sections=3
        ///  h2=(h-1500)
        ///  h3=(h-1500*2)
        /// PriceFG01=price(section1) *L 
        ///         + price(section2) * L
        ///         + price(section3) * L
        ///         
        /// else if #Vert_sections=4
        ///  h2=(h-1500)
        ///  h3=(h-1500*2)
        ///  h4=(h-1500*3)
        /// PriceFG01=price(section1) *L 
        ///         + price(section2) * L
        ///         + price(section3) * L
        ///         + price(section4)* L
        /// else if #Vert_sections=5
        ///  h2=(h-1500)
        ///  h3=(h-1500*2)
        ///  h4=(h-1500*3)
        ///  h5=(H-1500*4)
        /// PriceFG01=price(section1) *L 
        ///         + price(section2) * L
        ///         + price(section3) * L
        ///         + price(section4) * L 
        ///         + price(section5) * L
        /// else if #Vert_sections=6
        ///  h2=(h-1500)
        ///  h3=(h-1500*2)
        ///  h4=(h-1500*3)
        ///  h5=(H-1500*4)
        ///  h6=(H-1500*5)
        /// PriceFG01=price(section1) *L 
        ///         + price(section2) * L
        ///         + price(section3) * L
        ///         + price(section4) * L 
        ///         + price(section5) * L
        ///         + price(section6) * L
        ///  endif
        ///  
        ///  The result is a sum of different sections.
        /// </summary>
        public static decimal GetCDZDropEliminatorCost2DLinearRegr(
            double finnedLength, double finnedHeight, MaterialType matType)
        {
            decimal drop_eliminator_cost;

            // The regression used switches at a finned length of 1000; the two fits are not
            // joined, so the price can jump there.
            if (finnedLength <= 1000)
            {
                drop_eliminator_cost = (decimal)
              (-440.610427 + 0.843831 * finnedLength + 0.437533 * finnedHeight)
              * MULTIPLIER_COST_CDZ * MULTIPLIER_COST_FOR_MARGIN;
            }
            else
            {
                drop_eliminator_cost = (decimal)
              (-511.58163 + 0.89171 * finnedLength + 0.45823 * finnedHeight)
              * MULTIPLIER_COST_CDZ * MULTIPLIER_COST_FOR_MARGIN;
            }

            // Base price is for SS304L; other materials scale it, and any unlisted material
            // throws.
            switch (matType)
            {
                case MaterialType.SS304L:
                    break;

                case MaterialType.SS316L:
                    drop_eliminator_cost *= 1.03M;
                    break;

                case MaterialType.GalvanizedSteel:
                    drop_eliminator_cost /= 3.5M;
                    break;

                case MaterialType.AlMg:
                case MaterialType.Aluminum:
                    drop_eliminator_cost = drop_eliminator_cost / 3.5M * 1.35M;
                    break;

                default:
                    throw new Exception("Drop eliminator material not implemented. Please contact RnD.");
            }

            return drop_eliminator_cost;
        }

        public static int GetVerticalSections(double finnedHeight)
        {
            // Example: a finned height of 3100 gives 3 sections; a height of 0 gives 0.
            return (int)Math.Ceiling(finnedHeight/MAX_HEIGHT_FOR_PRICE);
        }

        public static int GetHorizontalSections(double finnedLength)
        {
            return (int)Math.Ceiling(finnedLength / MAX_LENGTH_FOR_PRICE);
        }

        public static decimal GetCDZDropEliminatorCost(
            double finnedLength, double finnedHeight, MaterialType matType)
        {
            decimal drop_eliminator_cost;

            double a1 = 0.0862322;
            double b1 = 0.00015486;
            double c1 = -12.6194605233559;
            double f = 0.0151991052148;
            double v = -0.0000031679012;

            double x = 1.10912047045052;
            double y = -0.00760883982099049;
            double z = 0.0000220408269786174;
            double a2 = -0.0000000321620060967117;
            double b2 = 0.0000000000253586153561171;
            double c2 = -1.02989114108057E-14;
            double d = 1.6910817847919E-18;

            double c = -1788.1393018608;
            double h = 13.1430230939357;
            double f2 = -0.0373037813615815;
            double g = 0.0000543721727828727;
            double h1 = -4.28827505149166E-08;
            double h2 = 1.74387320643546E-11;
            double h3 = -2.86915023764448E-15;

            // Same split at a finned length of 1000: below it a quadratic in height, above it
            // sixth-degree polynomials in height.
            if (finnedLength <= 1000)
            {
                drop_eliminator_cost = (decimal)
              ((a1 + b1 * finnedHeight) *
              finnedLength + (c1 + f * finnedHeight + v * Math.Pow(finnedHeight, 2)))
              * MULTIPLIER_COST_CDZ * MULTIPLIER_COST_FOR_MARGIN;
            }
            else
            {
                drop_eliminator_cost = (decimal)
          ((x + y * finnedHeight + z * Math.Pow(finnedHeight, 2) + a2 * Math.Pow(finnedHeight, 3) +
          b2 * Math.Pow(finnedHeight, 4) + c2 * Math.Pow(finnedHeight, 5) + d * Math.Pow(finnedHeight, 6)) *
          finnedLength + (c + h * finnedHeight + f2 * Math.Pow(finnedHeight, 2) + g * Math.Pow(finnedHeight, 3) +
          h1 * Math.Pow(finnedHeight, 4) + h2 * Math.Pow(finnedHeight, 5) + h3 * Math.Pow(finnedHeight, 6)))
          * MULTIPLIER_COST_CDZ * MULTIPLIER_COST_FOR_MARGIN;
            }

            // In this formula galvanised steel is the base price and the other materials are
            // multiples of it.
            switch (matType)
            {
                case MaterialType.SS304L:
                    drop_eliminator_cost *= 3.5M; //Note: no prices from supply.
                    break;

                case MaterialType.SS316L:
                    drop_eliminator_cost *= 3.605M; //Note: no prices from supply.
                    break;

                case MaterialType.AlMg:
                case MaterialType.Aluminum:
                    drop_eliminator_cost *= 1.35M;
                    break;

                case MaterialType.GalvanizedSteel:
                    break;

                default:
                    throw new Exception("Drop eliminator material not implemented. Please contact RnD.");
            }

            return drop_eliminator_cost;



        }

        /// <summary>
        /// Regsys Formula
        /// FGA price in PLN (W=200mm)
        ///Number of shunts <=1000  FGA formula: 0,564287961038959 + 0,000101349732467532* H + (L-8,25478907633215 + 0,00994183204582606* H + 2,0721072566793E-06 *(H^2))*100%
        ///                  >1000  FGA formula: (0,725154764813114 + 0,249757189493E-01* H + 0,1444833948334701E-04 *(H^2)+ 0,21036892930076747E-07 *(H^3)+ 0,165888021498888E-10*(H^4)+ 0,67379617868691463E-14*(H^5)+ 0,11064901944757596E-17*(H^6)) H- (1170.05721269093+ 8.6002095581477353*H^1+ 0.2441028343003352*(H^2)+ 0.7577051525058904*(H^3)+ 0.4406174198192848E-07 *(H^4)+ 0.11411756986711837E-10*(H^5)+ 0.18775710790782657E-14*(H^6)) * 125%
        /// 
        /// Step 1 : find nº vertical sections   = sections  = roundup(H/1500<6), 
        /// Step 2 : price One vertical section
        /// Step 3 : Compute price of section1, 2, 3
        ///  If #sections<=3 then
        ///     price(section1) = (0.40309127  + 0.0075186*H + -0.00090294*L)*3.6005
        ///     price(section2) = (0.53798445  + 0.00430065*H + 0.00245577*L)*3.605
        ///     price(section3) = (0.83764157  + 0.00359608*H + 0.00317457*L)*3.6005
        ///  Else <=6 sections
        ///     price(section1) = (0.56629417  + 0.00351781*H + 0.00028504*L)*3.6005
        ///     price(section2) = (0.80211926  + -0.0022338*H + 0.00685083*L)*3.6005
        ///     price(section3) = (0.95405007  + -0.0008893*H + 0.00578146*L)*3.6005
        /// endif
        /// Step 4 : Integrate section 1,...6, depending on #Sections  add the 2nd or more vert. sections
        /// if #Vert_sections=2
        ///  h2=(H-1500)
        /// PriceFG01=price(section1)  
        ///         + price(section2) 
        ///         
        /// else if #Vert_sections=3
        ///  h2=(h-1500)
        ///  h3=(h-1500*2)
        /// PriceFG01=price(section1) 
        ///         + price(section2) 
        ///         + price(section3) 
        ///         
        /// else if #Vert_sections=4
        ///  h2=(h-1500)
        ///  h3=(h-1500*2)
        ///  h4=(h-1500*3)
        /// PriceFG01=price(section1) 
        ///         + price(section2)
        ///         + price(section3) 
        ///         + price(section4)
        /// else if #Vert_sections=5
        ///  h2=(h-1500)
        ///  h3=(h-1500*2)
        ///  h4=(h-1500*3)
        ///  h5=(H-1500*4)
        /// PriceFG01=price(section1)
        ///         + price(section2) 
        ///         + price(section3) 
        ///         + price(section4)  
        ///         + price(section5)
        /// else if #Vert_sections=6
        ///  h2=(h-1500)
        ///  h3=(h-1500*2)
        ///  h4=(h-1500*3)
        ///  h5=(H-1500*4)
        ///  h6=(H-1500*5)
        /// PriceFG01=price(section1)
        ///         + price(section2)
        ///         + price(section3)
        ///         + price(section4)
        ///         + price(section5)
        ///         + price(section6)
        ///  endif
        ///  The result is a sum of different sections.
        /// </summary>

        public static decimal GetFGADropEliminatorCost(
            double finnedLength, double finnedHeight, MaterialType matType)
        {
            decimal drop_eliminator_cost;

            double a1 = 0.0564287961038959;
            double b1 = 0.000101349732467532;
            double c1 = -8.25478907633215;
            double f = 0.00994183204582606;
            double v = -0.00000207210725667926;

            double x = 0.725154764813114;
            double y = -0.00497542367938672;
            double z = 0.0000144148339483347;
            double a2 = -0.0000000210368929300767;
            double b2 = 0.0000000000165888021498888;
            double c2 = -6.73796178686915E-15;
            double d = 1.10649019447576E-18;

            double c = -1170.05721269093;
            double h = 8.60020955814774;
            double f2 = -0.0244102834300335;
            double g = 0.0000355797446289284;
            double h1 = -2.80617419881928E-08;
            double h2 = 1.14117569867118E-11;
            double h3 = -1.87757107907827E-15;


            if (finnedLength <= 1000)
            {
                drop_eliminator_cost = (decimal)
            ((a1 + b1 * finnedHeight) *
            finnedLength + (c1 + f * finnedHeight + v * Math.Pow(finnedHeight, 2))) *
            MULTIPLIER_COST_FGA * MULTIPLIER_COST_FOR_MARGIN;
            }
            else
            {
                drop_eliminator_cost = (decimal)
          ((x + y * finnedHeight + z * Math.Pow(finnedHeight, 2) + a2 * Math.Pow(finnedHeight, 3) +
          b2 * Math.Pow(finnedHeight, 4) + c2 * Math.Pow(finnedHeight, 5) + d * Math.Pow(finnedHeight, 6)) *
          finnedLength + (c + h * finnedHeight + f2 * Math.Pow(finnedHeight, 2) + g * Math.Pow(finnedHeight, 3) +
          h1 * Math.Pow(finnedHeight, 4) + h2 * Math.Pow(finnedHeight, 5) + h3 * Math.Pow(finnedHeight, 6))) *
          MULTIPLIER_COST_FGA * MULTIPLIER_COST_FOR_MARGIN;
            }

            // Galvanised steel is the base price here too; the stainless and aluminium factors
            // differ from the CDZ ones.
            switch (matType)
            {
                case MaterialType.SS304L:
                    drop_eliminator_cost *= (decimal)3.64;
                    break;

                case MaterialType.SS316L:
                    drop_eliminator_cost *= (decimal)4.368;
                    break;

                case MaterialType.AlMg:
                case MaterialType.Aluminum:
                    drop_eliminator_cost *= (decimal)1.456;
                    break;

                case MaterialType.GalvanizedSteel:
                    break;

                default:
                    throw new Exception("Drop eliminator material not implemented. Please contact RnD.");
            }

            return drop_eliminator_cost;
        }

        #endregion
    }
}
