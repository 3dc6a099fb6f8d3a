/*
 * Fills a calculation input from a stored compact coil chosen by its model code. Map selects the
 * item in a CompactItemManager shared through the handler. On first use it creates that manager
 * and stores it on the handler, so later calls reuse it. It rejects unknown models and items whose
 * coil type cannot be resolved. It then writes the mode, coil type, one geometry pair and the
 * model parts into the input object in place.
 */
namespace BradeRio.Calculations.Compact
{
    public class CompactInputMapper
    {
        private Handler handler;
        private CompactItemManager manager;
        public CompactInputMapper(Handler handler)
        {
            this.handler = handler;
            // The handler may not hold a manager yet, so this can be null until Map creates one.
            manager = handler.CompactItemManager;
        }

        public ERRORS Map(CalculationObject input)
        {
            // This must run before SelectItem, which would otherwise be called on a null manager.
            CreateCompactItemManagerIfItDoesntExist();
            if (!manager.SelectItem(input.model))
            {
                return ERRORS.INVALID_COMPACT_COIL_CODE;
            }

            // Not null here, because a successful SelectItem sets the index to a position inside
            // the list.
            CompactItem selected_item = manager.GetCurrentlySelectedItem();
            if (selected_item.GetItemCoilType() == COIL_TYPES.UNKNOWN)
            {
                return ERRORS.INVALID_COMPACT_COIL_CODE;
            }

            input.calculation_mode = CALCULATION_MODES.COMPACT;
            input.coil_type = selected_item.GetItemCoilType();
            input.model = selected_item.model;

            // Items loaded without inner dimensions keep 0 for length and height, so for them only
            // the outer pair from the model parts is copied, and the other pair in input is left
            // as it was.
            if (selected_item.HasValidInnerGeometryParameters())
            {
                input.inner_length = selected_item.length;
                input.inner_height = selected_item.height;
            }
            else
            {
                input.outter_length = selected_item.outter_length;
                input.outter_height = selected_item.outter_height;
            }

            input.rows = selected_item.model_parts.rows;
            input.flowcycles = selected_item.model_parts.flowcycles;
            // The pitch is stored in tenths, so a finpitchx10 of 25 becomes 2.5.
            input.fin_pitch = selected_item.model_parts.finpitchx10 / 10.0;
            input.frame_material = selected_item.model_parts.frame_material;
            input.collector_connection = selected_item.model_parts.collectorcon;
            input.air_removal_connection_type = selected_item.model_parts.nuorcon;

            return ERRORS.NO_ERRORS;
        }

        private void CreateCompactItemManagerIfItDoesntExist()
        {
            if (manager == null)
            {
                manager = new CompactItemManager(handler);
                handler.CompactItemManager = manager;
            }
        }

    }
}
