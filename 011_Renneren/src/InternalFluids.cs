/*
 * Turns an internal vector code or fluid type into a working-fluid model object. A vector code is
 * first mapped by name to an InternalFluidType, and codes with no matching type become Undefined.
 * Get then switches on the type and returns a model kept in a private static field. That model is
 * created on the first request and handed back on later calls, so every caller shares one instance
 * per type. The two water-glycol types are the exception: they are also rebuilt when the mixture
 * fraction changes. UserDefined always builds a new object, and Undefined or unlisted types throw.
 */
using Renneren.Fluids.Internal;
using System;
using AlvaNix;

namespace Renneren
{
   /// <summary>
   /// This class provides a collection of predefined internal working fluids.
   /// </summary>
   public static class InternalFluids
   {
      /// <summary>
      /// Cache fields for the shared models; each stays null until Get first asks for its fluid
      /// type, then holds that instance for the life of the process.
      /// </summary>
      private static BaseInternalFluid water;
      /// <summary>
      /// Typed as WaterGlycolInternalFluid rather than BaseInternalFluid so Get can read Fraction
      /// and decide whether the cached mixture still matches the request.
      /// </summary>
      private static WaterGlycolInternalFluid waterPropylene;
      private static WaterGlycolInternalFluid waterEthylene;
      private static BaseInternalFluid steam;
      private static BaseInternalFluid r407C;
      private static BaseInternalFluid r134A;
      private static BaseInternalFluid r410A;
      private static BaseInternalFluid r404A;
      private static BaseInternalFluid r22;
      private static BaseInternalFluid r407F;
      private static BaseInternalFluid r717;
      private static BaseInternalFluid essotherm500;
      private static BaseInternalFluid therminol66;
      private static BaseInternalFluid therminolD12;
      private static BaseInternalFluid waterAmmonia;
      private static BaseInternalFluid therminol54;
      private static BaseInternalFluid r32;
      private static BaseInternalFluid r290;
      private static BaseInternalFluid co2;
      private static BaseInternalFluid r507A;
      private static BaseInternalFluid r448a;
      private static BaseInternalFluid r449a;
      private static BaseInternalFluid r513a;
      private static BaseInternalFluid r452A;
      private static BaseInternalFluid r1234ze;
      private static BaseInternalFluid r1234yf;
      private static BaseInternalFluid r454b;
      private static BaseInternalFluid seaWater;
      private static BaseInternalFluid r454c;
      private static BaseInternalFluid r515B;

      /// <summary>
      /// Gets the internal fluid of a vector code (mixtureFraction in percent by mass).
      /// </summary>
      public static BaseInternalFluid Get(InternalVectorCode code, double mixtureFraction = 0, UserDefinedFluidProperties userDefProp = null)
         => Get(ToInternalFluidType(code), mixtureFraction, userDefProp);

      /// <summary>
      /// Maps a vector code to the fluid type of the same name; a code with no fluid gives Undefined.
      /// </summary>
      public static InternalFluidType ToInternalFluidType(InternalVectorCode code)
         => Enum.TryParse(code.ToString(), out InternalFluidType type) && Enum.IsDefined(typeof(InternalFluidType), type) ? type : InternalFluidType.Undefined;

