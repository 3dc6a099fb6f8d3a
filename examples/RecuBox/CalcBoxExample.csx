// Calls RecuBox.CalcBox as its caller does: arrays in, arrays out. Inputs made for this example.
// Run from the repository root after the build:
//   csharp -r:017_RecuBox/bin/Debug/net48/RecuBox.dll examples/RecuBox/CalcBoxExample.csx
var box = new RecuBox.CalcBox();

// Plate selection: sInp = password, ForAdr, client path, log path, Kling key, caller tag; dInp[0] = 1 (plate).
string[] sInp = { "AB1-CD-EF", "1", "/tmp/", "0", "", "" };
double[] dInp = new double[100];
dInp[0] = 1; dInp[1] = 5000; dInp[2] = -5; dInp[3] = 80; dInp[7] = 5000; dInp[8] = 22; dInp[9] = 50;
dInp[14] = 250; dInp[16] = 60; dInp[21] = 2; dInp[23] = 1;
double[,] dOut = new double[1, 1];
string[,] sSigla = new string[1, 11];
int ret = box.CalcRecuInc(sInp, dInp, ref dOut, ref sSigla);
Console.WriteLine("CalcRecuInc: " + ret + (ret == 1001 ? " (customer password has no record)" : ""));

// Air flow (m3/h) through a 705 mm plate pack, 600 mm long, pitch code 8, for 100 and 200 Pa.
foreach (double dp in new double[] { 100, 200 })
    Console.WriteLine("TornaPortataUtile(DP " + dp + " Pa): " + box.TornaPortataUtile(2, 8, 600, 705, dp, 0) + " m3/h");

// Rotary wheel 1500 mm, 8000 m3/h, 250 Pa, 12 rpm, no purge.
double oacf = 0, eatr = 0;
Console.WriteLine("Calc_OACF_EATR: ret " + box.Calc_OACF_EATR(1500, 8000, 250, 12, 0, ref oacf, ref eatr) + ", OACF " + oacf.ToString("0.000") + ", EATR " + eatr.ToString("0.00") + " %");

// Price list of product codes, string matrix out.
string[,] calOut = null;
int n = box.CalcPrezzo_Multi(new[] { "B07M-0600-AL-I" }, "AB1-CD-EF", "/tmp/", new double[30], ref calOut);
Console.WriteLine("CalcPrezzo_Multi: code " + calOut[0, 0] + " -> result " + calOut[0, 4]);
