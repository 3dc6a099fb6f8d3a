/*
 * Loads collector rows from an SQLite table whose name is passed to the constructor, then answers
 * selection and length questions from those lists in memory. The constructor opens the shared
 * connection if it is null. It then reads two length lists, one for connection type 'T' and one
 * for types containing 'L', and finally the full row list; rows whose D1 is 'Nera' are left out of
 * all three. SelectCollector returns a list index that GetCollectorById and SelectAndGetCollector
 * turn back into a CoilsDataHolder, with -1 meaning no match. The length methods derive millimetre
 * bounds from the smallest or largest D1 plus a fixed allowance.
 */
using BradeRio;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;

namespace BradeRio
{
    class BaseCollectorData
    {
        protected Handler Handler;
        protected List<CollectorLength> collector_length_by_rows_T;
        protected List<CollectorLength> collector_length_by_rows_L;
        protected List<CoilsDataHolder> collector_data;
        /// <summary>
        /// Inserted as-is into every query text below, so it has to be a table name the SQL can use
        /// directly.
        /// </summary>
        protected string collector_data_table_name = "";

        public BaseCollectorData(Handler h, string table)
        {
            this.collector_data_table_name = table;
            Handler = h;

            // The three queries below run on this connection, so it is opened here when still
            // null; an existing connection is reused as it is.
            if (Handler.DatabaseManager.sql_conn == null)
            {
                Handler.DatabaseManager.connectToDatabasePassword();
            }

            // GROUP BY D1 keeps one row per distinct D1 value and ORDER BY sorts by dn_iki_ratu;
            // the 'T' list matches the type exactly, while the L list on the next line takes any
            // type containing L.
            this.collector_length_by_rows_T = this.ReadPossibleCollectorLengths("SELECT dn_iki_ratu, D1 FROM " + this.collector_data_table_name + " WHERE D1 != 'Nera' AND kolektoriaus_pajungimo_tipas = 'T' GROUP BY D1 ORDER BY dn_iki_ratu;");
            this.collector_length_by_rows_L = this.ReadPossibleCollectorLengths("SELECT dn_iki_ratu, D1 FROM " + this.collector_data_table_name + " WHERE D1 != 'Nera' AND kolektoriaus_pajungimo_tipas LIKE '%L%' GROUP BY D1 ORDER BY dn_iki_ratu;");
            // Must run before any selection call: SelectCollector and GetCollectorById index
            // collector_data, which is null until this fills it.
            this.ReadTable();
        }

        /// <summary>
        /// True only when a collector is found for the rows, flow cycles and connection, and its
        /// width and connection DN both equal the requested ones; width is a double compared with
        /// the int argument, so 600 matches 600.0.
        /// </summary>
        public bool IsPossibleCollectorInTable(int rows, int flowcycles, int width, string collector_connection_type, string connection_dn)
        {
            CoilsDataHolder coil = this.SelectAndGetCollector(rows, flowcycles, collector_connection_type);
            if (coil == null)
            {
                return false;
            }

            if (coil.width == width && coil.connectionDN == connection_dn)
            {
                return true;
            }

            return false;
        }

        public CoilsDataHolder GetCollectorById(int id)
        {
            // -1 is the not-found value from SelectCollector; any other id is a position in
            // collector_data, not the table's id column, and an id outside the list makes the
            // indexer throw ArgumentOutOfRangeException.
            if (id == -1)
            {
                return null;
            }
            return collector_data[id];
        }

        /// <summary>
        /// The T check runs first, so a type string containing both T and L1 gets the T list. Any
        /// other type yields an empty list, on which the Min and Max calls below throw
        /// InvalidOperationException.
        /// </summary>
        public List<CollectorLength> GetCollectorLengthsByType(string collector_type)
        {
            if (collector_type.Contains("T"))
            {
                return this.collector_length_by_rows_T;
            }
            else if (collector_type.Contains("L1") || collector_type.Contains("L2"))
            {
                return this.collector_length_by_rows_L;
            }
            else
            {
                return new List<CollectorLength>();
            }
        }