      /// <summary>
      /// Get internal fluid.
      /// </summary>
      /// <param name="internalFluidType">Type of the internal fluid.</param>
      /// <param name="mixtureFraction">The mixture fraction - Percentage of W/W (only for Water-Glycol mixture).</param>
      /// <param name="userDefProp">The user definition properties.</param>
      /// <returns></returns>
      /// <exception cref="System.InvalidOperationException">Undefined Internal Fluid.</exception>
      /// <exception cref="System.NotImplementedException"></exception>
      public static BaseInternalFluid Get(InternalFluidType internalFluidType, double mixtureFraction, UserDefinedFluidProperties userDefProp = null)
      {
         // The mixtureFraction argument is read only by the WaterPropylene and WaterEthylene
         // cases, and userDefProp only by UserDefined; other cases ignore both.
         switch (internalFluidType)
         {
            // Create-on-first-use: the null check builds the model once, and later calls return
            // that same object, so anything a caller changes on it is seen by every other caller.
            case InternalFluidType.Water:
               if (water == null) { water = new WaterInternalFluid(); }
               return water;
            case InternalFluidType.SeaWater:
               if (seaWater == null) { seaWater = new SeaWaterInternalFluid(); }
               return seaWater;
            case InternalFluidType.Therminol66:
               if (therminol66 == null) { therminol66 = new Therminol66InternalFluid(); }
               return therminol66;
            case InternalFluidType.TherminolD12:
               if (therminolD12 == null) { therminolD12 = new TherminolD12InternalFluid(); }
               return therminolD12;
            case InternalFluidType.Therminol54:
               if (therminol54 == null) { therminol54 = new Therminol54InternalFluid(); }
               return therminol54;
            case InternalFluidType.WaterPropylene:
               // The cached mixture is reused only when its Fraction equals the request exactly.
               // For example, Get with 30 and then 40 replaces the cache with a 40 % model, so a
               // later call with 30 builds a new one again. Because the comparison is exact on
               // doubles, 30.0 and 30.0000001 also count as different.
               if (waterPropylene == null || waterPropylene.Fraction != mixtureFraction) { waterPropylene = new WaterGlycolInternalFluid(InternalFluidType.WaterPropylene, mixtureFraction); }
               return waterPropylene;
            case InternalFluidType.WaterEthylene:
               if (waterEthylene == null || waterEthylene.Fraction != mixtureFraction) { waterEthylene = new WaterGlycolInternalFluid(InternalFluidType.WaterEthylene, mixtureFraction); }
               return waterEthylene;
            case InternalFluidType.UserDefined:
               // Never cached: each call wraps the supplied userDefProp in a fresh object, so two
               // calls give two separate instances even for the same properties.
               return new UserDefinedInternalFluid(userDefProp);
            case InternalFluidType.R32:
               if (r32 == null) { r32 = new R32InternalFluid(); }
               return r32;
            case InternalFluidType.Steam:
               if (steam == null) { steam = new SteamInternalFluid(); }
               return steam;
            case InternalFluidType.R407C:
               if (r407C == null) { r407C = new R407CInternalFluid(); }
               return r407C;
            case InternalFluidType.R134A:
               if (r134A == null) { r134A = new R134AInternalFluid(); }
               return r134A;
            case InternalFluidType.R410A:
               if (r410A == null) { r410A = new R410AInternalFluid(); }
               return r410A;
            case InternalFluidType.R404A:
               if (r404A == null) { r404A = new R404AInternalFluid(); }
               return r404A;
            case InternalFluidType.R407F:
               if (r407F == null) { r407F = new R407FInternalFluid(); }
               return r407F;
            case InternalFluidType.R717:
               if (r717 == null) { r717 = new R717InternalFluid(); }
               return r717;
            case InternalFluidType.R290:
               if (r290 == null) { r290 = new R290InternalFluid(); }
               return r290;
            case InternalFluidType.R454B:
               if (r454b == null) { r454b = new R454BInternalFluid(); }
               return r454b;
            case InternalFluidType.R454C:
               if (r454c == null) { r454c = new R454CInternalFluid(); }
               return r454c;
            case InternalFluidType.CO2:
               if (co2 == null) { co2 = new Fluids.Internal.CO2InternalFluid(); }
               return co2;
            case InternalFluidType.R507A:
               if (r507A == null) { r507A = new R507AInternalFluid(); }
               return r507A;
            case InternalFluidType.R448A:
               if (r448a == null) { r448a = new R448AInternalFluid(); }
               return r448a;
            case InternalFluidType.R449A:
               if (r449a == null) { r449a = new R449AInternalFluid(); }
               return r449a;
            case InternalFluidType.R513A:
               if (r513a == null) { r513a = new R513AInternalFluid(); }
               return r513a;
            case InternalFluidType.R1234YF:
               if (r1234yf == null) { r1234yf = new R1234YFInternalFluid(); }
               return r1234yf;
            case InternalFluidType.R1234ZE:
               if (r1234ze == null) { r1234ze = new R1234ZEInternalFluid(); }
               return r1234ze;
            case InternalFluidType.R515B:
               if (r515B == null) { r515B = new R515BInternalFluid(); }
               return r515B;
            // Reached when a vector code has no matching fluid name, since ToInternalFluidType
            // maps such codes to Undefined.
            case InternalFluidType.Undefined:
               throw new InvalidOperationException("Undefined Internal Fluid.");
            // Covers any enum value without a case above; the exception message is the type's
            // name.
            default:
               throw new NotImplementedException(internalFluidType.ToString());
         }
      }
   }
}
