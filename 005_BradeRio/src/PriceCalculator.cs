/*
 * Estimates a coil's selling price from its geometry, material weights, collector part prices and
 * per-user price multipliers, all read through Handler.DatabaseManager, which opens the connection
 * on demand. Login loads the multipliers from PriceMultipliers and sets loggedin. setKnownData
 * copies the model's dimensions and codes into fields. calculatePrice then loads part prices from
 * KainosKolektoriai and works out fitting, solder, copper, aluminium, bend, labour and frame
 * figures. It sums these into a cost, a cost with overhead and a sale price. It returns 0 unless a
 * login succeeded and the update check allows pricing. calculateOutterMass reuses the copper
 * weight left by the last calculatePrice call.
 */
using System;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;

namespace BradeRio
{
    public class PriceCalculator
    {
        /// <summary>
        /// Gives access to DatabaseManager for queries and to ModelHandler for the selected coil.
        /// </summary>
        private Handler Handler;
        /// <summary>
        /// Inner length, outer length and inner height are divided by 1000 wherever they enter an
        /// area or length formula.
        /// </summary>
        public double vidIlgis;
        public double VidIsorinisIlgis;
        public double vidAukstis;
        /// <summary>
        /// Copied from finpitchx10 and divided by 10 before use; for example 25 means a pitch of
        /// 2.5.
        /// </summary>
        public double tarpelis;
        /// <summary>
        /// Flow cycle count; a value of 1 triggers the single-cycle branches for fittings and
        /// blinds.
        /// </summary>
        public Int32 ratai;
        public Int32 eiles;
        public Int32 vamzdEileje;
        /// <summary>
        /// Pipe size string such as "DN15", "DN20" or "DN80"; used as the KainosKolektoriai lookup
        /// key and in the DN branches.
        /// </summary>
        public String dn;
        public double plate_weight2;
        public string collectorType;
        /// <summary>
        /// Holds a T4, T2 or T0 code that chooses the brass fitting and tee pieces.
        /// </summary>
        public string CollectorConnectionType;


        public string nuorinimas;
        public string koletorius;
        public double vidPlotis;

        /// <summary>
        /// Default multipliers; a successful login overwrites each of them from PriceMultipliers.
        /// </summary>
        public double varioKainosKonst = 12.08;
        public double tepalasKonst = 3.98;
        public double aliuminioKainosKonst = 4;
        public double aliuminioKainosKonst12 = 2.49;
        public double alkuniuKainosKonst = 0.29;
        public double tepalasKonst2 = 4.68;
        public double darboUzmokstisKonst = 10;
        /// <summary>
        /// NUORINIMO KAINOS
        /// </summary>
        public double cinkas = 12.05;
        /// <summary>
        /// Frame metal price used when frameMaterialID is 1; cinkas is used for every other ID.
        /// </summary>
        public double alucinkas = 15.6;
        /// <summary>
        /// Accessory prices returned by getAccessoryValues for codes "1", "2" and "3".
        /// </summary>
        public double imovaKonst = 1.78;
        public double rankinisKonst = 2.45;
        public double automatinisKonst = 12.41;

        /// <summary>
        /// Kincai
        /// </summary>
        public double bendraSavikainaKonst = 16;
        /// <summary>
        /// Percentage added as overhead on part of the cost.
        /// </summary>
        public double bendraSuPridetinesKonst = 12;
        /// <summary>
        /// Percentage added on top of the cost with overhead to give the sale price.
        /// </summary>
        public double pardavimoKainaKonst = 7;


        /// <summary>
        /// Name and price pairs filled by GetCollectorValues2 from the rows whose Types matches
        /// each part.
        /// </summary>
        public string AtvamzdisName;
        public double AtvamzdisPrice;

        public string VarinisVamzdelisName;
        public double VarinisVamzdelisPrice;

        public string JungtisZalvarineName;
        public double JungtisZalvarinePrice;

        public string JungtisZalvarineT10Name;
        public double JungtisZalvarineT10Price;

