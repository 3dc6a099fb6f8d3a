namespace QuareTro
{
    public partial class BaseCircuitSolver
    {
    }
}
