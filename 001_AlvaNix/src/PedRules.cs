/*
 * Classifies a pressure block into an assessment table, a typology and a category.
 * GetPedClassification first checks pressure, application and governing laws. It then calls
 * GetPedClassificationInternal once to rate the block as a vessel, or, for air-only HVAC blocks,
 * also rates the biggest header as piping and as a vessel and keeps the piping result when its
 * category is not lower. The internal method picks a table from the fluid group, temperature,
 * volume, pressure and DN, then a switch turns that table and the same numbers into a category.
 * PedClassification is the immutable value that carries the three results and compares by all
 * three.
 */
using System;


namespace AlvaNix
{
    public static class PedRules
    {
        /// <summary>
        /// //Evaluate the Ped classification of the block
        /// </summary>
        /// <param name="application"></param>
        /// <param name="governingLaws">Ped or AGW. EnumFlags for NON Pedframeworks we can set as Agw to "pass" the pressure check and identify an Agw Category is Applicable (we cannot set None otherwise it will throw an exception).
        /// Note: select "Geen" when using a non Pedframeworks (in CDZ only) because non Pedframework options are also non Agw option. We need to manage them.
        /// </param>
        /// <param name="heInnerVolume">Tank or Collector Volume</param>
        /// <param name="biggestHeaderVolume">Biggest header Volume</param>
        /// <param name="biggestHeaderDn">Biggest header Connections</param>
        /// <param name="maxPressure">Max pressure, could be defined by the Circuit not only biggest header</param>
        /// <param name="maxTemp">Max Temperature, could be defined by the Circuit not only biggest header</param>
        /// <param name="fluidGroup">Check AGW, one fluid is Dangerous and all the other are NotDangerous.</param>
        /// <param name="vaporTensionLimit">Not required</param>
        /// <param name="flashPoint">Related to fluid selected</param>
        /// <returns></returns>
        public static PedClassification GetPedClassification(PedApplication application, GoverningLaws governingLaws, double heInnerVolume, double biggestHeaderVolume, double biggestHeaderDn, double maxPressure, double maxTemp, PedFluidGroup fluidGroup, double vaporTensionLimit, double flashPoint, bool isAirOnly)
        {
            // Pressures of 0.5 or less, or the None application, skip classification and fall to
            // the not-applicable result at the end; e.g. maxPressure 0.5 returns NotApplicable,
            // while 0.51 goes on.
            if (maxPressure > 0.5 && application != PedApplication.None) 
            {
                // None counts as Ped here, so only a non-None laws value that lacks the Ped flag
                // ends as not applicable.
                if ((governingLaws == GoverningLaws.None) || governingLaws.HasFlag(GoverningLaws.Ped))
                {
                    if ((application == PedApplication.HVACorRefr || application == PedApplication.None) && isAirOnly == true)
                    {
                        // Both calls use biggestHeaderVolume rather than heInnerVolume, so only
                        // the header is rated, once as a pipe and once as a vessel.
                        PedClassification piping_ped = GetPedClassificationInternal(application, PedTypology.Piping, biggestHeaderVolume, biggestHeaderDn, maxPressure, maxTemp, fluidGroup, vaporTensionLimit, flashPoint);
                        PedClassification tank_ped = GetPedClassificationInternal(application, PedTypology.Vessel, biggestHeaderVolume, biggestHeaderDn, maxPressure, maxTemp, fluidGroup, vaporTensionLimit, flashPoint);

                        // Compares enum values, so the declared order of PedCategory decides which
                        // is higher; on a tie piping wins, and when the vessel rating is higher
                        // the code falls through and rates the whole inner volume as a vessel
                        // below.
                        if (piping_ped.Category >= tank_ped.Category)
                        {
                            return piping_ped;
                        }

                    }

                    // Default path: the full heInnerVolume is rated as a vessel.
                    return GetPedClassificationInternal(application, PedTypology.Vessel, heInnerVolume, biggestHeaderDn, maxPressure, maxTemp, fluidGroup, vaporTensionLimit, flashPoint);

                }
            }

            // Reached when pressure, application or governing laws fail the checks above.
            return new PedClassification(AssesmentTableNumber.None, PedTypology.None, PedCategory.NotApplicable);

        }

