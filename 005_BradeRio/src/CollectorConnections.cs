/*
 * Converts collector and air-removal connection codes between string codes, descriptive names and
 * list indices, and works out which collector type ("T2" or "T4") and which side ("Right" or
 * "Left") a connection code belongs to. Every method is a standalone switch with no shared state.
 * Any input outside the listed cases throws a plain Exception instead of returning a default, so
 * callers must pass only codes listed here. The index methods form matching pairs: 0..2 maps to
 * "T", "L1", "L2", and 0..3 maps to "X", "1", "2", "3".
 */
using System;

namespace BradeRio
{
    public class CollectorConnections
    {

        /// <summary>
        /// Position in this array matches GetCollectorConnectionIndex and
        /// GetCollectorConnectionTypeByIndex, so "T" is 0, "L1" is 1 and "L2" is 2.
        /// </summary>
        public static readonly string[] ALLOWED_COLLECTOR_CONNECTIONS = new string[]{ 
            "T",
            "L1",
            "L2"
        };

        /// <summary>
        /// Holds a single entry, although the air-removal index and string methods below handle
        /// four codes.
        /// </summary>
        public static readonly string[] ALLOWED_AIR_REMOVAL_CONNECTIONS = new string[] {"X"};

        /// <summary>
        /// Returns the input unchanged for the three basic codes and throws for everything else,
        /// including side-prefixed or suffixed forms such as "RT" or "L1ZN", so it acts as a check
        /// as much as a lookup.
        /// </summary>
        public static string GetCollectorConnectionType(string connection_type)
        {
            switch (connection_type)
            {
                case "T":
                    return "T";
                case "L1":
                    return "L1";
                case "L2":
                    return "L2";
                default:
                    throw new Exception("Unrecognised collector connection type");
            }
        }

        /// <summary>
        /// The bare codes and their "ZN" and "ALZN" forms, plus "Side", "Straight" and "Side
        /// against waterflow", give "T4". The forms carrying an extra "R" or "L" side prefix give
        /// "T2". For example, "L1ZN" gives "T4" while "LL1ZN" gives "T2".
        /// </summary>
        public static string GetCollectorType(string connection_type)
        {
            switch(connection_type)
            {
                case "T":
                case "TZN":    
                case "TALZN":
                case "L1":
                case "L2":
                case "L1ZN":
                case "L2ZN":
                case "Side":
                case "L1ALZN":
                case "L2ALZN":
                case "Straight":
                case "Side against waterflow":
                    return "T4";

                case "RL2":
                case "RL1":
                case "LL2":
                case "LL1":
                case "RL2ZN":
                case "RL1ZN":
                case "LL2ZN":
                case "LL1ZN":
                case "RT":
                case "LT":
                case "RTZN":
                case "LTZN":
                case "RTALZN":
                case "LTALZN":
                case "RL2ALZN":
                case "RL1ALZN":
                case "LL2ALZN":
                case "LL1ALZN":
                    return "T2";

                default:
                    throw new Exception("Unrecognised collector type");
            }
        }

        /// <summary>
        /// Codes without a side prefix, such as "T", "L1", "L2" and their "ZN"/"ALZN" forms, count
        /// as "Right", as do the "R"-prefixed forms. Only the "L"-prefixed forms such as "LT" or
        /// "LL1" give "Left". "Side", "Straight" and "Side against waterflow" are accepted by
        /// GetCollectorType but throw here.
        /// </summary>
        public static string GetCollectorConnectionSide(string connection_type)
        {
            switch (connection_type)
            {
                case "RT":
                case "L2":
                case "L1":
                case "RTZN":
                case "L2ZN":
                case "L1ZN":
                case "RTALZN":
                case "L2ALZN":
                case "L1ALZN":
                case "RL2":
                case "RL1":
                case "TZN":
                case "RL2ZN":
                case "RL1ZN":
                case "TALZN":
                case "RL2ALZN":
                case "RL1ALZN":
                case "T":
                    return "Right";

                case "LT":
                case "LTZN":
                case "LTALZN":
                case "LL2":
                case "LL1":
                case "LL2ZN":
                case "LL1ZN":
                case "LL2ALZN":
                case "LL1ALZN":
                    return "Left";

                default:
                    throw new Exception("Unrecognised collector connection side");
            }
        }

        /// <summary>
        /// A "DN15" connection returns "X" before the switch runs, so even an unrecognised type
        /// does not throw in that case. Otherwise, short codes pass through and names are
        /// normalised to them, e.g. "Automatic1" gives "2" and "None" gives "X".
        /// </summary>
        public static string GetAirRemovalConnectionType(string type, string connection_dn)
        {
            if (connection_dn == "DN15")
            {
                return "X";
            }

            switch (type)
            {
                case "X":
                    return "X";
                case "1":
                    return "1";
                case "2":
                    return "2";
                case "3":
                    return "3";

                case "None":
                    return "X";
                case "Simple":
                    return "1";
                case "Automatic1":
                    return "2";
                case "Automatic2":
                    return "3";
                default:
                    throw new Exception("Unrecognised air removal connection type");
            }
        }

        /// <summary>
        /// Inverse of GetAirRemovalConnectionIndex for the short codes; any index outside 0..3
        /// throws.
        /// </summary>
        public static string GetAirRemovalConnectionString(int index)
        {
            switch (index)
            {
                case 0:
                    return "X";
                case 1:
                    return "1";
                case 2:
                    return "2";
                case 3:
                    return "3";
                default:
                    throw new Exception("Unknown air collector connection index");
            }
        }

        /// <summary>
        /// Accepts both short codes and names, so "Simple" and "1" both give 1. Passing the result
        /// to GetAirRemovalConnectionString always yields the short code.
        /// </summary>
        public static int GetAirRemovalConnectionIndex(string str)
        {
            switch (str)
            {
                case "X":
                    return 0;
                case "1":
                    return 1;
                case "2":
                    return 2;
                case "3":
                    return 3;

                case "None":
                    return 0;
                case "Simple":
                    return 1;
                case "Automatic1":
                    return 2;
                case "Automatic2":
                    return 3;
                default:
                    throw new Exception("Unknown air removal connection string");
            }
        }

        /// <summary>
        /// Only the three basic codes have indices; prefixed or "ZN" forms throw here.
        /// </summary>
        public static int GetCollectorConnectionIndex(string str)
        {
            switch (str)
            {
                case "T":
                    return 0;
                case "L1":
                    return 1;
                case "L2":
                    return 2;
                default:
                    throw new Exception("Collector connection string not recognised");
            }
        }
        
        public static string GetCollectorConnectionTypeByIndex(int index)
        {
            switch (index)
            {
                case 0:
                    return "T";
                case 1:
                    return "L1";
                case 2:
                    return "L2";
                default:
                    throw new Exception("Unrecognised collector connection index");
            }
        }
    }
}
