/*
 * Maps a connection string to a frame material index of 0 or 1, and maps a material enum value
 * back to its text suffix.
 */
using System;

namespace BradeRio
{
    public class FrameMaterial
    {
        public static int GetMaterialIndex(string connection)
        {
            // The test is case-sensitive and throws if connection is null.
            return connection.Contains("ALZN") ? 1 : 0;
        }

        public static string GetMaterialString(int frame_material_index)
        {
            switch ((FRAME_MATERIAL_TYPES)frame_material_index)
            {
                case FRAME_MATERIAL_TYPES.UNKNOWN:
                    return "";
                case FRAME_MATERIAL_TYPES.ZYNC:
                    return "ZN";
                case FRAME_MATERIAL_TYPES.ALUZYNC:
                    return "ALZN";
                default:
                    // Integers outside the three listed members end here.
                    throw new Exception("Unknown frame material type");
            }
        }
    }
}