        /// <summary>
        /// Adds extra_length to the largest D1 and divides by 1000: largest 500 with the default 35
        /// gives 0.535, kept as a double because leistinasIlgis is double.
        /// </summary>
        public double GetMaxCollectorLength(List<CollectorLength> length_list, int extra_length = 35)
        {
            return (length_list.Max(x => x.leistinasIlgis) + extra_length) / 1000;
        }

        public double GetMinCollectorLength(List<CollectorLength> length_list)
        {
            return length_list.Min(x => x.leistinasIlgis);
        }

        /// <summary>
        /// The max_outter_length argument is overwritten with Constants.MAX_OUTTER_LENGTH, so the
        /// upper bound comes from that constant. An entry qualifies when D1 + inner_length_mm +
        /// extra_length_mm lies between GetLowestAllowedOutterLength and that bound, or
        /// unconditionally when inner_length_mm is int.MaxValue. The result is the largest ratukuSk
        /// among qualifying entries, or -1 if none. Example: smallest D1 120 gives a lower bound of
        /// 200 + 120 + 35 = 355; an entry with D1 150 and inner 1000 sums to 1185 and qualifies if
        /// the constant is at least 1185.
        /// </summary>
        public int GetHighestAllowedFlowCycle(int inner_length_mm, string collector_type, int max_outter_length = 3000, int extra_length_mm = 35)
        {
            List<CollectorLength> length_list = this.GetCollectorLengthsByType(collector_type);
            max_outter_length = Constants.MAX_OUTTER_LENGTH;
            int highest_allowed_flowcycle = -1;
            int lowest_allowed_inner_length = this.GetLowestAllowedOutterLength(collector_type);

            foreach (CollectorLength collectorLength in length_list)
            {
                bool is_outter_length_in_model = collectorLength.leistinasIlgis + inner_length_mm + extra_length_mm >= lowest_allowed_inner_length;
                bool exceeds_max_length = collectorLength.leistinasIlgis + inner_length_mm + extra_length_mm <= max_outter_length;

                if ((is_outter_length_in_model && exceeds_max_length) || inner_length_mm == int.MaxValue)
                {
                    if (highest_allowed_flowcycle < collectorLength.ratukuSk)
                    {
                        highest_allowed_flowcycle = (int)collectorLength.ratukuSk;
                    }
                }
            }
            return highest_allowed_flowcycle;
        }

        /// <summary>
        /// For each entry the inner length left over is outter_length_mm - extra_length_mm - D1;
        /// entries where that is at least min_inner_length qualify, and the largest ratukuSk among
        /// them is returned, or -1 if none. Example: outer 1500, extra 35 and D1 200 leave 1265,
        /// which passes the default minimum of 200.
        /// </summary>
        public int GetHighestAllowedFlowCycleByOutterLength(int outter_length_mm, string collector_type, int min_inner_length = 200, int extra_length_mm = 35)
        {
            List<CollectorLength> length_list = this.GetCollectorLengthsByType(collector_type);
            
            int highest_allowed_flowcycle = -1;

            foreach (CollectorLength collectorLength in length_list)
            {
                double desired_inner_length_mm = outter_length_mm - extra_length_mm - collectorLength.leistinasIlgis;
                bool matches_min_inner_length = min_inner_length <= desired_inner_length_mm;

                if (matches_min_inner_length)
                {
                    if (highest_allowed_flowcycle < collectorLength.ratukuSk)
                    {
                        highest_allowed_flowcycle = (int)collectorLength.ratukuSk;
                    }
                }
            }
            return highest_allowed_flowcycle;
        }

        /// <summary>
        /// Uses the smallest D1 so the inner length is as large as possible, truncated to int: 3000
        /// - 120.5 - 35 = 2844.5 gives 2844.
        /// </summary>
        public int GetHighestAllowedInnerLength(string collector_type, int max_outter_length = 3000, int extra_length_mm = 35)
        {
            List<CollectorLength> length_list = this.GetCollectorLengthsByType(collector_type);
            double min_collector_length = this.GetMinCollectorLength(length_list);
            return (int)(max_outter_length - min_collector_length - extra_length_mm);
        }

        /// <summary>
        /// Smallest outer length is min_inner_length + smallest D1 + extra, truncated: 200 + 120 +
        /// 35 = 355. GetHighestAllowedFlowCycle uses this as its lower bound.
        /// </summary>
        public int GetLowestAllowedOutterLength(string collector_type, int min_inner_length = 200, int extra_length_mm = 35)
        {
            List<CollectorLength> length_list = this.GetCollectorLengthsByType(collector_type);
            double min_collector_length = this.GetMinCollectorLength(length_list);
            return (int)(min_inner_length + min_collector_length + extra_length_mm);
        }

