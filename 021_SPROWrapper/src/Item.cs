/*
 * Pairs a field name with a value, both starting as empty strings.
 */
namespace SPROWrapper
{
    class Item
    {
        public string Field = "";
        public string Value = "";
    }
}
