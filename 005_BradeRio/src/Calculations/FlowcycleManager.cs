/*
 * Works out, for each row count, which flowcycle counts divide the coil's tubes evenly. Calculate
 * first fills two tube-count tables from inner_height, then rebuilds flowcycles_by_row, one list
 * per row of the 1-based flowcycles that pass either table's check. The longer overload gets its
 * upper bound from the collector manager; the shorter one takes it from the caller. The tables are
 * overwritten on every Calculate and read later by GetTotalTubesInCoilAtPosition, so Calculate
 * must run first with the same inner height.
 */
using System;
using System.Collections.Generic;

using BradeRio;

namespace BradeRio.Calculations
{
    public class FlowcycleManager
	{
		protected CALCULATION_MODES mode;
		protected Handler handler;
		protected double[] tubes_in_coil_table_1;
		protected double[] tubes_in_coil_table_2;
		protected List<List<int>> flowcycles_by_row;
 
        public FlowcycleManager(Handler handler, CALCULATION_MODES mode)
		{
			this.handler = handler;
			tubes_in_coil_table_1 = new double[Constants.MAX_ROWS];
			tubes_in_coil_table_2 = new double[Constants.MAX_ROWS];
			flowcycles_by_row = new List<List<int>>();
			this.mode = mode;
        }

		/// <summary>
		/// Calculates the valid flowcycles for each row, returns one list of flowcycles per row.
		/// </summary>
		/// <param name="inner_height"></param>
		/// <param name="selected_row"></param>
		/// <param name="selected_flowcycle"></param>
		/// <returns></returns>
		public List<List<int>> Calculate(
            int inner_height, 
            int inner_length = 800, 
            int selected_row = 0, 
            int selected_flowcycle = 0, 
            string collector_connection_type = "T", 
            int min_flowycle = 0, 
            int max_flowcycle = 140,
            bool t4 = false
        ) {
            CalculateTotalTubesInCoil(inner_height);


			int highest_flowcycle = handler.ModelHandler.GetCollectorManager().GetHighestAllowedFlowCycle(
				inner_length,
				collector_connection_type,
				Constants.MAX_OUTTER_LENGTH,
				Constants.EXTRA_LENGTH
			);

			highest_flowcycle = GetHighestAllowed(
				inner_height,
				collector_connection_type,
				highest_flowcycle
			);

            CalculateValidFlowcycles(selected_row, selected_flowcycle, highest_flowcycle, t4);

			// In COMPACT mode the selected row's list becomes just the selected flowcycle, even if
			// that flowcycle failed the table checks.
			if(mode == CALCULATION_MODES.COMPACT && selected_row > 0)
			{
				flowcycles_by_row[selected_row - 1].Clear();
				flowcycles_by_row[selected_row - 1].Add(selected_flowcycle);
			}

			return flowcycles_by_row;
		}

		public List<List<int>> Calculate(int inner_height, string collector_connection_type = "T", int highest_allowed_flowcycle = 140, bool t4 = false)
		{
            CalculateTotalTubesInCoil(inner_height);
			CalculateValidFlowcycles(0, 0, GetHighestAllowed(inner_height, collector_connection_type, highest_allowed_flowcycle), t4);

			return flowcycles_by_row;
		}

		/// <summary>
		/// Returns max unchanged; inner_height and the connection type have no effect.
		/// </summary>
		private int GetHighestAllowed(int inner_height, string collector_connection_type = "T", int max = 140)
		{
			return max;
		}

		public int GetFlowcycleIfValid(int row, int flowcycle, int inner_height, int inner_length, string collector_connection_type, string col_type)
		{
			// row is 1-based and must be at least 1. The result is the flowcycle if it passes, 0
			// if not, and always the requested one in COMPACT mode; a flowcycle of 0 yields the
			// row's lowest valid one.
			List<int> flowcycles = Calculate(inner_height, inner_length, row, flowcycle, collector_connection_type, 0, Constants.MAX_FLOWCYCLES, (col_type == "T4"))[row - 1];
			if (flowcycles.Count == 0)
			{
				return 0;
			}

			return flowcycles[0];
		}

		public double GetTotalTubesInCoilAtPosition(int row, int flowcycle)
		{
			// The first table wins when both accept the pair. In COMPACT mode an invalid pair
			// still gets the first table's count; otherwise 0 is returned.
			if(IsValidFirstTable(row, flowcycle))
			{
				return tubes_in_coil_table_1[row - 1];
			}
			else if(IsValidSecondTable(row, flowcycle))
			{
				return tubes_in_coil_table_2[row - 1];
			}
			else if(mode == CALCULATION_MODES.COMPACT)
			{
				return (int)tubes_in_coil_table_1[row - 1];
			}

			return 0;
		}

