/*
 * Keeps one collector table per COLLECTOR_TABLES value and answers every collector query from
 * whichever table is currently selected. The constructor loads only Coils3 and Coils4, so the
 * other array slots stay null, and it selects the newest table, Coils4. Every public lookup
 * resolves through GetSelectedTable, so a result depends on the last call to
 * ChangeSelectedTableId, ResetSelectedTable or ChangeSelectedCoilCollectorTable.
 * ChangeSelectedCoilCollectorTable is the one method that chooses a table by probing data rather
 * than being told which one to use.
 */
using System.Collections.Generic;

namespace BradeRio
{
    public class CollectorManager
    {
        private Handler Handler;                

        /// <summary>
        /// Sized by the number of enum fields and indexed by each table's enum value cast to int,
        /// so the enum values have to stay below that count.
        /// </summary>
        BaseCollectorData[] collector_data;
        /// <summary>
        /// The fallback table for every reset and the first one probed when searching for a
        /// collector code.
        /// </summary>
        COLLECTOR_TABLES newest_coil_table = COLLECTOR_TABLES.Coils4;
        COLLECTOR_TABLES selected_coil_table;

        bool deprecated_model_selection_disabled = true;

        /// <summary>
        /// The handler must be set before the tables load, because each BaseCollectorData receives
        /// it in LoadTable.
        /// </summary>
        public CollectorManager(Handler handler)
        {
            this.Handler = handler;

            collector_data = new BaseCollectorData[Utils.GetEnumFieldCount<COLLECTOR_TABLES>()];
            selected_coil_table = newest_coil_table;

            LoadTable(COLLECTOR_TABLES.Coils3);
            LoadTable(COLLECTOR_TABLES.Coils4);
        }

        public void ChangeSelectedTableId(COLLECTOR_TABLES table)
        {
            selected_coil_table = table;
        }

        public void ResetSelectedTable()
        {
            ChangeSelectedTableId(newest_coil_table);
        }

        /// <summary>
        /// Probes tables from newest to oldest and stays on the first one that holds the
        /// combination. For example, a combination found only in Coils3 fails on Coils4 and leaves
        /// Coils3 selected. If neither table matches, the selection returns to the newest table.
        /// </summary>
        public void ChangeSelectedCoilCollectorTable(int rows, 
            int flowcycles, 
            int width, 
            string collector_dn, 
            string collector_connection_type)
        {
            // Resetting first makes the probe start from Coils4 no matter which table a previous
            // call left selected.
            ChangeSelectedTableId(newest_coil_table);

            if (IsValidCollectorCode(rows, flowcycles, 
                width, collector_dn, collector_connection_type))
            {
                return;
            }

            ChangeSelectedTableId(COLLECTOR_TABLES.Coils3);

            if (IsValidCollectorCode(rows, flowcycles,
                width, collector_dn, collector_connection_type))
            {
                return;
            }

            // Changes back to normal if nothing found
            ChangeSelectedTableId(newest_coil_table);

        }

        /// <summary>
        /// Checks against the selected table only, so the answer can change after a table switch.
        /// </summary>
        public bool IsValidCollectorCode(int rows, 
            int flowcycles, 
            int width, 
            string connection_dn, 
            string collector_connection_type)
        {
            // The table method takes the connection type before the DN, so the two strings are
            // passed in the opposite order from this method's parameters.
            return GetSelectedTable().IsPossibleCollectorInTable(rows, 
                flowcycles, 
                width, 
                collector_connection_type, 
                connection_dn);
        }

        public CoilsDataHolder GetCollectorById(int id)
        {
            return GetSelectedTable().GetCollectorById(id);
        }

        public List<CollectorLength> GetCollectorLengthsByType(string collector_type)
        {
            return GetSelectedTable().GetCollectorLengthsByType(collector_type);
        }

        /// <summary>
        /// extra_length is passed through unchanged, with a default of 35 that matches the
        /// extra_length_mm defaults below.
        /// </summary>
        public double GetMaxCollectorLength(List<CollectorLength> length_list, int extra_length = 35)
        {
            return GetSelectedTable().GetMaxCollectorLength(length_list, extra_length);
        }

        public double GetMinCollectorLength(List<CollectorLength> length_list)
        {
            return GetSelectedTable().GetMinCollectorLength(length_list);
        }

        public int GetHighestAllowedFlowCycle(int inner_length_mm, 
            string collector_type, 
            int max_outter_length = 3000, 
            int extra_length_mm = 35)
        {
            return GetSelectedTable().GetHighestAllowedFlowCycle(inner_length_mm, 
                collector_type, 
                max_outter_length, 
                extra_length_mm);
        }

        public int GetHighestAllowedFlowCycleByOutterLength(int outter_length_mm, 
            string collector_type,
            int min_inner_length = 200, 
            int extra_length_mm = 35)
        {
            return GetSelectedTable().GetHighestAllowedFlowCycleByOutterLength(outter_length_mm,
                collector_type,
                min_inner_length,
                extra_length_mm);
        }

        public int GetHighestAllowedInnerLength(string collector_type,
            int max_outter_length = 3000,
            int extra_length_mm = 35)
        {
            return GetSelectedTable().GetHighestAllowedInnerLength(collector_type,
                max_outter_length,
                extra_length_mm);
        }

        public int GetLowestAllowedOutterLength(string collector_type,
            int min_inner_length = 200,
            int extra_length_mm = 35)
        {
            return GetSelectedTable().GetLowestAllowedOutterLength(collector_type,
                min_inner_length,
                extra_length_mm);
        }

        public int SelectCollector(int rows, int flowcycles, string collector_connection)
        {
            return GetSelectedTable().SelectCollector(rows, flowcycles, collector_connection);
        }

        public CoilsDataHolder SelectAndGetCollector(int rows, int flowcycles, string collector_connection)
        {
            return GetSelectedTable().SelectAndGetCollector(rows, flowcycles, collector_connection);
        }

        void LoadTable(COLLECTOR_TABLES table_index)
        {
            int index = (int)table_index;
            // The enum member's name, such as "Coils4", is handed to BaseCollectorData together
            // with the handler.
            collector_data[index] = new BaseCollectorData(this.Handler, table_index.ToString());
        }

        /// <summary>
        /// Indexes the array by the selected enum value, so it returns whatever LoadTable stored in
        /// that slot.
        /// </summary>
        BaseCollectorData GetSelectedTable()
        {
            return collector_data[(int)selected_coil_table];
        }

    }
}
