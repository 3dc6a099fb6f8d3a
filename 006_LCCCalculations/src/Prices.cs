/*
 * Static cost formulas for heating and humidification options. Each one turns a power or flow into
 * a cost by dividing by an efficiency given in percent or by multiplying by a fixed factor. Each
 * Coeff method returns the factor its counterpart multiplies kW by, so a cost method's result
 * equals its coefficient times kW.
 */
namespace LCC_Calculations
{
    public static class Prices
    {
        public static float calcElectricityPrice(float kW, float phElectricity, float electricityPrice)
        {
            float price;
            // Efficiency is given in percent, so a price of 0.10 at 95 gives 0.10/0.95 ≈ 0.105 per
            // kW. An efficiency of 0 divides by zero and yields infinity.
            price = electricityPrice / (phElectricity / 100); //Olutiesähkön hinta / lämmityksen kokonaishyötysuhde
            price = price * kW; //kerroin * lämmitystarve (Ph)
            return price; //Tuloksena saadaan kuukausittainen käyttökustannus, huom. ei lämmön ostokustannusta
        }

        public static float calcWaterCoilPrice(float pCirc, float top)
        {
            // For example, pCirc 2000 and top 4000 give 2000/1000*0.5*4000 = 4000.
            return pCirc / 1000.0f * 0.5f * top;
        }

        public static float calcPCirc(float qv, float pCoil, float pDistr, float nP)
        {
            // For example, qv 2, pCoil 10, pDistr 30 and nP 50 give 2*50/0.5 = 200.
            return qv * (2 * pCoil + pDistr) / (nP / 100);
        }
        
        public static float calcDisPrice(float kW, float nsh, float Edis)
        {
            float price;
            price = Edis / (nsh / 100);
            price = price * kW;
            return price;
        }

        public static float calcFuelPrice(float kW, float nsh, float Hh, float Ef)
        {
            float price;
            //Ef joule per sekunti muutettavaksi joule per tunti
            price = Ef * 3600 / (nsh / 100 * Hh); //Tehostuskerroin
            price = price * kW;
            return price;
        }

        public static float calcHighPressureNozzles(float kW)
        {
            return kW * 0.02f;
        }

        public static float waterCompressedAirNozzles(float kW)
        {
            return kW * 0.1f;
        }

        public static float calcElCoils(float kW, float PEL)
        {
            return kW * (PEL / 100);
        }

        public static float calcUltraSonic(float kW)
        {
            return 0.075f*kW;
        }

        public static float calcPCircAirWasher(float qv, float pman, float np)
        {
            return qv * pman / (np / 100);
        }

        public static float calcAirWasher(float Qhum, float pCirc, float qv, float xsa, float xoa)
        {
            float Xdiff;
            // If xsa equals xoa, Xdiff is zero and the float division below gives infinity or NaN
            // instead of throwing.
            Xdiff = 2500 * (xsa - xoa) * qv * 1.2f;
            float Nhum;
            Nhum = Qhum / Xdiff; 
            return pCirc / 1000 * Nhum;
        }

        public static float calcElectricityPriceCoeff(float phElectricity, float electricityPrice)
        {
            float price;
            price = electricityPrice / (phElectricity / 100); //Olutiesähkön hinta / lämmityksen kokonaishyötysuhde
            return price;
        }

        public static float calcDisPriceCoeff(float nsh, float Edis)
        {
            float price;
            price = Edis / (nsh / 100);
            return price;
        }

        public static float calcFuelPriceCoeff(float nsh, float Hh, float Ef)
        {
            float price;
            //Ef joule per sekunti muutettavaksi joule per tunti
            price = Ef * 3600 / (nsh / 100 * Hh); //Tehostuskerroin
            return price;
        }

        public static float calcHighPressureNozzlesCoeff()
        {
            return 0.02f;
        }

        public static float waterCompressedAirNozzlesCoeff()
        {
            return 0.1f;
        }

        public static float calcElCoilsCoeff(float PEL)
        {
            return PEL / 100;
        }

        public static float ultraSonicCoeff()
        {
            return 0.075f;
        }
    }
} 
