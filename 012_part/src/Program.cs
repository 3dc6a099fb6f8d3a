using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;

class Program
{
    private static string logFile;

    [STAThread]
    static void Main()
    {
        try
        {
            string exeFolder = AppDomain.CurrentDomain.BaseDirectory;

            logFile = Path.Combine(Path.GetTempPath(), "PLT_calc_log.txt");

            try { File.WriteAllText(logFile, ""); } catch { }

            Log("=== AVVIO ===");

            string dllPath = Path.Combine(exeFolder, "Files.dll", "PLT_Calc.dll");
            Log("DLL path: " + dllPath);

            if (!File.Exists(dllPath))
            {
                Log("DLL NON TROVATA");
                return;
            }

            if (!IsAdministrator())
            {
                Log("Non admin → rilancio elevato");
                RelaunchAsAdmin();
                return;
            }

            bool is64Bit = IsDll64Bit(dllPath);

            Log("DLL architettura: " + (is64Bit ? "64 bit" : "32 bit"));

            string regsvr32 = GetRegsvr32Path(is64Bit);

            Log("Uso regsvr32: " + regsvr32);

            RegisterDll(regsvr32, dllPath);

            Log("FINE OK");

        }
        catch (Exception ex)
        {
            Log("Errore generale: " + ex.Message);
        }
    }

    private static void Log(string message)
    {
        try
        {
            File.AppendAllText(
                logFile,
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + message + Environment.NewLine
            );
        }
        catch { }
    }

    private static bool IsAdministrator()
    {
        try
        {
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                WindowsPrincipal principal = new WindowsPrincipal(identity);

                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
        catch (Exception ex)
        {
            Log("Errore check admin: " + ex.Message);
            return false;
        }
    }

    private static void RelaunchAsAdmin()
    {
        try
        {
            ProcessStartInfo psi = new ProcessStartInfo();

            psi.FileName = Process.GetCurrentProcess().MainModule.FileName;
            psi.Verb = "runas";
            psi.UseShellExecute = true;
            psi.WindowStyle = ProcessWindowStyle.Hidden;

            Process.Start(psi);

            Log("Richiesta UAC inviata");
        }
        catch (Exception ex)
        {
            Log("UAC negato o errore: " + ex.Message);
        }
    }

    private static bool IsDll64Bit(string dllPath)
    {
        try
        {
            using (FileStream fs = new FileStream(dllPath, FileMode.Open, FileAccess.Read))
            using (BinaryReader br = new BinaryReader(fs))
            {
                fs.Seek(60, SeekOrigin.Begin);

                int peHeaderOffset = br.ReadInt32();

                fs.Seek(peHeaderOffset + 4, SeekOrigin.Begin);

                ushort machine = br.ReadUInt16();

                return machine == 0x8664;
            }
        }
        catch (Exception ex)
        {
            Log("Errore lettura architettura DLL: " + ex.Message);
            return false;
        }
    }

    private static string GetRegsvr32Path(bool is64BitDll)
    {
        try
        {
            if (is64BitDll)
            {
                return Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.System),
                    "regsvr32.exe"
                );
            }

            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Windows),
                "SysWOW64\\regsvr32.exe"
            );
        }
        catch (Exception ex)
        {
            Log("Errore path regsvr32: " + ex.Message);
            return "regsvr32.exe";
        }
    }

    private static void RegisterDll(string regsvr32, string dllPath)
    {
        try
        {
            ProcessStartInfo psi = new ProcessStartInfo();

            psi.FileName = regsvr32;
            psi.Arguments = "/s \"" + dllPath + "\"";
            psi.CreateNoWindow = true;
            psi.UseShellExecute = false;

            using (Process process = Process.Start(psi))
            {
                process.WaitForExit();

                Log("Exit code regsvr32: " + process.ExitCode.ToString());
            }
        }
        catch (Exception ex)
        {
            Log("Errore registrazione DLL: " + ex.Message);
        }
    }
}
