/*
 * Holds one compact coil entry: a model code, either inner length and height or product and type,
 * and the model parts that the model handler parses from the code. Both constructors run the same
 * lookup. When the handler is null or rejects the model, model_parts stays null and the coil type
 * reads as UNKNOWN.
 */
namespace BradeRio.Calculations.Compact
{
    public class CompactItem
    {
        public string type { get; set; }
        public string product { get; set; }
        public string model { get; set; }

        public int length { get; set; }
        public int height { get; set; }

        public int outter_length { get; set; }
        public int outter_height { get; set; }

        public WHModelParts model_parts { get; set; }

        public CompactItem(string model, int length, int height, ModelHandler model_handler)
        {
            this.model = model;
            this.length = length;
            this.height = height;

            CollectDataFromModelIfNeeded(model_handler);
        }

        public CompactItem(string model, string product, string type, ModelHandler model_handler)
        {
            this.model = model;
            this.product = product;
            this.type = type;

            CollectDataFromModelIfNeeded(model_handler);
        }

        private void CollectDataFromModelIfNeeded(ModelHandler model_handler)
        {
            if(model_handler == null)
            {
                return;
            }

            // The integer result of checkModel is cast to ERRORS. Only NO_ERRORS pulls in the
            // parsed parts and takes the outer length and height from them.
            if ((ERRORS)model_handler.checkModel(this.model, CALCULATION_MODES.COMPACT, null) == ERRORS.NO_ERRORS)
            {
                this.model_parts = model_handler.GetCurrentModelParts();
                this.outter_length = model_parts.length;
                this.outter_height = model_parts.height;
            }
        }

        public COIL_TYPES GetItemCoilType()
        {
            if(model_parts == null)
            {
                return COIL_TYPES.UNKNOWN;
            }

            return model_parts.GetCoilType();
        }

        public bool HasValidInnerGeometryParameters()
        {
            // Both must be nonzero; the product/type constructor leaves them at 0, so such items
            // report false.
            return height != 0 && length != 0;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            // The exact type match means an instance of a subclass never equals a CompactItem.
            if (obj.GetType() != typeof(CompactItem)) { return false; }

            CompactItem item = (CompactItem)obj;
            // Product, type and outer size are ignored, so two entries with the same model and
            // inner size count as equal.
            return this.height == item.height && this.length == item.length && this.model == item.model;
        }
    }
}