        /// <summary>
        /// Any connection other than exactly "T" is looked up as the literal type "L - L1".
        /// ReadTable orders rows by eiles, then dn_iki_ratu. So the first row with equal rows and
        /// flowcycles at or above the request is the one with the smallest sufficient flowcycles:
        /// requesting 5 among 4, 6 and 8 picks 6.
        /// </summary>
        public int SelectCollector(int rows, int flowcycles, string collector_connection)
        {
            string collector_connection_type = "T";
            if (collector_connection != "T")
            {
                collector_connection_type = "L - L1";
            }
            int id = -1;
            for (int i = 0; i < this.collector_data.Count; i++)
            {
                if (this.collector_data[i].rows == rows && this.collector_data[i].collector_connection == collector_connection_type && flowcycles <= this.collector_data[i].flowcycles)
                {
                    id = i;
                    break;
                }
            }
            return id;
        }

        public CoilsDataHolder SelectAndGetCollector(int rows, int flowcycles, string collector_connection)
        {
            int id = this.SelectCollector(rows, flowcycles, collector_connection);
            if (id == -1)
            {
                return null;
            }
            return this.collector_data[id];
        }

        protected void ReadTable()
        {
            // 192 is only the starting capacity; the list grows past it.
            List<CoilsDataHolder> items = new List<CoilsDataHolder>(192);

            // This sort order fixes list positions and decides which row SelectCollector finds
            // first.
            SQLiteCommand command = new SQLiteCommand("SELECT * FROM " + this.collector_data_table_name + " ORDER BY eiles, dn_iki_ratu;", Handler.DatabaseManager.sql_conn);
            SQLiteDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                CoilsDataHolder item = new CoilsDataHolder();
                // Rows with D1 'Nera' are skipped, so list positions can differ from the table's
                // row order and ids.
                if (reader["D1"].ToString() != "Nera")
                {
                    item.id = Convert.ToInt32(reader["id"]);
                    item.rows = Convert.ToInt32(reader["eiles"]);
                    item.connection = reader["pajungimas_coliai"].ToString();
                    item.connectionDN = reader["pajungimas_dn"].ToString();
                    item.connectionpressure = reader["kolektoriaus_pajungimo_tipas"].ToString();
                    item.material = reader["medziaga"].ToString();
                    item.flowcycles = Convert.ToInt32(reader["dn_iki_ratu"]);
                    item.pipeheight = Convert.ToDouble(reader["vamzd_aukstis"]);
                    // gabaritas is set to 3 for every row rather than read from the table.
                    item.gabaritas = 3;
                    item.pipewidth = Convert.ToDouble(reader["vamzd_plotis"]);
                    item.pipelength = Convert.ToDouble(reader["D1"]);
                    item.width = Convert.ToDouble(reader["C"]);
                    // E alone is parsed with en-US rules, so its text needs a period as decimal
                    // separator; the other Convert calls use the current culture.
                    item.E = Convert.ToDouble(reader["E"], CultureInfo.CreateSpecificCulture("en-US"));
                    item.F = reader["F"].ToString();
                    item.G = reader["G"].ToString();
                    item.Diameter = reader["D_"].ToString();
                    // Same column as connectionpressure, so both properties hold the same text.
                    item.collector_connection = reader["kolektoriaus_pajungimo_tipas"].ToString();
                    items.Add(item);
                }
            }
            this.collector_data = items;
        }

        protected List<CollectorLength> ReadPossibleCollectorLengths(string cmd)
        {
            List<CollectorLength> items = new List<CollectorLength>();
            SQLiteCommand command = new SQLiteCommand(cmd, Handler.DatabaseManager.sql_conn);
            SQLiteDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                // Each row becomes a pair of D1 and dn_iki_ratu, parsed with the current culture.
                items.Add(new CollectorLength(Convert.ToDouble(reader["D1"]), Convert.ToInt32(reader["dn_iki_ratu"])));
            }
            return items;
        }
    }
}
