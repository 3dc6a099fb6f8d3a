using Microsoft.VisualBasic.ApplicationServices;

namespace RecuBox.My
{
    // The VB "My" piece the converted code reads: My.Application.Info (DirectoryPath, Version).
    internal static class MyProject
    {
        internal static readonly ApplicationBase Application = new ApplicationBase();
    }
}
