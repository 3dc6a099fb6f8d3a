using System;
using System.IO;
using RecuBox;
using Xunit;

public class CalcBoxTests
{
    // The password check stays in force: an empty client folder holds no ClieData25.dat record.
    static string EmptyClientDir()
    {
        string d = Path.Combine(Path.GetTempPath(), "recubox-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(d);
        return d;
    }

    [Theory]
    [InlineData(1)]   // plate units (the plate engine is created before the check)
    [InlineData(2)]   // rotary wheels
    public void CalcRecuInc_PasswordWithoutRecord_Answers1001(int pltRota)
    {
        string[] sInp = { "AB1-CD-EF", "1", EmptyClientDir(), "0", "", "" };
        var dInp = new double[100];
        dInp[0] = pltRota; dInp[1] = 5000; dInp[2] = -5; dInp[3] = 80; dInp[7] = 5000; dInp[8] = 22; dInp[9] = 50; dInp[14] = 250;
        var dOut = new double[1, 1];
        var sSigla = new string[1, 11];

        Assert.Equal(1001, new CalcBox().CalcRecuInc(sInp, dInp, ref dOut, ref sSigla));
    }

    [Fact]
    public void CalcPrezzo_PasswordWithoutRecord_IsRefused()
    {
        string sclie = null, sValuta = null, sOut = null; int nValuta = 0; double dPrice = -1;
        int ret = new CalcBox().CalcPrezzo("AB1-CD-EF", EmptyClientDir(), "B07M-0600-AL-I", new double[30], ref sclie, ref sValuta, ref nValuta, ref dPrice, ref sOut);

        Assert.Equal(2, ret);          // CalcPrezzo's own answer for a refused password
        Assert.Equal(0.0, dPrice);
    }

    [Fact]
    public void TornaPortataUtile_FollowsTargetPressureDrop()
    {
        var box = new CalcBox();
        double q100 = box.TornaPortataUtile(2, 8, 600, 705, 100, 0);
        double q200 = box.TornaPortataUtile(2, 8, 600, 705, 200, 0);

        Assert.True(q100 > 0);
        Assert.True(q200 > q100);
        // Series 10 stops after the first engine call: the starting flow comes back.
        Assert.Equal(5000.0, box.TornaPortataUtile(10, 8, 600, 705, 200, 0));
    }

    [Fact]
    public void Calc_OACF_EATR_FollowsPressureDifference()
    {
        var box = new CalcBox();
        double oacf250 = 0, eatr250 = 0, oacf500 = 0, eatr500 = 0;

        Assert.Equal(0, box.Calc_OACF_EATR(1500, 8000, 250, 12, 0, ref oacf250, ref eatr250));
        box.Calc_OACF_EATR(1500, 8000, 500, 12, 0, ref oacf500, ref eatr500);

        Assert.True(oacf250 > 1.0);
        Assert.True(oacf500 > oacf250);
        Assert.True(eatr250 > 0);
    }

    [Fact]
    public void NewSwissGroupConvertsAtTheSwissFrancRate()
    {
        // Group 19 is priced in currency code 16, the same currency as group 6's code 6.
        Assert.Equal(ModRota_Calc.CambioDallEuro(6), ModRota_Calc.CambioDallEuro(19));
    }
}
