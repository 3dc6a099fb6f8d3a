/*
 * Groups result values as public string fields that all start empty, with error text and an error
 * code kept beside the sign, weight, price, efficiency and outlet figures.
 */
namespace DalneMex
{
  internal class ZALRIROOutput
  {
    public string Sign = "";
    public string PedCategory = "";
    public string Weight = "";
    public string Price = "";
    public string TotalPrice = "";
    public string Efficiency = "";
    public string ErpEfficiency = "";
    public string FinsCapacity = "";
    public string FinsOutletTemp = "";
    public string TubesOutletTemp = "";
    public string WrapperVer = "";
    public string CriticalError = "";
    public string CriticalCode = "";
  }
}