		protected void CalculateTotalTubesInCoil(int inner_height)
		{
			double tubes_in_row = GetTubesPerRow(inner_height);
			int[] tubes_total_in_rows = new int[Constants.MAX_ROWS];

			for (int row = 0; row < Constants.MAX_ROWS; row++)
			{
				int row_number = row + 1;

				// Calculate tubes in current row
				tubes_total_in_rows[row] = (int)Math.Round(tubes_in_row * row_number);

				// Calculate tubes in coil
				if (IsRowOdd(row_number) && IsTubeEven(tubes_total_in_rows[row]))
				{
					// With inner_height 600, tubes per row are 0.6 / 0.03333 ≈ 18.0018, so row 1
					// rounds to 18 tubes; the row is odd and 18 is even, giving 16 and 14 here.
					// Row 2 rounds to 36 and takes the else branch, giving 34 and 32.
					tubes_in_coil_table_1[row] = tubes_total_in_rows[row] - row_number - 1;
					tubes_in_coil_table_2[row] = tubes_total_in_rows[row] - row_number - 3;
				}
				else
				{
					tubes_in_coil_table_1[row] = tubes_total_in_rows[row] - row_number;
					tubes_in_coil_table_2[row] = tubes_total_in_rows[row] - row_number - 2;
				}
			}
		}

        protected void CalculateValidFlowcycles(int selected_row, int selected_flowcycle, int highest_allowed_flowcycle, bool t4)
        {

            flowcycles_by_row = new List<List<int>>();

			// Initialize lists
			for (int row = 0; row < Constants.MAX_ROWS; row++)
			{
				flowcycles_by_row.Add(new List<int>());
			}

            highest_allowed_flowcycle = highest_allowed_flowcycle > Constants.MAX_FLOWCYCLES ? Constants.MAX_FLOWCYCLES : highest_allowed_flowcycle;

            int start_r = (selected_row == 0) ? selected_row : (selected_row - 1);
            int max_r = (selected_row == 0) ? Constants.MAX_ROWS : selected_row;

            // A zero row or flowcycle means scan all of them; a non-zero one limits the loop to
            // that 1-based value and leaves other rows' lists empty. With t4 and no selected
            // flowcycle, the scan starts at 2.
            int start_f = (selected_flowcycle == 0) ? ((t4 != false) ? 1 : 0) : selected_flowcycle - 1;
            int max_f = (selected_flowcycle == 0) ? highest_allowed_flowcycle : selected_flowcycle;

            for (int row = start_r; row < max_r; row++)
            {
                for (int flowcycle = start_f; flowcycle < max_f; flowcycle++)
                {
                    int row_number = (row + 1);
                    int flowcycle_number = (flowcycle + 1);
                    if (IsValidFirstTable(row_number, flowcycle_number) || IsValidSecondTable(row_number, flowcycle_number))
                    {
                        flowcycles_by_row[row].Add(flowcycle_number);
                    }
                }
            }
        }

		protected bool IsValidFirstTable(int row, int flowcycle)
		{
			// A flowcycle above twice the per-row share of tubes is rejected; otherwise tubes
			// divided by flowcycle must be an even whole number. With 16 tubes on row 1,
			// flowcycles 1, 2, 4 and 8 pass, while 3 fails because 16 / 3 % 2 is 1.33.
			if((int)(tubes_in_coil_table_1[row - 1] / row) * 2 < flowcycle)
			{
				return false;
			}

			return tubes_in_coil_table_1[row - 1] / flowcycle % 2 == 0;
		}

		protected bool IsValidSecondTable(int row, int flowcycle)
		{
			// With 14 tubes on row 1, flowcycle 7 passes (14 / 7 = 2), so row 1 at inner height
			// 600 offers 1, 2, 4, 7 and 8.
			if((int)(tubes_in_coil_table_2[row - 1] / row) * 2 < flowcycle)
			{
				return false;
			}

			return tubes_in_coil_table_2[row - 1] / flowcycle % 2 == 0;
		}

		protected double GetTubesPerRow(int inner_height)
		{
			return (inner_height / 1000.0) / 0.03333;
		}

		protected bool IsRowOdd(int row)
		{
			return (row % 2) > 0;
		}

		protected bool IsTubeEven(double tube)
		{
			return tube % 2 == 0;
		}
    }

}
