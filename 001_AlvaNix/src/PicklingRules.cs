
/*
 * Picks a default pickling type: a bath for fully stainless builds, local pickling when both the
 * tube and frame groups are stainless, otherwise none.
 */
namespace AlvaNix
{
    public static class PicklingRules
    {
        public static PicklingTypes GetDefaultPicklingType(bool isFullStainlessSteel, MaterialGroupType? tubesMaterialGroup, MaterialGroupType frameMaterialGroup)
        {
            if (isFullStainlessSteel) return PicklingTypes.Bath;
            if (tubesMaterialGroup == MaterialGroupType.StainlessSteel && frameMaterialGroup == MaterialGroupType.StainlessSteel) return PicklingTypes.Local;
            return PicklingTypes.None;
        }


    }
}
