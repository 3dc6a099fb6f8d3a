using RecuBox;
using Xunit;

public class SiglaTests
{
    // Plate unit B 07, group Italy, AL, range N, pitch M, one module: the B07 "Z" mark and the empty side panel's double space.
    // Two units with a BF bypass: each unit's bypass and side panel come off the length, which is split per unit, and " X2" follows.
    [Theory]
    [InlineData(600, 1, 0, 0, 0, "BI AL 07 N 0600 M 1Z  SC")]
    [InlineData(1000, 2, 11, 100, 20, "BI AL 07 N 0380 M 1Z  SC X2")]
    public void PlateCode(double lTot, int nApp, int codByPass, double lb, double fia, string expected)
    {
        string s = ModSigla.TornaSiglaRecuperatore(0, 1, 0, 2, 1, 1, 7, 0, lTot, 2, 1, nApp, 0, 0, 0, "", 0, 0, 0, 0, codByPass, lb, 0, 0, 0, 0, 0, fia, 0, 0);
        Assert.Equal(expected, s);
    }

    // Rotary wheel 1500 mm with frame; without frame the code stops after the frame type; two wheels get "2 x ".
    [Theory]
    [InlineData(1, 1, "RI AL 1500 E 1 VR K 1600-1600 V10  ")]
    [InlineData(0, 1, "RI AL 1500 E 1 VN")]
    [InlineData(1, 2, "2 x RI AL 1500 E 1 VR K 1600-1600 V10  ")]
    public void RotaryCode(int kTel, int numRecu, string expected)
    {
        int settori = 0;
        string s = ModSiglaRota.TornaSiglaRota(1, 1, 1500, 2, kTel, 1, 0, 1, 1600, 1600, 1, 1, 1, 0, 0, 0, numRecu, 0, 0, ref settori);
        Assert.Equal(expected, s);
    }

    // Casing part with no drive letter: the height starts at the first character.
    [Fact]
    public void RotaryCasingWithoutDrive()
    {
        int kDrive = 0, posiz = 0;
        double h = 0, l = 0;
        string opz = "";
        Assert.True(ModCalcPrice.TornoValoriMot_Casing("1600-1600V10", ref kDrive, ref h, ref l, ref posiz, ref opz));
        Assert.Equal(1600, h);
        Assert.Equal(1600, l);
    }
}
