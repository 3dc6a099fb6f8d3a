using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

public class PartRunTests
{
    [Fact]
    public void Run_RegistersPltCalcWithRegsvr32StandIn_AndLogs()
    {
        string partDir = typeof(PartRunTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "PartOutDir").Value;
        string tmp = Path.Combine(Path.GetTempPath(), "part-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(tmp);
        var psi = new ProcessStartInfo("mono", "part.exe") { WorkingDirectory = partDir, UseShellExecute = false };
        psi.EnvironmentVariables["TMPDIR"] = tmp;   // the log goes to the temp folder

        using (var p = Process.Start(psi)) Assert.True(p.WaitForExit(60000));

        string log = File.ReadAllText(Path.Combine(tmp, "PLT_calc_log.txt"));
        Assert.Contains("DLL architettura: 32 bit", log);
        Assert.Contains("Uso regsvr32: SysWOW64\\regsvr32.exe", log);
        Assert.Contains("Exit code regsvr32: 0", log);
        Assert.Contains("FINE OK", log);
    }
}
