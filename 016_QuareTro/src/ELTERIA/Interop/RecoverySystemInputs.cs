/*
 * Holds the inputs for a recovery system in a sequential, Unicode layout so that arrays of it can
 * be marshaled from native memory. The supply and exhaust exchanger arrays are not kept as fields.
 * Each is held through a normal GCHandle, whose IntPtr and element count sit in the layout. The
 * property getters resolve the handle, the setters free the old handle and allocate a new one, and
 * the finalizer frees both. FromIntPtr turns native data into these handles, Clone deep-copies the
 * arrays into fresh handles, and the JSON helpers write NaN and Infinity as symbols.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using QuareTro;
using System.Threading;
using Newtonsoft.Json;

namespace ELTERIA.Interop
{
    /// <summary>Data Transfer Object for a <see cref="ELTERIA.RecoverySystem" /></summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    [Serializable]
    public sealed class RecoverySystemInputs : ICloneable
    {
        #region Fields

        private RsCalculationGoal calculationGoal;
        private EfficiencyType efficiencyType = EfficiencyType.None;
        private double minimumEfficiency;
        private bool requiresVDI;
        private int suppliesCount;
        /// <summary>
        /// Holds the IntPtr of a GCHandle to the Supplies array after the setter or FromIntPtr
        /// runs, or IntPtr.Zero when there is none; in raw native data it holds the pointer that
        /// FromIntPtr reads.
        /// </summary>
        private IntPtr nativeSupplies = IntPtr.Zero;
        /// <summary>
        /// Paired with nativeExhausts; a count of zero makes the getter return an empty array even
        /// when a handle exists.
        /// </summary>
        private int exhaustsCount;
        private IntPtr nativeExhausts = IntPtr.Zero;

        #endregion Fields

        #region Properties

        /// <summary>
        /// User wants to do a calculation to obtain totalCompactness = width x height x length 
        /// of heat recovery according given width, height or length
        /// If True, WIDTH, HEIGHT and TARGET_LENGHT must be set
        /// </summary>
        [Category("01- General Data")]
        public RsCalculationGoal CalculationGoal
        {
            get { return calculationGoal; }
            set { calculationGoal = value; }
        }

        /// <summary>Type of Efficiency Computation</summary>
        [Category("01- General Data")]
        public EfficiencyType EfficiencyType
        {
            get { return efficiencyType; }
            set { efficiencyType = value; }
        }

        /// <summary>Recovery system minimum efficiency</summary>
        [Category("01- General Data")]
        public double MinimumEfficiency
        {
            get { return minimumEfficiency; }
            set { minimumEfficiency = value; }
        }

        /// <summary>The heat recovery device must be compliant with regulation</summary>
        /// <remarks>
        /// The unique regulation now implemented is VDI 6022 
        /// if a table 'VDI' in DBMSettings with rows > 0 is found
        /// </remarks>
        [Category("01- General Data")]
        public bool RequiresVDI
        {
            get { return requiresVDI; }
            set { requiresVDI = value; }
        }

        /// <summary>List of heat exchangers that constitutes this coil</summary>
        [Category("02- Heat Exchangers")]
        public HeatExchangerInputs[] Supplies
        {
            get
            {
                // A zero count or a null handle yields Array.Empty rather than null. Otherwise the
                // handle's own array is returned, so writing an element changes the stored array.
                if (suppliesCount == 0 || nativeSupplies == IntPtr.Zero)
                    return Array.Empty<HeatExchangerInputs>();
                else
                    return (HeatExchangerInputs[])GCHandle.FromIntPtr(nativeSupplies).Target;
            }
            // The previous handle is freed first. A Normal handle keeps the array reachable until
            // it is freed, but does not pin it. Null clears both the pointer and the count.
            set
            {
                //release previous GC
                if (nativeSupplies != IntPtr.Zero)
                {
                    GCHandle handle = GCHandle.FromIntPtr(nativeSupplies);
                    if (handle.IsAllocated) handle.Free();
                }

                if (value != null)
                {
                    //alloc a normal GCHandle
                    nativeSupplies = GCHandle.ToIntPtr(GCHandle.Alloc(value, GCHandleType.Normal));
                    suppliesCount = value.Length;
                }
                else
                {
                    suppliesCount = 0;
                    nativeSupplies = IntPtr.Zero;
                }
            }
        }

        /// <summary>List of heat exchangers that constitutes this coil</summary>
        [Category("02- Heat Exchangers")]
        public HeatExchangerInputs[] Exhausts
        {
            get
            {
                // A zero count or a null handle gives an empty array; otherwise the returned array
                // is the stored instance.
                if (exhaustsCount == 0 || nativeExhausts == IntPtr.Zero)
                    return Array.Empty<HeatExchangerInputs>();
                else
                    return (HeatExchangerInputs[])GCHandle.FromIntPtr(nativeExhausts).Target;
            }
            // Frees any earlier handle, then allocates a Normal handle for the new array; null
            // resets both the pointer and the count.
            set
            {
                //release previous GC
                if (nativeExhausts != IntPtr.Zero)
                {
                    GCHandle handle = GCHandle.FromIntPtr(nativeExhausts);
                    if (handle.IsAllocated) handle.Free();
                }

                if (value != null)
                {
                    //alloc a normal GCHandle
                    nativeExhausts = GCHandle.ToIntPtr(GCHandle.Alloc(value, GCHandleType.Normal));
                    exhaustsCount = value.Length;
                }
                else
                {
                    exhaustsCount = 0;
                    nativeExhausts = IntPtr.Zero;
                }
            }
        }

        #endregion Properties

        #region Finalizers

        /// <summary>
        /// Interlocked.Exchange takes each pointer and zeroes it in one step, so a handle is freed
        /// at most once. Exceptions are swallowed because a finalizer must not throw.
        /// </summary>
        ~RecoverySystemInputs()
        {
            IntPtr handleSupplies = Interlocked.Exchange(ref nativeSupplies, IntPtr.Zero);
            suppliesCount = 0;
            if (handleSupplies != IntPtr.Zero)
            {
                try
                {
                    GCHandle.FromIntPtr(handleSupplies).Free();
                }
                catch { }
            }
            IntPtr handleExhausts = Interlocked.Exchange(ref nativeExhausts, IntPtr.Zero);
            exhaustsCount = 0;
            if (handleExhausts != IntPtr.Zero)
            {
                try
                {
                    GCHandle.FromIntPtr(handleExhausts).Free();
                }
                catch { }
            }
        }

        #endregion Finalizers

        #region Methods

        /// <summary>
        /// Reads count consecutive structs starting at nativeRss; a count of 0 returns an empty
        /// array. For each struct, the raw pointer and count fields are first read as native
        /// exchanger arrays. They are then replaced with GCHandles to the managed arrays, so that
        /// the getters work afterwards.
        /// </summary>
        public static RecoverySystemInputs[] FromIntPtr(IntPtr nativeRss, int count)
        {
            var native = nativeRss;
            RecoverySystemInputs[] recoverySystemInputs = new RecoverySystemInputs[count];

            // The step is the marshaled size of the layout, not the managed object size.
            long rsStructSize = Marshal.SizeOf<RecoverySystemInputs>();
            for (int i = 0; i < recoverySystemInputs.Length; i++)
            {
                RecoverySystemInputs rs = Marshal.PtrToStructure<RecoverySystemInputs>(native);
                HeatExchangerInputs[] supplies = HeatExchangerInputs.FromIntPtr(rs.nativeSupplies, rs.suppliesCount);
                HeatExchangerInputs[] exhausts = HeatExchangerInputs.FromIntPtr(rs.nativeExhausts, rs.exhaustsCount);
                rs.nativeSupplies = GCHandle.ToIntPtr(GCHandle.Alloc(supplies, GCHandleType.Normal));
                rs.nativeExhausts = GCHandle.ToIntPtr(GCHandle.Alloc(exhausts, GCHandleType.Normal));

                recoverySystemInputs[i] = rs;
                native = new IntPtr(native.ToInt64() + rsStructSize);
            }

            return recoverySystemInputs;
        }

        public static RecoverySystemInputs[] FromJson(string jsonString)
        {
            // FloatFormatHandling.Symbol reads and writes NaN and Infinity as bare symbols, so the
            // text is not strict JSON.
            return JsonConvert.DeserializeObject<RecoverySystemInputs[]>(jsonString, new JsonSerializerSettings()
            {
                FloatFormatHandling = FloatFormatHandling.Symbol
            });
        }

        public static string ToJson(RecoverySystemInputs[] recoverySystemsInputs)
        {
            return JsonConvert.SerializeObject(recoverySystemsInputs, new JsonSerializerSettings()
            {
                FloatFormatHandling = FloatFormatHandling.Symbol
            });
        }

        public object Clone()
        {
            // MemberwiseClone copies the original's handle pointers. They are zeroed before the
            // setters run, because otherwise the setters would free the original's handles.
            RecoverySystemInputs newRecoverySystem = (RecoverySystemInputs)MemberwiseClone();
            newRecoverySystem.nativeSupplies = IntPtr.Zero;
            newRecoverySystem.nativeExhausts = IntPtr.Zero;
            newRecoverySystem.suppliesCount = 0;
            newRecoverySystem.exhaustsCount = 0;
            // Fresh arrays sized by the original counts get their own handles, and each element is
            // then filled through the getter's shared array.
            newRecoverySystem.Supplies = new HeatExchangerInputs[suppliesCount];
            newRecoverySystem.Exhausts = new HeatExchangerInputs[exhaustsCount];
            for (int i = 0; i < newRecoverySystem.Supplies.Length; i++)
            {
                newRecoverySystem.Supplies[i] = (HeatExchangerInputs)Supplies[i].Clone();
            }
            for (int i = 0; i < newRecoverySystem.Exhausts.Length; i++)
            {
                newRecoverySystem.Exhausts[i] = (HeatExchangerInputs)Exhausts[i].Clone();
            }

            return newRecoverySystem;
        }

        #endregion Methods
    }
}
