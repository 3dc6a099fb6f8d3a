/*
 * Holds shared numeric codes and limits under fixed names: const integers for the RPASSO_ and
 * MAT_TEL_ groups, and static object fields for every other group.
 */
namespace RecuBox
{
    internal sealed class Mod_RotaConst
    {

        /// <summary>
        /// The codes run from 1 to 7, with RPASSO_ALL set apart at 10.
        /// </summary>
        public const int RPASSO_N = 1;
        public const int RPASSO_E = 2;
        public const int RPASSO_C = 3;
        public const int RPASSO_M = 4;
        public const int RPASSO_L = 5;
        public const int RPASSO_F = 6;
        public const int RPASSO_R = 7;
        public const int RPASSO_ALL = 10;

        /// <summary>
        /// These fields are typed object and hold boxed values, so they are not compile-time
        /// constants, can be reassigned at run time, and must be converted before arithmetic,
        /// comparison or use as a switch label.
        /// </summary>
        public static object AL_RECULIB = 1;
        public static object AR_RECULIB = 2;
        public static object AT_RECULIB = 3;
        public static object AZ_RECULIB = 4;
        public static object AC_RECULIB = 5;
        public static object AH_RECULIB = 6;
        public static object AS_RECULIB = 7;

        /// <summary>
        /// VELOCITA_MAX and VELOCITA_MIN box the doubles 8.0 and 0.5, unlike the integer fields
        /// around them.
        /// </summary>
        public static object VELOCITA_MAX = 8.0D;
        public static object VELOCITA_MIN = 0.5D;

        public static object ROTA_DIMENSIONAMENTO = 1;
        public static object ROTA_VERIFICA = 2;
        public static object ROTA_IN_SERIE = 3;
        public static object ROTA_IN_PARALLELO = 4;

        public static object MATROTA_AL = 1;
        public static object MATROTA_AR = 2;
        public static object MATROTA_AT = 3;
        public static object MATROTA_AZ = 4;
        public static object MATROTA_AC = 5;
        public static object MATROTA_AH = 6;

        /// <summary>
        /// DIA_MAX_RECU (2500) lies inside the range from DIA_MIN to DIA_MAX, 500 to 4200.
        /// </summary>
        public static object DIA_MAX_RECU = 2500;

        public static object DIA_MAX = 4200;
        public static object DIA_MIN = 500;

        /// <summary>
        /// This group starts at 0, unlike the groups counted from 1.
        /// </summary>
        public const int MAT_TEL_ZN = 0;
        public const int MAT_TEL_TV = 1;
        public const int MAT_TEL_ALU = 2;
        public const int MAT_TEL_IX = 3;

        public static object NO_TELAIO = 0;
        public static object TELAIO_STD = 1;
        public static object TELAIO_TD = 2;


        public static object ROTOR_INTERO = 0;
        public static object ROTOR_SETT_NOMONTATO = 1;
        public static object ROTOR_SETT_MONTATO = 2;

        /// <summary>
        /// Nine codes, numbered from 0 to 8.
        /// </summary>
        public static object DU_NONE = 0;
        public static object DU_CONST_RPM = 1;
        public static object DU_MINIMAX = 2;
        public static object DU_MOTOR_ONLY = 3;
        public static object DU_MONOFASE = 4;
        public static object DU_EMOTRON = 5;
        public static object DU_OJ = 6;
        public static object DU_MOTOR_ONLY_UL = 7;
        public static object DU_OJ_UL = 8;


        public static object POWER_STD = 0;
        public static object POWER_PP = 1;
        public static object POWER_VB = 2;
        public static object POWER_PB = 3;

}
}