        /// <summary>
        /// Vessel tables read innerVolume and never biggestHeaderDn, while piping tables read
        /// biggestHeaderDn and never innerVolume, so callers only need the value that matches the
        /// typology they pass.
        /// </summary>
        private static PedClassification GetPedClassificationInternal(PedApplication application, PedTypology typology, double innerVolume, double biggestHeaderDn, double maxPressure, double maxTemp, PedFluidGroup fluidGroup, double vaporTensionLimit, double flashPoint)
        {
            AssesmentTableNumber AssesmentTable;
            // Starts at Art4_3 and each table case below sets it, so a Table0 result stays Art4_3.
            PedCategory CategoriaPED = PedCategory.Art4_3;

            // A flash point at or below the maximum temperature overrides the caller's fluid group
            // with Dangerous; e.g. flash point 60 and maxTemp 90 rate as Dangerous even if
            // NotDangerous was passed.
            if (flashPoint <= maxTemp)
            {
                fluidGroup = PedFluidGroup.Dangerous;
            }
            
            if (typology == PedTypology.Vessel)
            {
                // Steam applications with a volume above 2 go to Table5 before any fluid or
                // temperature test; a volume of exactly 2 falls through to the other vessel rules.
                if ((application == PedApplication.SuperheatedSteamProduction || application == PedApplication.SteamProduction) && innerVolume > 2)
                {
                    AssesmentTable = AssesmentTableNumber.Table5;
                }
                else if (maxTemp < vaporTensionLimit)
                {
                    // Below vaporTensionLimit a Dangerous fluid needs a volume above 1 and
                    // pressure times volume above 200, while any pressure above 500 picks Table3
                    // whatever the group; e.g. Dangerous with P 20 and V 15 gives 300 and Table3.
                    if ((fluidGroup == PedFluidGroup.Dangerous && 
                        innerVolume > 1 && maxPressure * innerVolume > 200) || maxPressure > 500)
                    {
                        AssesmentTable = AssesmentTableNumber.Table3;
                    }
                    else if ((fluidGroup == PedFluidGroup.NotDangerous &&
                        maxPressure > 10 && maxPressure * innerVolume > 10000) || maxPressure > 1000)
                    {
                        // e.g. NotDangerous with P 20 and V 600 gives a product of 12000, above
                        // 10000, so Table4.
                        AssesmentTable = AssesmentTableNumber.Table4;
                    }
                    else
                    {
                        AssesmentTable = AssesmentTableNumber.Table0;
                    }
                }
                //Temperature maggiori
                else
                {
                    // && binds tighter than ||, so this reads (Dangerous and volume above 1 and
                    // product above 25) or pressure above 200; e.g. Dangerous with P 16 and V 5
                    // gives 80 and picks Table1.
                    if ((fluidGroup == PedFluidGroup.Dangerous && 
                        (innerVolume > 1 && maxPressure * innerVolume > 25) || maxPressure > 200))
                    {
                        AssesmentTable = AssesmentTableNumber.Table1;
                    }
                    else if ((fluidGroup == PedFluidGroup.NotDangerous &&
                        innerVolume > 1 && maxPressure * innerVolume > 50) || maxPressure > 1000)
                    {
                        // e.g. NotDangerous with P 10 and V 8 gives a product of 80, above 50, so
                        // Table2.
                        AssesmentTable = AssesmentTableNumber.Table2;
                    }
                    else
                    {
                        AssesmentTable = AssesmentTableNumber.Table0;
                    }
                }
                
            }
            else
            {
                // Piping branch: the choice depends only on fluid group, biggestHeaderDn and
                // maxPressure, split again at vaporTensionLimit.
                if (maxTemp < vaporTensionLimit)
                {
                    // e.g. Dangerous with DN 50 and P 50: DN is above 25 and the product 2500 is
                    // above 2000, giving Table8; with P 30 the product is 1500 and the result
                    // drops to Table0.
                    if (fluidGroup == PedFluidGroup.Dangerous && biggestHeaderDn > 25 && maxPressure * biggestHeaderDn > 2000)
                    {
                        AssesmentTable = AssesmentTableNumber.Table8;
                    }
                    else if (fluidGroup == PedFluidGroup.NotDangerous && maxPressure > 10 && 
                        biggestHeaderDn > 200 && maxPressure * biggestHeaderDn > 5000)
                    {
                        // NotDangerous needs all three: pressure above 10, DN above 200 and a
                        // product above 5000, so DN 250 at P 15 (3750) stays Table0.
                        AssesmentTable = AssesmentTableNumber.Table9;
                    }
                    else
                    {
                        AssesmentTable = AssesmentTableNumber.Table0;
                    }
                }
                else
                {
                    // At or above the limit a Dangerous fluid needs only a DN above 25, with no
                    // pressure test.
                    if (fluidGroup == PedFluidGroup.Dangerous && biggestHeaderDn > 25)
                    {
                        AssesmentTable = AssesmentTableNumber.Table6;
                    }
                    else if (fluidGroup == PedFluidGroup.NotDangerous && biggestHeaderDn > 32 && maxPressure * biggestHeaderDn > 1000)
                    {
                        // e.g. NotDangerous with DN 150 and P 30 gives a product of 4500, so
                        // Table7.
                        AssesmentTable = AssesmentTableNumber.Table7;
                    }
                    else
                    {
                        AssesmentTable = AssesmentTableNumber.Table0;
                    }
                }
            }


            // Second stage: the chosen table's thresholds turn pressure with volume (vessel) or
            // with DN (piping) into a category, testing the highest class first so the first
            // matching branch wins.
            switch (AssesmentTable)
            {
                case AssesmentTableNumber.Table0:
                    //Collettore corpo NULLO o Articolo 4.3
                    if (CategoriaPED != PedCategory.Art4_3)
                    {
                        CategoriaPED = PedCategory.Art4_3;
                    }
                    break;

                //Ha fluido pericoloso
                case AssesmentTableNumber.Table1:
                    //Collettore corpo IV
                    if ((CategoriaPED != PedCategory.ClassIV) && (maxPressure > 1000 || maxPressure * innerVolume > 1000))
                    {
                        CategoriaPED = PedCategory.ClassIV;
                    }
                    //Collettore corpo III
                    else if (maxPressure > 200 || maxPressure * innerVolume > 200)
                    {
                        CategoriaPED = PedCategory.ClassIII;
                    }
                    else if (maxPressure * innerVolume > 50)
                    {
                        // Continuing the Table1 example with P 16 and V 5: the product 80 fails
                        // the ClassIV and ClassIII tests, passes "above 50" and ends as ClassII.
                        CategoriaPED = PedCategory.ClassII;
                    }
                    else if (maxPressure * innerVolume > 25)
                    {
                        CategoriaPED = PedCategory.ClassI;
                    }
                    else
                    {
                        CategoriaPED = PedCategory.Art4_3;
                    }
                    break;

                //Non-fluido pericoloso
                case AssesmentTableNumber.Table2:
                    // ClassIV needs a pressure above 3000, or a product above 3000 with a pressure
                    // above 4; e.g. P 10 and V 8 (80) land in ClassI.
                    if (maxPressure > 3000 || (maxPressure * innerVolume > 3000 && maxPressure > 4))
                    {
                        CategoriaPED = PedCategory.ClassIV;
                    }
                    else if (maxPressure > 1000 || maxPressure * innerVolume > 1000)
                    {
                        CategoriaPED = PedCategory.ClassIII;
                    }
                    else if (maxPressure * innerVolume > 200)
                    {
                        CategoriaPED = PedCategory.ClassII;
                    }
                    else if (maxPressure * innerVolume > 50)
                    {
                        CategoriaPED = PedCategory.ClassI;
                    }
                    else
                    {
                        CategoriaPED = PedCategory.Art4_3;
                    }
                    break;

                //Ha fluido pericoloso
                case AssesmentTableNumber.Table3:
                    // A volume above 1 with a pressure above 500 gives ClassIII; e.g. P 20 and V
                    // 15 (300) pass the second test and become ClassII.
                    if (maxPressure > 500 && innerVolume > 1)
                    {
                        CategoriaPED = PedCategory.ClassIII;
                    }
                    else if ((maxPressure > 10 && maxPressure * innerVolume > 200) || maxPressure > 500)
                    {
                        CategoriaPED = PedCategory.ClassII;
                    }
                    else if (maxPressure <= 10)
                    {
                        CategoriaPED = PedCategory.ClassI;
                    }
                    else
                    {
                        CategoriaPED = PedCategory.Art4_3;
                    }
                    break;

                //Non-fluido pericoloso
                case AssesmentTableNumber.Table4:
                    // ClassII needs both a pressure above 500 and a volume above 10; e.g. P 20 and
                    // V 600 fail that test and, with a pressure above 10, become ClassI.
                    if (maxPressure > 500 && innerVolume > 10)
                    {
                        CategoriaPED = PedCategory.ClassII;
                    }
                    else if (maxPressure > 10 || (maxPressure > 1000 && innerVolume <= 10))
                    {
                        CategoriaPED = PedCategory.ClassI;
                    }
                    else
                    {
                        CategoriaPED = PedCategory.Art4_3;
                    }
                    break;

                //Table5 è solo per Corpo/Collettore con PS e Vol molto grandi per collettori di vapore
                case AssesmentTableNumber.Table5:
                    // Any of a pressure above 32, a product above 3000 or a volume above 1000
                    // gives ClassIV; e.g. P 10 and V 30 (300) give ClassIII.
                    if (maxPressure > 32 || maxPressure * innerVolume > 3000 || innerVolume > 1000)
                    {
                        CategoriaPED = PedCategory.ClassIV;
                    }
                    else if (maxPressure * innerVolume > 200)
                    {
                        CategoriaPED = PedCategory.ClassIII;
                    }
                    else if (maxPressure * innerVolume > 50)
                    {
                        CategoriaPED = PedCategory.ClassII;
                    }
                    else if (maxPressure * innerVolume <= 50)
                    {
                        CategoriaPED = PedCategory.ClassI;
                    }
                    else
                    {
                        CategoriaPED = PedCategory.Art4_3;
                    }
                    break;

                case AssesmentTableNumber.Table6:
                    // A DN above 350 alone, or a DN above 100 with DN times pressure above 3500,
                    // gives ClassIII.
                    if ((biggestHeaderDn > 100 && (biggestHeaderDn * maxPressure > 3500)) ||
                        (biggestHeaderDn > 350) ||
                        (biggestHeaderDn >= 100 && biggestHeaderDn <= 350 && (biggestHeaderDn * maxPressure > 3500)))
                    {
                        CategoriaPED = PedCategory.ClassIII;
                    }
                    else if ((biggestHeaderDn > 25 && (biggestHeaderDn * maxPressure > 1000)) ||
                            (biggestHeaderDn > 100) ||
                            (biggestHeaderDn >= 25 && biggestHeaderDn <= 100 && (biggestHeaderDn * maxPressure > 1000)))
                    {
                        // e.g. DN 80 with P 20 (1600) is not ClassIII but passes the "DN above 25
                        // and product above 1000" test for ClassII, while DN 80 with P 10 (800)
                        // ends as ClassI.
                        CategoriaPED = PedCategory.ClassII;
                    }
                    else if (biggestHeaderDn > 25 && biggestHeaderDn <= 100 && (biggestHeaderDn * maxPressure <= 1000))
                    {
                        CategoriaPED = PedCategory.ClassI;
                    }
                    else
                    {
                        CategoriaPED = PedCategory.Art4_3;
                    }

                    break;

                case AssesmentTableNumber.Table7:
                    // e.g. DN 150 with P 30 (4500) is not above 250 for ClassIII, but is above 100
                    // and 3500, so ClassII.
                    if (biggestHeaderDn > 250 && (biggestHeaderDn * maxPressure > 5000))
                    {
                        CategoriaPED = PedCategory.ClassIII;
                    }
                    else if (biggestHeaderDn > 100 && (biggestHeaderDn * maxPressure > 3500))
                    {
                        CategoriaPED = PedCategory.ClassII;
                    }
                    else if (biggestHeaderDn > 32 && (biggestHeaderDn * maxPressure > 1000))
                    {
                        CategoriaPED = PedCategory.ClassI;
                    }
                    else
                    {
                        CategoriaPED = PedCategory.Art4_3;
                    }
                    break;

                case AssesmentTableNumber.Table8:
                    // Only pressure decides: above 500 gives ClassIII, above 10 gives ClassII,
                    // otherwise ClassI; e.g. P 50 gives ClassII.
                    if (maxPressure > 500)
                    {
                        CategoriaPED = PedCategory.ClassIII;
                    }
                    else if (maxPressure > 10)
                    {
                        CategoriaPED = PedCategory.ClassII;
                    }
                    else if (maxPressure <= 10)
                    {
                        CategoriaPED = PedCategory.ClassI;
                    }
                    else
                    {
                        CategoriaPED = PedCategory.Art4_3;
                    }
                    break;

                case AssesmentTableNumber.Table9:
                    // Pressure alone decides, at the same thresholds as Table8 but one class
                    // lower.
                    if (maxPressure > 500)
                    {
                        CategoriaPED = PedCategory.ClassII;
                    }
                    else if (maxPressure > 10)
                    {
                        CategoriaPED = PedCategory.ClassI;
                    }
                    else
                    {
                        CategoriaPED = PedCategory.Art4_3;
                    }
                    break;

                default:
                    break;
            }
            
            // The table is returned even for Table0, so callers can see which branch was taken;
            // the typology is the argument passed in.
            return new PedClassification(AssesmentTable, typology, CategoriaPED);
            
        }

    }