        public string AkleName;
        public double AklePrice;

        public string AkleSuSkyleName;
        public double AkleSuSkylePrice;

        public string VamzdisTName;
        public double VamzdisTPrice;

        public string SujungimasName;
        public double SujungimasPrice;

        public string LydmetalisName;
        public double LydmetalisPrice;

        /// <summary>
        /// Connection price copied for the current calculation and multiplied into SujungimasSK.
        /// </summary>
        public double SujungimasPriceX;

        /// <summary>
        /// Bolt and washer taken from rows whose DN is the literal 'DN'; they are added only for T4
        /// collectors.
        /// </summary>
        public string VarztasTname;
        public double VarztasTprice;

        public string PoverzleTname;
        public double PoverzleTprice;
        /// <summary>
        /// Copper weight from the last calculatePrice call; calculateOutterMass adds it twice.
        /// </summary>
        public double varinioVamzdKG;

        /// <summary>
        /// Multiplies metres of tube to give varinioVamzdKG; Lv is extra length added to each tube.
        /// </summary>
        public double mVamzdelis = 0.138;

        public double Lv = 0.027;

        public decimal varioKaina;
        public decimal tepalasKaina;

        public double aliuminioPloksteKG;
        public decimal aliominioKaina;

        public double alkuniuKiekisVNT;
        public decimal alkuniuKaina;

        public decimal tepalasKaina2;

        public double darboLaikasMin;
        public decimal darboUzmokestis;

        /// <summary>
        /// Per-coil totals for each collector part, summed into bendraSavikaina.
        /// </summary>
        public double VarinisVamzdelisSK;
        public double VamzdisTPriceSK;
        public double SujungimasSK;
        public double AtvamzdisPriceSK;
        public double JungtisZalvarinePriceSK;
        public double AklePriceSK;
        public double LydmetalisSK;

        /// <summary>
        /// Names of the parts picked in the current calculation, such as the T10 fitting for T2.
        /// </summary>
        public string VarinisVamzdelisNameX;
        public string AtvamzdisNameX;
        public string JungtisZalvarineNameX;
        public string AkleNameX;
        public string VamzdisTNameX;
        public string SujungimasNameX;
        public string LydmetalisNameX;

        public decimal bendraSavikaina;
        public decimal bendraSuPridetines;
        public decimal pardavimoKaina;
        public double prieduKaina;

        public decimal korpusoKaina;
        /// <summary>
        /// Price of one "KampasPrisuk80x80" piece; eight of them are added to the frame when the
        /// outer length is over 900.
        /// </summary>
        public double kainosKampai;

        /// <summary>
        /// Set only by a matching PriceMultipliers row; while false, calculatePrice returns 0.
        /// </summary>
        bool loggedin = false;
        public PriceCalculator(Handler handler)
        {
            this.Handler = handler;
        }

        /// <summary>
        /// ATNAUJINTI KAINOS
        /// </summary>

