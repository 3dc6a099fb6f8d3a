using System;

namespace Renneren
{
   /// <summary>
   /// This class provides a collection of predefined external fluids.
   /// </summary>
   public static class ExternalFluids
   {
      /// <summary>
      /// This instance is created lazily and shared by all callers; the null check is not locked,
      /// so two threads may each create one.
      /// </summary>
      private static BaseExternalFluid wetAir;

      /// <summary>
      /// Gets the external fluid of a vector code, mapped by name to the fluid type (Air, DryAir and
      /// HumidAir are the moist-air model); a code with no fluid type is Undefined.
      /// </summary>
      public static BaseExternalFluid Get(AlvaNix.ExternalVectorCode code)
         => Get(Enum.TryParse(code.ToString(), true, out ExternalFluidType type) && Enum.IsDefined(typeof(ExternalFluidType), type) ? type : ExternalFluidType.Undefined);

      /// <summary>
      /// Gets the specified external fluid from the <see cref="ExternalFluidType"/> enumeration/>.
      /// </summary>
      /// <param name="externalFluidType">The external fluid type.</param>
      /// <returns></returns>
      /// <exception cref="System.InvalidCastException">Unidentified External Fluid.</exception>
      public static BaseExternalFluid Get(ExternalFluidType externalFluidType)
      {
         switch (externalFluidType)
         {
            case ExternalFluidType.Air:
               // WetAir has no per-instance settings, so one shared instance serves every request
               // for Air.
               if (wetAir == null) { wetAir = new WetAir(); }

               return wetAir;

            case ExternalFluidType.Undefined:
               // Undefined throws InvalidCastException, which differs from the
               // NotSupportedException used for types that are known but not implemented.
               throw new InvalidCastException("Unidentified External Fluid.");

            case ExternalFluidType.Nitrogen:
            // These enum values exist but have no model yet, so requesting them fails at lookup
            // instead of returning a fluid.
            case ExternalFluidType.Fluegas:
               throw new NotSupportedException(string.Format(
                  "External fluid '{0}' is not implemented.",
                  externalFluidType));

            default:
               throw new ArgumentOutOfRangeException(nameof(externalFluidType),
                  externalFluidType,
                  "Unknown external fluid type.");
         }
      }
   }
}
