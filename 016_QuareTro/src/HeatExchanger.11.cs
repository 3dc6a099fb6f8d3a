namespace QuareTro
{
    public partial class HeatExchanger : ObservableObject
    {
    }
}