        public void setKainosIkainiaiFromDatabaseWH(String passwrd, String username)
        {
            if (Handler.DatabaseManager.sql_conn == null)
            {
                Handler.DatabaseManager.connectToDatabasePassword();
            }

            SQLiteCommand countCommand = new SQLiteCommand("SELECT Count(*) FROM 'PriceMultipliers' WHERE UserCode == @userCode AND Username == @username LIMIT '1';", Handler.DatabaseManager.sql_conn);
            // A null argument is bound as an empty string.
            countCommand.Parameters.AddWithValue("@userCode", passwrd ?? "");
            countCommand.Parameters.AddWithValue("@username", username ?? "");
            if (Convert.ToInt32(countCommand.ExecuteScalar()) == 0)
            {
                loggedin = false;              
                return;
            }
            SQLiteCommand selectCommand = new SQLiteCommand("SELECT * FROM 'PriceMultipliers' WHERE UserCode == @userCode AND Username == @username LIMIT '1';", Handler.DatabaseManager.sql_conn);
            selectCommand.Parameters.AddWithValue("@userCode", passwrd ?? "");
            selectCommand.Parameters.AddWithValue("@username", username ?? "");
            SQLiteDataReader dbCommand = selectCommand.ExecuteReader();

            // FieldCount counts columns, not rows; LIMIT 1 means the loop body runs at most once.
            if (dbCommand.FieldCount > 0)
            {
                while (dbCommand.Read())
                {
                    varioKainosKonst = Convert.ToDouble(dbCommand["VarioIkainis"].ToString());
                    tepalasKonst = Convert.ToDouble(dbCommand["VarioTepaloIkainis"].ToString());
                    aliuminioKainosKonst = Convert.ToDouble(dbCommand["AliuminioIkainis"].ToString());
                    aliuminioKainosKonst12 = Convert.ToDouble(dbCommand["AliuminioIkainis2"].ToString());
                    alkuniuKainosKonst = Convert.ToDouble(dbCommand["AlkuniuIkainis"].ToString());
                    tepalasKonst2 = Convert.ToDouble(dbCommand["AlkuniuTepaloIkainis"].ToString());
                    darboUzmokstisKonst = Convert.ToDouble(dbCommand["DarboUzmokescioValandIkainis"].ToString());
                    bendraSavikainaKonst = Convert.ToDouble(dbCommand["BendrosSavikainosIkainis"].ToString());
                    bendraSuPridetinesKonst = Convert.ToDouble(dbCommand["PridetinesVertesIkainis"].ToString());
                    pardavimoKainaKonst = Convert.ToDouble(dbCommand["PardavimoKainosIkainis"].ToString());

                    cinkas =  Convert.ToDouble(dbCommand["cinkas"].ToString());
                    alucinkas = Convert.ToDouble(dbCommand["alucinkas"].ToString());
                    imovaKonst = Convert.ToDouble(dbCommand["imova"].ToString());
                    rankinisKonst =Convert.ToDouble( dbCommand["rankinis"].ToString());
                    automatinisKonst = Convert.ToDouble(dbCommand["automatinis"].ToString());                   
                    loggedin = true;

                }

            }
        }

        /// <summary>
        /// Fetches one row by Types and stores its Price in kainosKampai. With no row, kainosKampai
        /// keeps its previous value.
        /// </summary>
        public void GetCollectorValuesPrice(string Types)
        {
            // A copy of the culture's format with '.' as the decimal separator, so text prices
            // like "2.45" parse the same on any machine.
            NumberFormatInfo nfi = (NumberFormatInfo)CultureInfo.InstalledUICulture.NumberFormat.Clone();
            nfi.NumberDecimalSeparator = ".";

            if (Handler.DatabaseManager.sql_conn == null)
            {
                Handler.DatabaseManager.connectToDatabasePassword();
            }


            SQLiteCommand selectCommand = new SQLiteCommand("select * from  KainosKolektoriai where Types == @types LIMIT '1';", Handler.DatabaseManager.sql_conn);
            selectCommand.Parameters.AddWithValue("@types", Types ?? "");
            SQLiteDataReader dbCommand = selectCommand.ExecuteReader();

            if (dbCommand.FieldCount > 0)
            {
                while (dbCommand.Read())
                {
                    kainosKampai = Convert.ToDouble(dbCommand["Price"],nfi);

                }
            }



        }

