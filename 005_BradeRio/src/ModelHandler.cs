/*
 * Turns coil dimensions into model code strings and reads model codes back through ModelValidator,
 * keeping the result in one shared WHModelParts. GenerateModel first runs checkModel on the input
 * model, which replaces the model parts, deprecated flag and selected collector id with the
 * validator's results. It then picks a collector, fills the parts and serializes them. The length
 * and height getters reverse the offsets GenerateModel adds and return -1 while no collector is
 * selected. setHandler must run before ReadCoils, and ReadCoils must run before any method that
 * uses the collector manager.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using BradeRio.Calculations.DataObjects;
using BradeRio.Calculations.DataObjects.WaterHeater;
using BradeRio.Calculations.Validators;
using BradeRio.Calculations;

namespace BradeRio
{
    public class ModelHandler
    {        
        WHModelParts model_parts = new WHModelParts();
        Geometry geometry_parts = new Geometry();
        CollectorManager collector_manager;

        Handler Handler;

        /// <summary>
        /// -1 marks "no collector selected"; the getters return -1 in that state instead of looking
        /// up a coil.
        /// </summary>
        public int selected_coil_collector_id = -1;
        public bool deprecated_model = false;

        public ModelHandler()
        {            
        }

        public void setHandler(Handler handler)
        {
            this.Handler = handler;
        }

        public void ReadCoils()
        {
            // Builds the manager with the current Handler, which loads the collector tables, so
            // setHandler has to come first.
            collector_manager = new CollectorManager(this.Handler);            
        }

        public WHModelParts GetCurrentModelParts()
        {
            return model_parts;
        }

        public CoilsDataHolder GetCurrentlySelectedCoil()
        {   
            return collector_manager.GetCollectorById(selected_coil_collector_id);
        }

        public CollectorManager GetCollectorManager()
        {
            return collector_manager;
        }

        /// <summary>
        /// The parts' length and height are outer sizes: inner dimensions plus fixed and
        /// collector-dependent offsets, which getInnerLength and getInnerHeight remove again.
        /// </summary>
        public string GenerateModel(int flowcycles,
            int rows,
            double innerheight,
            double innerlength,
            int tubes,
            double finpitch,
            string nuorinimoJungt,
            string collector_connection_type,
            int materialindex,
            string collectorType,
            string connectionSide,
            bool deprecatedModelFlag = false,
            string modelDNValue = "",
            string coiltype = "WH",
            string input_model = "",
            CALCULATION_MODES mode = CALCULATION_MODES.NORMAL)
        {
            string material = FrameMaterial.GetMaterialString(materialindex);
            string collector_connection_char = CollectorConnections.GetCollectorConnectionType(collector_connection_type);
            // Cleared here, but checkModel below sets it again from the validator, and that value
            // is what ToModel receives.
            deprecated_model = false;

            // checkModel overwrites model_parts, deprecated_model and selected_coil_collector_id;
            // a nonzero error code also puts the collector manager back on its newest table.
            if (checkModel(
                input_model, 
                mode) != 0)
            {
                collector_manager.ResetSelectedTable();
            }

            // Replaces the id that checkModel stored, using whichever table is selected at this
            // point.
            selected_coil_collector_id = collector_manager.SelectCollector(rows, flowcycles, collector_connection_char);
            // Rebuilds the parts in case checkModel left model_parts null.
            if (model_parts == null)
            {
                model_parts = new WHModelParts();
            }

            model_parts.coilType = coiltype;
            // Outer length = inner length + EXTRA_LENGTH + the collector's pipe length, truncated
            // to an int; getInnerLength subtracts the same two terms.
            model_parts.length = (int)(innerlength + Constants.EXTRA_LENGTH + GetCurrentlySelectedCoil().pipelength);
            // The height is rounded up and given a margin of 3, for example 999.2 becomes 1000 and
            // then 1003; getInnerHeight subtracts the 3 again.
            model_parts.height = (int)(Math.Ceiling(innerheight) + 3);
            model_parts.width = (int)GetCurrentlySelectedCoil().width;
            model_parts.rows = rows;
            model_parts.flowcycles = flowcycles;
            model_parts.tubes = tubes;
            // Stores the fin pitch as a tenth-unit integer, for example 3.14 rounds to 3.1 and is
            // stored as 31.
            model_parts.finpitchx10 = (int)(Math.Round(finpitch, 1, MidpointRounding.AwayFromZero) * 10);
            model_parts.collectorcon = collector_connection_char;
            model_parts.dn = GetCurrentlySelectedCoil().connectionDN;
            // The air-removal code depends on the selected collector's DN as well as the requested
            // connection.
            model_parts.nuorcon = CollectorConnections.GetAirRemovalConnectionType(nuorinimoJungt, GetCurrentlySelectedCoil().connectionDN);
            model_parts.frame_material = materialindex;
            model_parts.collectorType = collectorType;
            model_parts.connectionSide = connectionSide;

            return model_parts.ToModel(deprecated_model);
        }

        /// <summary>
        /// Uses a fresh WHModelParts, so it leaves the shared model parts and the collector
        /// selection untouched.
        /// </summary>
        public string GenerateCollector(int rows,
            int flowcycles,
            int tubes,
            string collector_type,
            string dn,
            string air_removal_type)
        {
            WHModelParts parts = new WHModelParts();
            parts.rows = rows;
            parts.tubes = tubes;
            parts.flowcycles = flowcycles;
            parts.collectorcon = collector_type;
            parts.dn = dn;
            parts.nuorcon = air_removal_type;
                        
            return parts.ToCollector();
        }

        public decimal calculatePrice(double plate_thickness,
            double total_tubes,
            double plate_weight)
        {            
            // "WQ" marks a water cooler; any other coil type is priced as a water heater.
            COIL_TYPES coil_type = COIL_TYPES.WATER_HEATER;

            if(model_parts.coilType == "WQ")
            {
                coil_type = COIL_TYPES.WATER_COOLER;
            }

            // The price calculator needs these known values before calculatePrice is called; each
            // value comes from the current model parts and the selected collector.
            this.Handler.PriceCalculator.setKnownData(GetCurrentModelParts(),
                getInnerLength(),
                getOuterLength(),
                getInnerHeight(coil_type));

            return this.Handler.PriceCalculator.calculatePrice(plate_thickness,
                model_parts.frame_material,
                total_tubes,
                plate_weight);
        }

        /// <summary>
        /// Reverses the length formula in GenerateModel, so it gives correct results only while the
        /// same collector stays selected.
        /// </summary>
        public int getInnerLength()
        {
            if (selected_coil_collector_id == -1)
            {
                return -1;
            }

            return (int)(model_parts.length - Constants.EXTRA_LENGTH
                - GetCurrentlySelectedCoil().pipelength);
        }

        public int getOuterLength()
        {
            if (selected_coil_collector_id == -1)
            {
                return -1;
            }

            return model_parts.length;
        }

        public int getInnerHeight(COIL_TYPES type = COIL_TYPES.WATER_HEATER)
        {
            // Both coil types use an offset of 3, matching the margin GenerateModel adds to the
            // height.
            int offset = 3;

            if (type == COIL_TYPES.WATER_COOLER)
            {
                offset = 3;
            }

            if (selected_coil_collector_id == -1)
            {
                return -1;
            }

            return model_parts.height - offset;
        }

        public CoilsDataHolder GetColletorByData(int rows, int flowcycles, string collector_connection)
        {
            return collector_manager.SelectAndGetCollector(rows, flowcycles, collector_connection);
        }

        /// <summary>
        /// Builds a new validator each time and copies its parts, flag and collector id into this
        /// handler even when an error code comes back.
        /// </summary>
        public int checkModel(string model, CALCULATION_MODES mode, CalculationObject data = null)
        {
            ModelValidator validator = new ModelValidator(this.collector_manager, this.Handler);
            int err = validator.CheckModel(model, mode, data);

            model_parts = validator.GetModelParts();
            deprecated_model = validator.GetDeprecatedModelFlag();
            selected_coil_collector_id = validator.GetLastSelectedCollectorID();

            return err;
        }

        /// <summary>
        /// A full model has 13 dash-separated fields. A shorter input is padded with five leading
        /// default fields. For example, an 8-field collector part becomes 13 fields and is
        /// validated, while more than 13 fields is rejected. Input still short after padding falls
        /// through to NO_ERRORS.
        /// </summary>
        public ERRORS CheckCollector(string model)
        {
            int data_length = model.Split('-').Length;
            // If something is omitted from the start of the model.
            if (data_length != 13)
            {
                // Leading dashes are trimmed so that an input such as "-A-B" does not add an empty
                // field after the prefix.
                model = "H-WH-1000-1000-1000-" + model.TrimStart('-');
                data_length = model.Split('-').Length;
            }
            if (data_length == 13)
            {
                // Normal calculation mode because data is not validated
                // against anything.
                return (ERRORS)checkModel(model, CALCULATION_MODES.NORMAL);
            }
            else if (data_length > 13)
            {
                return ERRORS.INCORRECT_MODEL_FORMAT;
            }

            return ERRORS.NO_ERRORS;
        }

    }
}
