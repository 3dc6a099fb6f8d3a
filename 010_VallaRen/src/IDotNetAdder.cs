using System.Runtime.InteropServices;

namespace VallaRen
{
    /// <summary>
    /// The COM interface through which clients reach DotNetAdder.
    /// </summary>
    [ComVisible(true)]
    public interface IDotNetAdder
    {
        string Expr3(string param);
    }
}