    /// <summary>
    /// Immutable result with value equality over all three fields.
    /// </summary>
    [Serializable]
    public struct PedClassification : IEquatable<PedClassification>
    {
        /// <summary>
        /// Holds the same values as the not-applicable result returned when classification is
        /// skipped.
        /// </summary>
        public static PedClassification Default { get; } = new PedClassification(AssesmentTableNumber.None, PedTypology.None, PedCategory.NotApplicable);

        public AssesmentTableNumber AssesmentTable { get; }

        public PedTypology Typology { get; }

        public PedCategory Category { get; }

        public PedClassification(AssesmentTableNumber assesmentTable, PedTypology typology, PedCategory category)
        {
            AssesmentTable = assesmentTable;
            Typology = typology;
            Category = category;
        }
        /// <summary>
        /// Prints the three enum names separated by commas, e.g. "Table1, Vessel, ClassII".
        /// </summary>
        public override string ToString() => string.Format("{0}, {1}, {2}", AssesmentTable, Typology, Category);

        /// <summary>
        /// A null or a value of another type returns false; a boxed PedClassification is unboxed
        /// and compared field by field.
        /// </summary>
        public override bool Equals(object obj) => obj is PedClassification ? Equals((PedClassification)obj) : false;

        public bool Equals(PedClassification that) =>
            this.AssesmentTable == that.AssesmentTable &&
            this.Typology == that.Typology &&
            this.Category == that.Category;

        /// <summary>
        /// Hashes the same three fields that Equals compares, through a value tuple, so equal
        /// values get equal hashes.
        /// </summary>
        public override int GetHashCode() => (AssesmentTable, Typology, Category).GetHashCode();

        public static bool operator ==(PedClassification a, PedClassification b) => a.Equals(b);

        public static bool operator !=(PedClassification a, PedClassification b) => !(a == b);

    }
}