        /// <summary>
        /// Resets the main part names and prices, then fills them from every KainosKolektoriai row
        /// for DNx. Lydmetalis, VarztasT and PoverzleT are not reset, so they keep earlier values
        /// when no matching row exists.
        /// </summary>
        public void GetCollectorValues2(string DNx, string Typesx)
        {
            NumberFormatInfo nfi = (NumberFormatInfo)CultureInfo.InstalledUICulture.NumberFormat.Clone();
            nfi.NumberDecimalSeparator = ".";

            if (Handler.DatabaseManager.sql_conn == null)
            {
                Handler.DatabaseManager.connectToDatabasePassword();
            }

            AtvamzdisName = "";
            AtvamzdisPrice = 0;

            VarinisVamzdelisName = "";
            VarinisVamzdelisPrice = 0;

            JungtisZalvarineName = "";
            JungtisZalvarinePrice = 0;

            JungtisZalvarineT10Name = "";
            JungtisZalvarineT10Price = 0;

            AkleName = "";
            AklePrice = 0;

            VamzdisTName = "";
            VamzdisTPrice = 0;

            SujungimasName = "";
            SujungimasPrice = 0;

            AkleSuSkyleName = "";
            AkleSuSkylePrice = 0;

            SQLiteCommand selectCommand = new SQLiteCommand("select * from  KainosKolektoriai where DN == @dn;", Handler.DatabaseManager.sql_conn);
            selectCommand.Parameters.AddWithValue("@dn", DNx ?? "");
            SQLiteDataReader dbCommand = selectCommand.ExecuteReader();

            if (dbCommand.FieldCount > 0)
            {
                while (dbCommand.Read())
                {

                    // Each row's Types selects which pair to fill, and rows with other Types are
                    // skipped. If several rows share a Types, the last row read wins. A NULL Name
                    // or Price leaves the reset value.
                    switch (dbCommand["Types"].ToString())
                    {
                        case "VarinisVamzdelis":
                            if (!(dbCommand["Name"] is DBNull))
                            {
                                VarinisVamzdelisName = dbCommand["Name"].ToString();
                            }
                            if (!(dbCommand["Price"] is DBNull))
                            {
                                VarinisVamzdelisPrice = Convert.ToDouble(dbCommand["Price"].ToString(), nfi);
                            }
                            break;

                        case "Atvamzdis":
                            if (!(dbCommand["Name"] is DBNull))
                            {
                                AtvamzdisName = dbCommand["Name"].ToString();
                            }
                            if (!(dbCommand["Price"] is DBNull))
                            {
                                AtvamzdisPrice = Convert.ToDouble(dbCommand["Price"], nfi);
                            }
                            break;

                        case "JungtisZalvarine":
                            if (!(dbCommand["Name"] is DBNull))
                            {
                                JungtisZalvarineName = dbCommand["Name"].ToString();
                            }
                            if (!(dbCommand["Price"] is DBNull))
                            {
                                JungtisZalvarinePrice = Convert.ToDouble(dbCommand["Price"], nfi);
                            }
                            break;
                        case "JungtisZalvarineT10":
                            if (!(dbCommand["Name"] is DBNull))
                            {
                                JungtisZalvarineT10Name = dbCommand["Name"].ToString();
                            }
                            if (!(dbCommand["Price"] is DBNull))
                            {
                                JungtisZalvarineT10Price = Convert.ToDouble(dbCommand["Price"], nfi);
                            }
                            break;
                        case "Akle":
                            if (!(dbCommand["Name"] is DBNull))
                            {
                                AkleName = dbCommand["Name"].ToString();
                            }
                            if (!(dbCommand["Price"] is DBNull))
                            {
                                AklePrice = Convert.ToDouble(dbCommand["Price"], nfi);
                            }
                            break;
                        case "AkleSuSkyle":
                            if (!(dbCommand["Name"] is DBNull))
                            {
                                AkleSuSkyleName = dbCommand["Name"].ToString();
                            }
                            if (!(dbCommand["Price"] is DBNull))
                            {
                                AkleSuSkylePrice = Convert.ToDouble(dbCommand["Price"], nfi);
                            }
                            break;
                        case "VamzdisT":
                            if (!(dbCommand["Name"] is DBNull))
                            {
                                VamzdisTName = dbCommand["Name"].ToString();
                            }
                            if (!(dbCommand["Price"] is DBNull))
                            {
                                VamzdisTPrice = Convert.ToDouble(dbCommand["Price"], nfi);
                            }
                            break;
                        case "Sujungimas":
                            if (!(dbCommand["Name"] is DBNull))
                            {
                                SujungimasName = dbCommand["Name"].ToString();
                            }
                            if (!(dbCommand["Price"] is DBNull))
                            {
                                SujungimasPrice = Convert.ToDouble(dbCommand["Price"], nfi);
                            }
                            break;
                        case "Lydmetalis":

                            if (!(dbCommand["Name"] is DBNull))
                            {
                                LydmetalisName = dbCommand["Name"].ToString();
                            }
                            if (!(dbCommand["Price"] is DBNull))
                            {
                                LydmetalisPrice = Convert.ToDouble(dbCommand["Price"], nfi);
                            }
                            break;
                    }

                }
            }
            // A second query for hardware stored under the literal DN value 'DN', which is the
            // same for every pipe size.
            SQLiteDataReader dbCommandX = new SQLiteCommand("select * from  KainosKolektoriai where DN == 'DN';", Handler.DatabaseManager.sql_conn).ExecuteReader();

            if (dbCommandX.FieldCount > 0)
            {
                while (dbCommandX.Read())
                {

                    switch (dbCommandX["Types"].ToString())
                    {
                        case "VarztasT":
                            if (!(dbCommandX["Name"] is DBNull))
                            {
                                VarztasTname = dbCommandX["Name"].ToString();
                            }
                            if (!(dbCommandX["Price"] is DBNull))
                            {
                                VarztasTprice = Convert.ToDouble(dbCommandX["Price"], nfi);
                            }
                            break;

                        case "PoverzleT":
                            if (!(dbCommandX["Name"] is DBNull))
                            {
                                PoverzleTname = dbCommandX["Name"].ToString();
                            }
                            if (!(dbCommandX["Price"] is DBNull))
                            {
                                PoverzleTprice = Convert.ToDouble(dbCommandX["Price"], nfi);
                            }
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Maps codes "1" to "3" to the sleeve, manual and automatic prices and stores the result
        /// in prieduKaina. Any other code returns 0 and leaves prieduKaina as it is, although
        /// setKnownData then assigns that 0.
        /// </summary>
        public double getAccessoryValues(string nuorConnection)
        {
            switch (nuorConnection)
            {
                case "1":
                    prieduKaina = imovaKonst;
                    return imovaKonst;

                case "2":
                    prieduKaina = rankinisKonst;
                    return rankinisKonst;

                case "3":
                    prieduKaina = automatinisKonst;
                    return automatinisKonst;

                default:
                    return 0;
            }
        }

        public void Logout()
        {
            loggedin = false;
        }

        /// <summary>
        /// Passes the password first, because setKainosIkainiaiFromDatabaseWH takes the code before
        /// the username.
        /// </summary>
        public void Login(String name, String psw)
        {
            setKainosIkainiaiFromDatabaseWH(psw, name);
        }

        /// <summary>
        /// Must run before calculatePrice, which reads only these fields plus its own arguments.
        /// </summary>
        public void setKnownData(WHModelParts modelparts, double inner_length, double outer_length, double inner_height)
        {
            prieduKaina = getAccessoryValues(modelparts.nuorcon);
            vidIlgis = inner_length;
            VidIsorinisIlgis = outer_length;
            vidAukstis = inner_height;
            eiles = modelparts.rows;
            vamzdEileje = modelparts.tubes;
            tarpelis = modelparts.finpitchx10;
            ratai = modelparts.flowcycles;
            dn = modelparts.dn;
            collectorType = modelparts.coilType;
            CollectorConnectionType = modelparts.collectorType;
           
           vidPlotis = modelparts.width;
        }

        public decimal calculatePrice(double plate_thickness, int frameMaterialID, double total_tubes, double plate_weight)
        {
            AtvamzdisPrice = 1;
            VarinisVamzdelisPrice = 1;
            JungtisZalvarinePrice = 1;
            AklePrice = 1;
            VamzdisTPrice = 1;
            SujungimasPrice = 1;

            // Loads part prices for the current dn; this overwrites the assignments above with the
            // stored values, or with 0 or "".
            GetCollectorValues2(dn, "");


            GetCollectorValuesPrice("KampasPrisuk80x80");

            AtvamzdisNameX = AtvamzdisName;
            var AtvamzdisPriceToUse = AtvamzdisPrice;
            VarinisVamzdelisNameX = VarinisVamzdelisName;
            var VarinisVamzdelisPriceToUse = VarinisVamzdelisPrice;
            JungtisZalvarineNameX = "";
            var JungtisZalvarinePriceToUse = 0.0;
            // T4 and T0 use the standard brass fitting and T2 uses the T10 variant. Any other code
            // leaves the name empty and the price 0.
            switch (CollectorConnectionType)
            {
                case "T4":
                case "T0":
                    JungtisZalvarineNameX = JungtisZalvarineName;
                    JungtisZalvarinePriceToUse = JungtisZalvarinePrice;
                    break;
                case "T2":
                    JungtisZalvarineNameX = JungtisZalvarineT10Name;
                    JungtisZalvarinePriceToUse = JungtisZalvarineT10Price;
                    break;
            }
            var AklePriceToUse = AklePrice;
            VamzdisTNameX = VamzdisTName;
            var VamzdisTPriceToUse = VamzdisTPrice;
            SujungimasNameX = SujungimasName;
            SujungimasPriceX = SujungimasPrice;
            LydmetalisNameX = LydmetalisName;
            var LydmetalisPriceToUse = LydmetalisPrice;

            VamzdisTPriceSK = 0;

            // Calculate VamzdisTPriceSK based on the switch case
            switch (CollectorConnectionType)
            {
                // T4 needs two sets of tee pipe, bolt and washer; for example prices 5, 0.2 and
                // 0.1 give (5.3)*2 = 10.6. Codes not listed keep the 0 set just above.
                case "T4":
                    VamzdisTPriceSK = (VamzdisTPriceToUse + VarztasTprice + PoverzleTprice) * 2;
                    break;
                case "T0":
                case "T2":
                    VamzdisTPriceSK = 0; // Set to 0 if not T4
                    break;
            }


            // With a single flow cycle, no tee pieces are priced at all, whatever the collector
            // code.
            if (ratai == 1)
            {
                VamzdisTPriceSK = 0; 
            }



            // Two connections per flow cycle; for example ratai 3 at a price of 4 gives 3*2*4 =
            // 24.
            if (dn == "DN15" && ratai == 1)
            {
                SujungimasSK = SujungimasPriceX * 2;
            }
            else
            {


                SujungimasSK = ratai * 2 * SujungimasPriceX;

            }

            // DN80 takes a fixed amount of solder. Other sizes scale with ratai; for example ratai
            // 4 at a price of 50 gives 0.003*4*1.1*50 = 0.66.
            if (dn == "DN80") {

                LydmetalisSK = LydmetalisPriceToUse * 0.33; // 0.33kg / 1 sujungimas  yra is dokuimento kai kas gaminiai turi nuo 6-2 sujungimai

            }
            else
            {
                LydmetalisSK = 0.003 * ratai * 1.1 * LydmetalisPriceToUse; // 3 gramai x ratai x 1.1 nes reikalinga vienam

            }
            AtvamzdisPriceSK = AtvamzdisPriceToUse * 2;
            JungtisZalvarinePriceSK = JungtisZalvarinePriceToUse * 2;
            // DN15 and DN20 with one cycle use two blinds with a hole and a fixed copper tube cost
            // of 0.368. Every other case uses four plain blinds and prices copper tube by inner
            // height; for example price 10 and height 600 give 10*0.6*2 = 12.
            if (dn == "DN15" || dn == "DN20")
            {
                if (ratai == 1)
                {
                    AkleNameX = AkleSuSkyleName;
                    AklePriceToUse = AkleSuSkylePrice;
                    AklePriceSK = AklePriceToUse * 2;
                    VarinisVamzdelisSK = 0.368;
                }
                else
                {
                    AkleNameX = AkleName;
                    AklePriceToUse = AklePrice;
                    AklePriceSK = AklePriceToUse * 2 * 2;
                    VarinisVamzdelisSK = VarinisVamzdelisPriceToUse * (vidAukstis/1000) * 2;
                }
            }
            else {
                AkleNameX = AkleName;
                AklePriceToUse = AklePrice;
                AklePriceSK = AklePriceToUse * 2 * 2;
                VarinisVamzdelisSK = VarinisVamzdelisPriceToUse * (vidAukstis / 1000) * 2;


            }


            // Tube length in metres plus Lv, times weight per metre, tube count and a 3%
            // allowance. For example length 1000 and 40 tubes give 0.138*1.027*40*1.03 ≈ 5.84 kg.
            varinioVamzdKG = mVamzdelis * (vidIlgis / 1000 + Lv) * total_tubes * 1.03;

            if (plate_thickness >= 0.0002)
            {
                // Adds 10% to the given plate weight.
                aliuminioPloksteKG = plate_weight * 1.1;
            }
            else
            {
                aliuminioPloksteKG = plate_weight * 1.10;
            }
            // Pricing is allowed by default; once Updates.updatechecks is non-zero,
            // Updates.allowPriceCalculation decides.
            Boolean calculatePrice = true;
            if (Updates.updatechecks != 0) {

                calculatePrice = Updates.allowPriceCalculation;
            }
            if (loggedin && calculatePrice)
            {
                varioKaina = (decimal)varinioVamzdKG * (decimal)varioKainosKonst;
                tepalasKaina = (decimal)tepalasKonst * 0.0146m * (decimal)varinioVamzdKG * 2;

                // Plates at least 0.0002 thick use aliuminioKainosKonst; thinner plates use
                // aliuminioKainosKonst12.
                if (plate_thickness >= 0.0002)
                {
                    aliominioKaina = (decimal)aliuminioPloksteKG * (decimal)aliuminioKainosKonst;
                }
                else
                {
                    aliominioKaina = (decimal)aliuminioPloksteKG * (decimal)aliuminioKainosKonst12;
                }

                // Integer arithmetic with a clamp at zero below; for example 20 tubes, 3 rows and
                // 2 cycles give 19*3/2 = 28, and 28 - 2 = 26 bends.
                alkuniuKiekisVNT = ((vamzdEileje - 1) * eiles / 2) - ratai;

                if (alkuniuKiekisVNT < 0)
                {
                    alkuniuKiekisVNT = 0;
                }

                alkuniuKaina = (decimal)alkuniuKiekisVNT * (decimal)alkuniuKainosKonst;

                tepalasKaina2 = (decimal)tepalasKonst2 * 0.042m * (decimal)aliuminioPloksteKG;



                // Fin count along the length; for example 1000 with tarpelis 25 gives 400. A zero
                // tarpelis gives an infinite value, and the decimal conversion below then throws.
                var darboTurrininku = (vidIlgis / (tarpelis / 10));

                // Integer division; for example 22 tubes give 22/4 = 5, and 5*3 = 15.
                var reikalingaPeleipu = ((vamzdEileje) / 4) * 3;
                // For example 3 rows, 20 tubes and 400 fins: 60*400/8 = 3000, then *5/60 = 250,
                // then *1.5 = 375 minutes.
                var PleitimoDarboLaikas = ((eiles * vamzdEileje) * darboTurrininku / 8) * 5 / 60 * 1.5;



                // The 2d keeps the division in floating point, so 21 tubes give 10.5, not 10.
                var surinkimoDarboLaikas = (vamzdEileje / 2d);
                var eiliavimoLaikas = (vamzdEileje * eiles * 7.5);



                // Total minutes are converted to hours and multiplied by the hourly rate; for
                // example 375+10+450+15 = 850 minutes at a rate of 10 gives about 141.67.
                darboLaikasMin = PleitimoDarboLaikas + surinkimoDarboLaikas + eiliavimoLaikas + reikalingaPeleipu;
                darboUzmokestis = (decimal)darboLaikasMin / 60 * (decimal)darboUzmokstisKonst;

                decimal reinforce = 0;

                // Outer lengths over 900 get eight corner pieces as reinforcement.
                if (VidIsorinisIlgis > 900)
                {
                    reinforce = (decimal)(8 * kainosKampai);

                }

                // Two length-by-width panels plus two width-by-height panels in m², times 1.3 and
                // the metal price. For example 1000, 500 and 600 give (1 + 0.6)*1.3*12.05 ≈ 25.06
                // for zinc.
                if (frameMaterialID == 1)
                {
                    korpusoKaina = (((decimal)(VidIsorinisIlgis / 1000 * (vidPlotis / 1000) * 2) + (decimal)(vidPlotis / 1000 * (vidAukstis / 1000) * 2)) * (decimal)(1.3 * alucinkas)) + reinforce;
                }
                else
                {
                    korpusoKaina = (((decimal)(VidIsorinisIlgis / 1000 * (vidPlotis / 1000) * 2) + (decimal)(vidPlotis / 1000 * (vidAukstis / 1000) * 2)) * (decimal)(1.3 * cinkas)) + reinforce;
                }

                // Cost is the sum of materials, both greases, bends, frame, every collector part
                // total, the accessory and the solder.
                bendraSavikaina = varioKaina + tepalasKaina + aliominioKaina + alkuniuKaina + tepalasKaina2 + korpusoKaina + ((decimal)VarinisVamzdelisSK + (decimal)AtvamzdisPriceSK + (decimal)JungtisZalvarinePriceSK + (decimal)AklePriceSK + (decimal)VamzdisTPriceSK + (decimal)SujungimasSK) + (decimal)prieduKaina + (decimal)LydmetalisSK;

                // Overhead is a percentage of copper, aluminium, bends, both greases, frame and
                // accessory only; for example a base of 500 at 12 gives 60.
                decimal bendraSuPridetinesKainosVertė = ((((varioKaina + aliominioKaina + alkuniuKaina + tepalasKaina2 + korpusoKaina + (decimal)prieduKaina) + tepalasKaina) / 100) * (decimal)bendraSuPridetinesKonst);

                bendraSuPridetines = bendraSavikaina + bendraSuPridetinesKainosVertė;

                // Adds the sale percentage; for example 1000 at 7 gives 1070.
                pardavimoKaina = (bendraSuPridetines / 100) * (decimal)pardavimoKainaKonst + bendraSuPridetines;



                return pardavimoKaina;
            }
            else
            {
                // Blocked or logged-out calls still update the part totals and weights, but they
                // return 0.
                return 0;
            }
        }

        /// <summary>
        /// Uses the selected coil's width and pipe length, not vidPlotis. The .0 divisors keep the
        /// int arguments from being divided as integers. It sums, in m², two side plates (width +15
        /// and +83), the pipe area and two end plates.
        /// </summary>
        public double calculateOutterPlateArea(int length, int height)
        {
            double width = Handler.ModelHandler.GetCurrentlySelectedCoil().width;
            double pipe_length = Handler.ModelHandler.GetCurrentlySelectedCoil().pipelength;

            double sideplate_area = ((height / 1000.0)) * (width + 15) / 1000;
            double sideplate_area2 = ((height / 1000.0)) * (width + 83) / 1000;

            double pipe_area = (pipe_length / 1000) * (width / 1000);
            double endplate_area = (length / 1000.0) * (width + 15) / 1000 * 2;

            return sideplate_area + sideplate_area2 + pipe_area + endplate_area;
        }

        /// <summary>
        /// Plate area times 12, plus the copper weight twice, rounded up. Before any calculatePrice
        /// call, varinioVamzdKG is 0.
        /// </summary>
        public double calculateOutterMass(int length, int height)
        {
            return Math.Ceiling(calculateOutterPlateArea(length, height) * 12 + varinioVamzdKG + varinioVamzdKG);
        }
    }
}
