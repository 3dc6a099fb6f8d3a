/*
 * Bundles a list of arbitrary objects with a location and with average temperature and humidity
 * held as strings, all behind plain read/write properties.
 */
using System;
using System.Collections.Generic;

namespace LCC_Calculations
{
    public class ItemList
    {
        private List<Object> items_;
        private String Location_;
        private String AverageTemp_;
        private String AverageHumidity_;

        public List<Object> items { get => items_; set => items_ = value; }
        public string Location { get => Location_; set => Location_ = value; }
        public string AverageTemp { get => AverageTemp_; set => AverageTemp_ = value; }
        public string AverageHumidity { get => AverageHumidity_; set => AverageHumidity_ = value; }

        /// <summary>
        /// Only the two averages start as empty strings; items and Location stay null until a
        /// caller sets them.
        /// </summary>
        public ItemList()
        {
            AverageTemp = "";
            AverageHumidity = "";
        }
    }
}
