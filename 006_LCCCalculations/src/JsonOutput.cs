/*
 * Shapes one result record for Newtonsoft.Json serialisation: a section id, name, kW and price,
 * plus optional nested price and period arrays.
 */
using Newtonsoft.Json;
using System;

namespace LCC_Calculations
{
    public class JsonOutput
    {
        private int sectionid_;
        private String name_;
        private float kW_;
        private float price_;
        private float[][][] priceArray_;
        private float[] periodArray_;

        public int sectionid { get => sectionid_; set => sectionid_ = value; }
        public string name { get => name_; set => name_ = value; }
        public float kW { get => kW_; set => kW_ = value; }
        public float price { get => price_; set => price_ = value; }
        /// <summary>
        /// When priceArray is null the property is left out of the JSON instead of being written as
        /// null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public float[][][] priceArray { get => priceArray_; set => priceArray_ = value; }
        /// <summary>
        /// periodArray follows the same omission rule.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public float[] periodArray { get => periodArray_; set => periodArray_ = value; }
    }
}
