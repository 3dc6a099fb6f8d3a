/*
 * Reads a JSON list of air-handling sections, such as pre-heating, heating, cooling,
 * humidification and fans, and turns it into a JSON array of energy and cost results. The expected
 * order is load or set inputJSON, then parse, then save, which writes outputJSON. parse picks a
 * weather profile for the named location, writes the average temperature and humidity back into
 * the input JSON, and hands each item to parseObject. parseObject deserializes the item's "obj"
 * into a section class, runs its calculation against the shared weather, chooses a price
 * coefficient and appends one result object to outputArray. Problems are reported through errorMsg
 * rather than thrown.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;



namespace LCC_Calculations
{
    public class JSONWrapper
    {
        //Variables
        public WeatherNorm weather;
        /// <summary>
        /// Per-item pricing inputs. parseObject reassigns these for every item, so a property
        /// missing from the current item becomes 0 instead of keeping the previous item's value.
        /// </summary>
        private float phEfficiency;
        private float elPrice;
        private float Hh; //Lower heating value of fuel in kJ/kg
        private float fuelPrice;
        private float disPrice;
        private float phCoolingEf;
        private float pHeating;
        private float PEL;
        /// <summary>
        /// Set by parse, either from the input strings or from getAverageParams, and then written
        /// back into itemL as text.
        /// </summary>
        private float AvgTemperature;
        private float AvgHumidity;

        //Accessors
        //string containing the parameters to be calculated
        public String inputJSON { get; set; }
        //string containing the calculation output
        public String outputJSON { get; set; }
        /// <summary>
        /// Deserialized form of inputJSON. parse overwrites its AverageTemp and AverageHumidity
        /// before re-serializing it.
        /// </summary>
        public ItemList itemL { get; set; }
        /// <summary>
        /// Left unset on success. parse sets it on a missing location or on an
        /// InvalidCastException, and outputJSON is not written when parse returns early.
        /// </summary>
        public string errorMsg { get; set; }
        /// <summary>
        /// Collects one JObject per recognised section during parse and is rebuilt at the start of
        /// every parse call.
        /// </summary>
        public JArray outputArray{get; set;}
        public String outputLocation { get; set;}
        /// <summary>
        /// Optional base folder for the "Locations" lookup. It is used only when the directory
        /// exists; otherwise the application base directory is used.
        /// </summary>
        public String locationPath { get; set; }
        /// <summary>
        /// Parse the JSON objects
        /// </summary>
        public void parse()
        {
            // Fixes the thread culture so that float.TryParse and ToString use a period as the
            // decimal separator. The culture stays set on the calling thread after parse returns.
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("en-gb");
            outputArray = new JArray();
            // The location check below needs itemL, so deserialization has to come first.
            itemL = JsonConvert.DeserializeObject<ItemList>(inputJSON);
            //Check if the location tag is present and reads in the respective weather norm.
            if (itemL.Location != null && itemL.Location != "")
            {
                // Only InvalidCastException is caught here. File or JSON errors of other types
                // propagate to the caller.
                try
                {
                    // Default search root. It is replaced only by a locationPath that exists on
                    // disk.
                    String path = AppDomain.CurrentDomain.BaseDirectory;
                    if (locationPath != null && locationPath != "")
                    {
                        if(Directory.Exists(locationPath))
                        {
                            path = locationPath;
                        }
                    }

                    
                    // The Location value is used as the file name inside the "Locations"
                    // subfolder. For example, base "C:\app\" and Location "Oslo.json" give
                    // "C:\app\Locations\Oslo.json".
                    String filename = Path.Combine(path, "Locations", itemL.Location);
                    
                    //Check if the file exists
                    if (File.Exists(filename))
                    {
                        // The file's weather norm is loaded even when custom averages follow, so
                        // the branch below can replace it or average it.
                        string file = File.ReadAllText(filename);

                        weather = JsonConvert.DeserializeObject<WeatherNorm>(file);

                        //Read the or create the average temperature and humidity for the calculation
                        // of humidification power and cooling power.
                        if(itemL.AverageTemp != "" && itemL.AverageHumidity != "")
                        {
                            // Both strings must parse. If either fails, the file's weather stays
                            // in use and no custom profile is built.
                            if( float.TryParse(itemL.AverageTemp, out AvgTemperature) 
                                && float.TryParse(itemL.AverageHumidity, out AvgHumidity)
                              )
                            {
                                //create weathernorm array of desired average parameters
                                WeatherNorm customWeather = new WeatherNorm();
                                // A flat profile: every hour of the year has the same temperature
                                // and humidity, so the section calculations see constant
                                // conditions.
                                customWeather.location = "Custom";
                                customWeather.temp = new float[12][][];
                                customWeather.humidity = new float[12][][];
                                for (int i = 0; i < 12; i++)
                                {
                                    // 2001 is not a leap year, so February gets 28 days and the
                                    // grid holds 365 days of 24 hours each, indexed as
                                    // [month][day][hour].
                                    customWeather.temp[i] = new float[DateTime.DaysInMonth(2001, i + 1)][];
                                    // The humidity grid copies the temperature grid's day count,
                                    // so both arrays share one shape.
                                    customWeather.humidity[i] = new float[customWeather.temp[i].Length][];
                                    for (int j = 0; j < customWeather.temp[i].Length; j++)
                                    {
                                        customWeather.temp[i][j] = new float[24];
                                        customWeather.humidity[i][j] = new float[24];
                                        for (int k = 0; k < 24; k++)
                                        {
                                            customWeather.temp[i][j][k] = AvgTemperature;
                                            customWeather.humidity[i][j][k] = AvgHumidity;
                                        }
                                    }
                                }
                                // The custom profile replaces the file profile for all sections
                                // calculated afterwards.
                                weather = customWeather;
                            }
                        }
                        else
                        {
                            // Reached when either average string is empty. Both averages are then
                            // computed from the file's hourly data, even if one of them was
                            // supplied.
                            getAverageParams(weather);
                        }


                        //Returns the average temp and humidity in the JSON for the calculation
                        itemL.AverageTemp = AvgTemperature.ToString();
                        // The values are written back as text formatted in the en-gb culture set
                        // above.
                        itemL.AverageHumidity = AvgHumidity.ToString();
                    }
                    else
                    {
                        errorMsg = "No Location found";
                        // Nothing has been added to outputArray and outputJSON is left untouched
                        // when returning here.
                        return;
                    }

                }
                catch (System.InvalidCastException e)
                {
                    errorMsg = e.ToString();
                    return;
                }
                //Save the JSON to the response output
                
                try
                {
                    // Re-serializes itemL so that inputJSON now carries the average temperature
                    // and humidity actually used.
                    inputJSON = JsonConvert.SerializeObject(itemL);
                }
                catch (System.InvalidCastException e)
                {
                    errorMsg = e.ToString();
                    return;
                }
            }
            else
            {
                // An absent or empty Location stops parse before any section is calculated.
                errorMsg = "No Location found";
                return;
            }
            //Parse each value from the list into its respective
            //object class.
            //Determine the type of the object and parse the data accordingly.
            try
            {
                // Items are processed in list order and each appends at most one entry to
                // outputArray. An unrecognised id adds nothing.
                foreach (dynamic item in itemL.items)
                {
                    parseObject(item);
                }
            }
            catch (System.InvalidCastException e)
            {
                // On a cast failure, the results of earlier items are kept and still serialized
                // below.
                errorMsg = e.ToString();
            }
            // Serializes the array, which may be empty if no item was recognised.
            outputJSON = outputArray.ToString();
        }
        /// <summary>
        /// Determines the average temperature and humidity for the weather data
        /// </summary>
        /// <param name="w">WeatherNorm</param>
        public void getAverageParams(WeatherNorm w)
        {
            // Running sums over every hour of the profile. hourCount becomes the divisor, so a
            // 365-day profile divides by 8760.
            float averageTemp = 0;
            float averageHumidity = 0;
            int hourCount = 0;
            for(int i = 0; i < 12; i++)
            {
                // The day count is taken per month, so a profile with a 29-day February is
                // averaged over 8784 hours.
                for(int j =0; j < weather.temp[i].Count(); j++)
                {
                    for(int k = 0; k < 24; k++)
                    {
                        hourCount++;
                        averageTemp += weather.temp[i][j][k];
                        averageHumidity += weather.humidity[i][j][k];
                    }
                }
            }
            // Arithmetic mean per hour. For example, a profile at 10 everywhere gives
            // AvgTemperature 10.
            AvgTemperature = averageTemp / hourCount;
            AvgHumidity = averageHumidity / hourCount;
        }
        
        public void LogMessageToFile(String msg)
        {
            // Relative path: the log is appended to a file in the process's current working
            // directory and created if absent.
            System.IO.StreamWriter sw = System.IO.File.AppendText("My Log File.txt");
            // The finally block closes the writer even if formatting or writing throws.
            try
            {
                // "{0:G}" is the general date/time pattern of the current thread culture, which is
                // en-gb after parse has run.
                string logLine = System.String.Format(
                    "{0:G}: {1}.", System.DateTime.Now, msg);
                sw.WriteLine(logLine);
            }
            finally
            {
                sw.Close();
            }
            
        }
        /// <summary>
        /// Replaces inputJSON with the file's text. parse must be called afterwards to produce
        /// output.
        /// </summary>
        public void load(String path)
        {
            inputJSON = System.IO.File.ReadAllText(path);
        }
        /// <summary>
        /// Writes outputJSON as produced by the last parse. Before any parse it is null.
        /// </summary>
        public void save(String path)
        {
            System.IO.File.WriteAllText(path, outputJSON);
        }
        
        /// <summary>
        /// Parses each JSON object and calculates each section.
        /// </summary>
        /// <param name="item"></param>
        private void parseObject(dynamic item)
        {
            // The id selects the section branch below and is compared case-insensitively.
            string name = item["id"];
            // -1 marks a missing section id. If the lookup or its conversion to int throws a
            // binder exception, the default stays.
            int _sectionid = -1;
            try
            {
                _sectionid = item["sectionid"];
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
            {
            }
            // Each missing pricing property defaults to 0 through checkForProperty, which keeps
            // the formulas below evaluable.
            this.phEfficiency = checkForProperty(item, "phEfficiency");
            this.elPrice = checkForProperty(item, "elPrice");
            this.Hh = checkForProperty(item, "Hh");
            this.fuelPrice = checkForProperty(item, "fuelPrice");
            this.disPrice = checkForProperty(item, "disPrice");
            phCoolingEf = checkForProperty(item, "phCoolingEf");
            PEL = checkForProperty(item, "PEL");
            if (item != null)
            {
                // "obj" holds the section's own parameters, which ToObject maps onto the matching
                // calculation class.
                JObject value = item["obj"];
                String period;

                switch (name.ToLower())
                {
                    // Pre-heating cost is the energy Qh times a price coefficient. No coil cost
                    // applies, so coil stays 0.
                    case "preheating":
                        String preCoilType = item["coilType"];
                        period = item["period"];
                        PreHeating heat = value.ToObject<PreHeating>();
                        heat.weather = this.weather;
                        // Calculate must run after weather is assigned, because the results read
                        // below depend on it.
                        heat.Calculate();
                        float coil = 0;
                        float _Price = 0;
                        // The default coefficient comes from the heating efficiency and
                        // electricity price. Any non-null coilType switches to the raw electricity
                        // price.
                        float priceCoeff = Prices.calcElectricityPriceCoeff(phEfficiency, elPrice);
                        if (preCoilType != null)
                            priceCoeff = elPrice;
                        // Example: Qh 1000 with coefficient 0.2 gives a price of 200.
                        _Price = coil + heat.Qh * priceCoeff;
                        JsonOutput jsonOut = new JsonOutput();
                        jsonOut.sectionid = _sectionid;
                        jsonOut.name = "PreHeating";
                        jsonOut.kW = heat.Qh;
                        jsonOut.price = _Price;
                        // Reflection checks that the result type declares the hourly array
                        // property before it is read.
                        if (heat.GetType().GetProperty("QhArray") != null)
                        {
                            jsonOut.priceArray = calcPriceArray(heat.QhArray, priceCoeff);
                            // A period other than "hour" replaces the hourly prices with period
                            // sums. priceArray is cleared so the output carries only one of the
                            // two.
                            if (period != null && period != "hour")
                            {
                                jsonOut.periodArray = calcPeriodSumArray(jsonOut.priceArray, period);
                                jsonOut.priceArray = null;
                            }
                        }
                        // FromObject copies the result into JSON and adds it in item order.
                        outputArray.Add(JObject.FromObject(jsonOut));
                        break;
                    // Heating cost is an optional coil circulation cost plus Qh times a
                    // coefficient chosen by the heat source.
                    case "heating":
                        String system_type = item["system"];
                        String heatCoilType = item["coilType"];
                        period = item["period"];
                        // Pump and coil inputs default to 0 when absent. They are used only for
                        // water coils.
                        float _pCirc = checkForProperty(item, "pCirc");
                        float _qvCoil = checkForProperty(item, "qvCoil");
                        float _pCoil = checkForProperty(item, "pCoil");
                        float _pDistr = checkForProperty(item, "pDistr");
                        float _nPump = checkForProperty(item, "nPump");
                        Heating _heat = value.ToObject<Heating>();
                        _heat.weather = weather;
                        _heat.Calculate();
                        coil = 0;
                        _Price = 0;
                        priceCoeff = 0;
                        // An unrecognised system leaves the coefficient at 0, so only a coil cost,
                        // if any, is priced.
                        switch (system_type.ToLower())
                        {
                            case "electric":
                                priceCoeff = Prices.calcElectricityPriceCoeff(phEfficiency, elPrice);
                                break;
                            case "fuelfired":
                                priceCoeff = Prices.calcFuelPriceCoeff(phEfficiency, Hh, fuelPrice);
                                break;
                            case "district":
                                priceCoeff = Prices.calcDisPriceCoeff(phEfficiency, disPrice);
                                break;
                        }
                        if (heatCoilType != null)
                        {
                            switch (heatCoilType.ToLower())
                            {
                                case "water":
                                    // A circulation power of 0 or less means none was supplied, so
                                    // it is derived from flow, pressures and pump efficiency.
                                    if (_pCirc <= 0)
                                        _pCirc = Prices.calcPCirc(_qvCoil, _pCoil, _pDistr, _nPump);
                                    // The circulation figure is combined with the sum of topD and
                                    // topN and then priced at the plain electricity price.
                                    coil = Prices.calcWaterCoilPrice(_pCirc, _heat.topD + _heat.topN) * elPrice;
                                    break;
                                case "steam":
                                    coil = 0;
                                    break;
                                case "electric":
                                    // An electric coil overrides the system coefficient with the
                                    // raw electricity price.
                                    priceCoeff = elPrice;
                                    break;
                            }
                        }
                        // Example: coil 50, Qh 1000 and coefficient 0.1 give 50 + 100 = 150.
                        _Price = coil + _heat.Qh * priceCoeff;
                        jsonOut = new JsonOutput();
                        jsonOut.sectionid = _sectionid;
                        jsonOut.name = "Heating";
                        jsonOut.kW = _heat.Qh;
                        jsonOut.price = _Price;
                        if( _heat.GetType().GetProperty("QhArray")!= null)
                        {
                            jsonOut.priceArray = calcPriceArray(_heat.QhArray, priceCoeff);
                            if (period != null && period != "hour")
                            {
                                jsonOut.periodArray = calcPeriodSumArray(jsonOut.priceArray, period);
                                jsonOut.priceArray = null;
                            }
                        }
                        outputArray.Add(JObject.FromObject(jsonOut));
                        break;
                    // Cooling is priced like heating, using the cooling efficiency phCoolingEf
                    // instead of phEfficiency.
                    case "cooling":
                        String coolSystem = item["system"];
                        period = item["period"];
                        String heatSystem = item["heatSystem"];
                        String coolCoilType = item["coilType"];
                        // Suffix 2 separates these from the heating branch's variables, which
                        // share the switch scope.
                        float _pCirc2 = checkForProperty(item, "pCirc"),
                        _qvCooling = checkForProperty(item, "qvCoil"),
                        _pCoil2 = checkForProperty(item, "pCoil"),
                        _pDistr2 = checkForProperty(item, "pDistr"),
                        _nPump2 = checkForProperty(item, "nPump");

                        Cooling _cool = value.ToObject<Cooling>();
                        _cool.weather = weather;
                        _cool.Calculate();
                        _Price = 0;
                        coil = 0;
                        priceCoeff = 0;
                        
                        float priceHCoeff = 0;
                        // The cooling calculation has already run, but any missing string here
                        // makes the method return without adding an output entry.
                        if (coolSystem == null || heatSystem == null || coolCoilType == null)
                            return;
                        switch (coolSystem.ToLower())
                        {
                            case "compression":
                                priceCoeff = Prices.calcElectricityPriceCoeff(phCoolingEf, elPrice);
                                break;
                            // Hot-water-driven cooling first prices the heat through heatSystem,
                            // then feeds that heat price into the district formula with the
                            // cooling efficiency.
                            case "hotwater":
                                priceHCoeff = calcHeatingPriceCoeff(heatSystem, phEfficiency, elPrice, Hh, fuelPrice, disPrice);
                                priceCoeff = Prices.calcDisPriceCoeff(phCoolingEf, priceHCoeff);
                                break;
                            case "direct":
                                priceCoeff = Prices.calcFuelPriceCoeff(phCoolingEf, Hh, fuelPrice);
                                break;
                            case "district":
                                priceCoeff = Prices.calcDisPriceCoeff(phCoolingEf, disPrice);
                                break;
                        }
                        switch (coolCoilType.ToLower())
                        {
                            case "water":
                                // Same circulation rule as heating: a non-positive pCirc is
                                // derived from the coil inputs.
                                if (_pCirc2 <= 0)
                                    _pCirc2 = Prices.calcPCirc(_qvCooling, _pCoil2, _pDistr2, _nPump2);
                                coil = Prices.calcWaterCoilPrice(_pCirc2, _cool.topD + _cool.topN) * elPrice;
                                break;
                            case "directexpansion":
                                coil = 0;
                                break;
                        }
                        // Qc replaces Qh here, so the cooling energy drives both the total and the
                        // hourly prices.
                        _Price = coil + _cool.Qc * priceCoeff;


                        jsonOut = new JsonOutput();
                        jsonOut.sectionid = _sectionid;
                        jsonOut.name = "Cooling";
                        jsonOut.kW = _cool.Qc;
                        jsonOut.price = _Price;
                        if (_cool.GetType().GetProperty("QcArray") != null)
                        {
                            jsonOut.priceArray = calcPriceArray(_cool.QcArray, priceCoeff);
                            if (period != null && period != "hour")
                            {
                                jsonOut.periodArray = calcPeriodSumArray(jsonOut.priceArray, period);
                                jsonOut.priceArray = null;

                            }
                        }
                        outputArray.Add(JObject.FromObject(jsonOut));
                        break;
                    // Humidification combines an electric auxiliary cost, held in coil, with the
                    // cost of the energy pMom, priced per system type.
                    case "humidification":
                        String humSystem = item["system"];
                        period = item["period"];
                        String lsType = item["lsType"];
                        String humHeatSystem = item["heatSystem"];
                        float _lsEf2 = checkForProperty(item, "lsEf"),
                        _qvHumidification = checkForProperty(item, "qvCoil"),
                        _pMan = checkForProperty(item, "pMan"),
                        _nPump3 = checkForProperty(item, "nPump"),
                        _pCirc3 = checkForProperty(item, "pCirc"),
                        _xoaMin = checkForProperty(item, "xoaMin");
                        Humidification _humi = value.ToObject<Humidification>();
                        _humi.weather = weather;
                        _humi.Calculate();
                        _Price = 0;
                        coil = 0;
                        // The electricity coefficient uses the heating efficiency and serves as a
                        // price input for several system types below.
                        float elPriceCoeff = Prices.calcElectricityPriceCoeff(phEfficiency, elPrice);
                        priceCoeff = 0;
                        float preHPrice = 0;
                        // An unrecognised system leaves the price and coefficient at 0, so the
                        // output reports pMom with zero cost.
                        switch (humSystem.ToLower())
                        {
                            case "lifesteam":
                                // Fuel-fired steam uses the steam efficiency lsEf. Every other
                                // steam type is priced through the district formula with the
                                // electricity coefficient as its price.
                                if (lsType.ToLower() == "fuelfired")
                                {
                                    _Price = Prices.calcFuelPrice(_humi.pMom, _lsEf2, Hh, fuelPrice);
                                    priceCoeff = Prices.calcFuelPriceCoeff(_lsEf2, Hh, fuelPrice);
                                }
                                else
                                {
                                    _Price = Prices.calcDisPrice(_humi.pMom, phEfficiency, elPriceCoeff);
                                    priceCoeff = Prices.calcDisPriceCoeff(phEfficiency, elPriceCoeff);
                                }
                                break;
                            case "electric":
                                // The electric element cost derived from pMom and PEL is added to
                                // the energy cost at the electricity coefficient.
                                coil = Prices.calcElCoils(_humi.pMom, PEL) * elPriceCoeff;
                                _Price = coil + _humi.pMom * elPriceCoeff;
                                priceCoeff = elPriceCoeff;
                                break;
                            case "gasfired":
                                _Price = Prices.calcFuelPrice(_humi.pMom, _lsEf2, Hh, fuelPrice);
                                priceCoeff = Prices.calcFuelPriceCoeff(_lsEf2, Hh, fuelPrice);
                                break;
                            case "compressedairnozzles":
                                // Nozzle and ultrasonic types pay electricity for their own
                                // device, while the energy pMom is priced through the heating
                                // system given in heatSystem.
                                coil = Prices.waterCompressedAirNozzles(_humi.pMom) * elPriceCoeff;
                                preHPrice = calcHeatingPriceCoeff(humHeatSystem, phEfficiency, elPrice, Hh, fuelPrice, disPrice);
                                _Price = coil + preHPrice * _humi.pMom;
                                priceCoeff = preHPrice;
                                break;
                            case "ultrasonic":
                                coil = Prices.calcUltraSonic(_humi.pMom) * elPriceCoeff;
                                preHPrice = calcHeatingPriceCoeff(humHeatSystem, phEfficiency, elPrice, Hh, fuelPrice, disPrice);
                                _Price = coil + preHPrice * _humi.pMom;
                                priceCoeff = preHPrice;
                                break;
                            case "highpressurenozzles":
                                coil = Prices.calcHighPressureNozzles(_humi.pMom) * elPriceCoeff;
                                preHPrice = calcHeatingPriceCoeff(humHeatSystem, phEfficiency, elPrice, Hh, fuelPrice, disPrice);
                                _Price = coil + preHPrice * _humi.pMom;
                                priceCoeff = preHPrice;
                                break;
                            case "airwasher":
                                // A non-positive pCirc is derived from flow, manifold pressure and
                                // pump efficiency.
                                if (_pCirc3 <= 0)
                                    _pCirc3 = Prices.calcPCircAirWasher(_qvHumidification, _pMan, _nPump3);
                                // The air washer cost uses pMomD, circulation, airflow, xsa and
                                // xoaMin, and is priced at the plain electricity price.
                                coil = Prices.calcAirWasher(_humi.pMomD, _pCirc3, _humi.qv, _humi.xsa, _xoaMin) * elPrice;
                                preHPrice = calcHeatingPriceCoeff(humHeatSystem, phEfficiency, elPrice, Hh, fuelPrice, disPrice);
                                _Price = coil + preHPrice * _humi.pMom;
                                priceCoeff = preHPrice;
                                break;
                        }
                        jsonOut = new JsonOutput();
                        jsonOut.sectionid = _sectionid;
                        jsonOut.name = "Humidification";
                        // The humidification power reported as kW is pMom, not the coil component.
                        jsonOut.kW = _humi.pMom;
                        jsonOut.price = _Price;
                        if (_humi.GetType().GetProperty("QHumArray") != null)
                        {
                            // Hourly prices use priceCoeff only, so the coil component appears in
                            // the total but not in the array.
                            jsonOut.priceArray = calcPriceArray(_humi.QHumArray, priceCoeff);
                            if (period != null && period != "hour")
                            {
                                jsonOut.periodArray = calcPeriodSumArray(jsonOut.priceArray, period);
                                jsonOut.priceArray = null;

                            }
                        }
                        outputArray.Add(JObject.FromObject(jsonOut));
                        break;
                    // Fans need no weather: the total power is priced directly at elPrice and no
                    // hourly or period array is produced.
                    case "fans":
                        Fan _fan = value.ToObject<Fan>();
                        _fan.CalcTotal();

                        jsonOut = new JsonOutput();
                        jsonOut.sectionid = _sectionid;
                        jsonOut.name = "Fans";
                        jsonOut.kW = _fan.kWTotal;
                        jsonOut.price = _fan.kWTotal * elPrice;
                        outputArray.Add(JObject.FromObject(jsonOut));
                        break;
                }

            }
        }
        /// <summary>
        /// Calculates the heating power coefficient of Price
        /// </summary>
        /// <returns>The heating price coefficient.</returns>
        /// <param name="system">Heating system type.</param>
        private float calcHeatingPriceCoeff(string system, float phEfficiency, float elPrice, float Hh, float fuelPrice, float disPrice)
        {
            // A null or unrecognised system gives a coefficient of 0, which prices the dependent
            // energy at nothing.
            float heatPriceCoeff = 0;
            if (system != null)
            {
                // The parameters shadow the fields of the same names, so callers decide which
                // values are used.
                switch (system.ToLower())
                {
                    case "electric":
                        heatPriceCoeff = Prices.calcElectricityPriceCoeff(phEfficiency, elPrice);
                        break;
                    case "fuelfired":
                        heatPriceCoeff = Prices.calcFuelPriceCoeff(phEfficiency, Hh, fuelPrice);
                        break;
                    case "district":
                        heatPriceCoeff = Prices.calcDisPriceCoeff(phEfficiency, disPrice);
                        break;
                }
            }
            return heatPriceCoeff;
        }

        /// <summary>
        /// Calculates and returns a float[][][] array of prices
        /// based on the power array parsed and the price coefficient
        /// </summary>
        /// <param name="kW"></param>
        /// <param name="coeff"></param>
        /// <returns></returns>
        public float[][][] calcPriceArray(float[][][] kW, float coeff)
        {
            // Keeps the jagged [month][day][hour] shape of the input. Example: kW 2.0 with
            // coefficient 0.15 gives 0.30 at that hour.
            float[][][] pricesArray = new float[kW.Count()][][];
            for (int i = 0; i < pricesArray.Count(); i++)
            {
                pricesArray[i] = new float[kW[i].Count()][];
                for(int j = 0; j < pricesArray[i].Count(); j++)
                {
                    pricesArray[i][j] = new float[kW[i][j].Count()];
                    for (int k = 0; k < pricesArray[i][j].Count(); k++)
                    {
                        pricesArray[i][j][k] = kW[i][j][k] * coeff;
                    }
                }
            }
            return pricesArray;
        }

        /////////////////////// Auxilliary functions for price calculations////////////////////////////////////
        /// <summary>
        /// Checks if a property exists in the object, if no, then it defualts to zero, if yes, parses it.
        /// </summary>
        /// <returns>value</returns>
        /// <param name="item">Item</param>
        /// <param name="name">Name.</param>
        private float checkForPropertyInt(dynamic item, String name)
        {
            // A missing property gives 0. A present value is converted to int through the dynamic
            // binder and then widened to float on return.
            int output = 0;
            if (item[name] != null)
                output = item[name];
            return output;
        }
        private float checkForProperty(dynamic item, String name)
        {
            // A missing property gives 0 through the null check. A present value is converted to
            // float through the dynamic binder.
            float output = 0;
            if (item[name] != null)
                output = item[name];
            return output;
        }

        /// <summary>
        /// Calculates the sum for every day, week, or month for any period given.
        /// </summary>
        /// <returns>float[] array of sums of values</returns>
        /// <param name="pricesArray"></param>
        /// <param name="period"></param>
        private float[] calcPeriodSumArray(float[][][] pricesArray, string period)
        {
            // An unrecognised period falls through the switch and returns this empty array.
            float[] periodSums = new float[0];
            int dayIndex = 0;
            switch ( period.ToLower() )
            {
                case "day":
                    // The February index, 1, decides leap years. A 29-day February gives 366 day
                    // slots instead of 365.
                    if (pricesArray[1].Count() > 28)
                        periodSums = new float[366];
                    else
                        periodSums = new float[365];
                    //Calculate the sum for each day 1-365
                    dayIndex = 0;
                    for (int i = 0; i < pricesArray.Count(); i++)
                    {
                        for (int j = 0; j < pricesArray[i].Count(); j++)
                        {
                            // Each daily sum is rounded to 2 decimals, and days fill the slots in
                            // calendar order.
                            periodSums[dayIndex] = (float)Math.Round(Statistics.calcDailySum(pricesArray[i][j]), 2);
                            dayIndex++;
                        }
                    }
                    break;
                case "week":
                    // 53 weeks of 7 days cover 371 days, more than any year. The loop therefore
                    // ends by returning once December is used up.
                    periodSums = new float[53];
                    dayIndex = 0;
                    int monthIndex = 0;
                    //Calculate for weeks 1-53
                    for (int i = 0; i < periodSums.Count(); i++)
                    {
                        periodSums[i] = 0;
                        for (int j = 0; j < 7; j++)
                        {
                            // The week total adds already rounded daily sums, so it can differ
                            // slightly from rounding the unrounded total.
                            periodSums[i] += (float)Math.Round(Statistics.calcDailySum(pricesArray[monthIndex][dayIndex]), 2);
                            dayIndex++;
                            // Moving to the next month resets the day index. In a 365-day year,
                            // week 53 gets only 31 December, because 52 weeks use 364 days.
                            if (dayIndex >= pricesArray[monthIndex].Count())
                            {
                                monthIndex++;
                                dayIndex = 0;
                                // Returning here leaves any later weeks at 0.
                                if (monthIndex > 11)
                                    return periodSums;
                            }
                        }
                    }
                    break;
                case "month":
                    periodSums = new float[12];
                    for(int i = 0; i < periodSums.Count(); i++)
                    {
                        // One rounded total for each of the 12 months, in calendar order.
                        periodSums[i] = (float)Math.Round(Statistics.calcMonthlySum(pricesArray[i]), 2);
                    }
                    break;
            }
            return periodSums;
        }
    }
}
