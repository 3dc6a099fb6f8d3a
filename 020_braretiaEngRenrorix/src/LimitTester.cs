/*
 * Checks a dataset against limits read from a parameter dictionary and reports each violation to
 * the shared Messages singleton instead of throwing. TestAirData checks the inputs, writes derived
 * density, volume flow, mass flow and velocity into the dataset, then range-checks them.
 * TestDimensions, TestFamily and TestOptions check duct size, product identity and option codes.
 * Every limit is a ';'-separated string fetched through Helper.GetParam with the Singleton's
 * Expert value, so one parameter set drives all checks, and callers read the collected messages
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace braretia.Eng.Renrorix
{
  internal class LimitTester
  {
    #region Methodes

    /// <summary>
    /// Works in two phases, input consistency with density range and then derived values with their
    /// limits, and returns false when the message container is non-empty after either phase;
    /// outputs are written only when phase one passed.
    /// </summary>
    public static bool TestAirData(ref IDatasetELH oData, Dictionary<string, object> oParam)
    {
      var aRange = new double[] { };
      var iExpert = Singleton.GetInstance().Expert;
      var oDataIn = oData;

      // Mass flow and volume flow are alternatives, so supplying both nonzero is rejected.
      if (oDataIn.IM != 0 & oDataIn.IV != 0)
      {
        Messages.GetInstance().Add("ER1003", "TESTAIR", "", "", (object)null);
      }

      // IBMode 1 requires an explicit density and IBMode 0 forbids one; each failing check only
      // adds a message, so all input errors are collected before the stop below.
      if (oDataIn.IBMode == 1 && oDataIn.IRho == 0)
      {
        Messages.GetInstance().Add("ER1004", "TESTAIR", "", "", (object)null);
      }

      if (oDataIn.IBMode == 0 && oDataIn.IRho != 0)
      {
        Messages.GetInstance().Add("ER1005", "TESTAIR", "", "", (object)null);
      }

      if (oDataIn.IBMode == 1)
      {
        // The range text must hold at least two numbers, lower bound at index 0 and upper bound at
        // index 1; fewer entries throw. The later ranges use the same layout.
        aRange = (double[])Helper.Str2Arr(Helper.GetParam(iExpert, "DensityRange", oParam).ToString(), "D", ";");
        if (oDataIn.IRho < aRange[0] | oDataIn.IRho > aRange[1])
        {
          Messages.GetInstance().Add("ER3003", "TESTAIR", "", "IRho", new object[] { "kg/m3", aRange[0], aRange[1] });
        }
      }

      // Counts every message in the shared container, including ones added before this call, so
      // earlier failures also stop the calculation here.
      if (Messages.GetInstance().Container.Count != 0)
      {
        return false;
      }

      if (oDataIn.IBMode == 0)
      {
        oDataIn.ORho = 1.2d; // 1,2 kg/m3 definition standard
      }
      else
      {
        oDataIn.ORho = oDataIn.IRho;
      }

      // A given volume flow takes precedence; otherwise it is derived from mass flow, both rounded
      // to whole units. Example: IM 1200, IV 0, mode 0 gives ORho 1.2 and OV = round(1200 / 1.2) =
      // 1000; IV 1000 instead gives OM 1200.
      if (oDataIn.IV != 0)
      {
        oDataIn.OV = oDataIn.IV;
        oDataIn.OM = Math.Round(oDataIn.OV * oDataIn.ORho, 0);
      }
      else
      {
        oDataIn.OM = oDataIn.IM;
        oDataIn.OV = Math.Round(oDataIn.OM / oDataIn.ORho, 0);
      }

      aRange = (double[])Helper.Str2Arr(Helper.GetParam(iExpert, "AirflowRange", oParam).ToString(), "D", ";");
      if (oDataIn.OV < aRange[0] | oDataIn.OV > aRange[1])
      {
        Messages.GetInstance().Add("ER3001", "TESTAIR2", "", "IV", new object[] { "m3/h", aRange[0], aRange[1] });
      }

      aRange = (double[])Helper.Str2Arr(Helper.GetParam(iExpert, "MassflowRange", oParam).ToString(), "D", ";");
      if (oDataIn.OM < aRange[0] | oDataIn.OM > aRange[1])
      {
        Messages.GetInstance().Add("ER3002", "TESTAIR2", "", "IM1w", new object[] {"kg/m3", aRange[0], aRange[1] });
      }

      aRange = (double[])Helper.Str2Arr(Helper.GetParam(iExpert, "VelocityLimit", oParam).ToString(), "D", ";");
      // Volume flow per second divided by the scaled cross-section, rounded to two decimals.
      // Example: OV 1000, IDimH 500, IDimW 400 gives 1000 / 3600 / 0.2 = 1.39.
      oDataIn.OVel = Math.Round(oDataIn.OV/3600/((oDataIn.IDimH * oDataIn.IDimW)*0.000001),2);
      // Limits are widened by 30% each way: a limit of 2;4 accepts velocities from 1.4 to 5.2.
      if (oDataIn.OVel < aRange[0] * 0.7d | oDataIn.OVel > aRange[1] * 1.3d)
      {
        Messages.GetInstance().Add("ER3014", "TESTAIR2", "", "OVel", new double[] { aRange[0], aRange[1] });
      }

      // This TempLimit range is used for both IT1 and IT2.
      aRange = (double[])Helper.Str2Arr(Helper.GetParam(iExpert, "TempLimit", oParam).ToString(), "D", ";");
      if (oDataIn.IT1 < aRange[0] | oDataIn.IT1 > aRange[1])
      {
        Messages.GetInstance().Add("ER3004", "TESTAIR2", "", "IT1", new object[] { "°C", aRange[0], aRange[1] });
      }

      // ICap is the only parameter, which allows IT2=0
      if (oDataIn.IT2 != 0 | oDataIn.ICap <= 0)
      {
        // Reached when IT2 is nonzero or ICap is zero or negative; IT2 must then lie within the
        // TempLimit range.
        if (oDataIn.IT2 < aRange[0] | oDataIn.IT2 > aRange[1])
        {
          Messages.GetInstance().Add("ER3004", "TESTAIR2", "", "IT2", new object[] { "°C", aRange[0], aRange[1] });
        }

        // IT2 must exceed IT1 by at least 0.5; IT1 20 with IT2 20.3 fails, and the message reports
        // 20.5 as the lower bound.
        if (oDataIn.IT2 < oDataIn.IT1 + 0.5d)
        {
          Messages.GetInstance().Add("ER3004", "TESTAIR2", "", "IT2", new object[] { "°C", oDataIn.IT1 + 0.5d, aRange[1] });
        }
      }

      // IF1 is accepted from 0 to 100 inclusive.
      if (!Information.IsNothing((object)oDataIn.IF1) && (oDataIn.IF1 < 0 | oDataIn.IF1 > 100))
      {
        Messages.GetInstance().Add("ER3005", "TESTAIR2", "", "IF1", aRange);
      }

      if (oDataIn.ICap != 0 && oDataIn.ICap < 0)
      {
        Messages.GetInstance().Add("ER3013", "TESTAIR2", "", "ICap", null);
      }

      // Any message from phase two, or from before, yields false even though the derived outputs
      // have already been written.
      if (Messages.GetInstance().Container.Count != 0)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Width and height each have their own limit string, parsed with Conversion.Val, which reads
    /// the leading number and gives 0 for non-numeric text. Out-of-range sizes add a message but
    /// still return true; only an exception, such as a limit list with fewer than two entries,
    /// returns false after adding ER9904 with the exception text, so callers must inspect the
    /// message container.
    /// </summary>
    public static bool TestDimensions(IDatasetELH oData, Dictionary<string, object> oParam)
    {
      try
      {
        var iExpert = Singleton.GetInstance().Expert;
        var arr = Helper.GetParam(iExpert, "DuctSizeLimitW", oParam).ToString().Split(';');
        var min = Conversion.Val(arr[0]);
        var max = Conversion.Val(arr[1]);
        if (oData.IDimW < min | oData.IDimW > max)
        {
          Messages.GetInstance().Add("E01001", "TESTDIM", "", "", new double[] { min, max});
        }
        arr = Helper.GetParam(iExpert, "DuctSizeLimitH", oParam).ToString().Split(';');
        min = Conversion.Val(arr[0]);
        max = Conversion.Val(arr[1]);
        if (oData.IDimH < min | oData.IDimH > max)
        {
          Messages.GetInstance().Add("E01002", "TESTDIM", "", "", new double[] { min, max });
        }
        return true;
      }
      catch (Exception ex)
      {
        Exception se = ex;
        Messages.GetInstance().Add("ER9904", "SYSTEM", "", "", (object)se.Message);
        return false;
      }
    }

    public static bool TestFamily(IDatasetELH oData, Dictionary<string, object> oParam)
    {
      // The family is upper-cased and compared binary to ELH; the method returns at the first
      // failure.
      if (Operators.CompareString(oData.IFamily.ToUpperInvariant(), "ELH", false) != 0)
      {
        Messages.GetInstance().Add("ER0007", "TESTFAMILY", "", "", (object)null);
        return false;
      }
      var aProd = Helper.GetParam(Singleton.GetInstance().Expert, "ChkProdKey", oParam).ToString().Split(';');
      // Only check if product exists in List of valid product keys.
      if (!aProd.Contains(oData.IProduct.ToUpperInvariant()))
      {
        Messages.GetInstance().Add("ER0019", "TESTPRODUCT", "", "", (object)null);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Runs every check without stopping, adding ER0012 with the field name for each value missing
    /// from its allowed list, then checks option combinations against the controller type; returns
    /// false if any check failed.
    /// </summary>
    public static bool TestOptions(IDatasetELH oData, Dictionary<string, object> oParam)
    {
      var myresult = true;
      var oDataIn = oData;

      // The frame type list is per product: its key is ChkFrameTP_ followed by IProduct as given,
      // not upper-cased.
      if (!CheckMe(oDataIn.IFrameTp, "ChkFrameTP_" + oDataIn.IProduct, oParam)) // Checks against list of allowed Frame 'IFrameTp'
      {
        Messages.GetInstance().Add("ER0012", "TESTOPT", "", "", (object)new string[] { "IFrameTp" });
        myresult = false;
      }

      if (!CheckMe(oDataIn.IFrameMat, "ChkFrameMat", oParam)) // Checks against list of allowed Frame Mat 'IFrameMat'
      {
        Messages.GetInstance().Add("ER0012", "TESTOPT", "", "", (object)new string[] { "IFrameMat" });
        myresult = false;
      }

      if (!CheckMe(oDataIn.ISupID, "ChkSupply", oParam)) // Checks against list of allowed Supply 'ISupID'
      {
        Messages.GetInstance().Add("ER0012", "TESTOPT", "", "", (object)new string[] { "ISupID" });
        myresult = false;
      }

      if (!CheckMe(oDataIn.IBarMat, "ChkBarMat", oParam)) // Checks against list of allowed Control Bar Mat 'IBarMat'
      {
        Messages.GetInstance().Add("ER0012", "TESTOPT", "", "", (object)new string[] { "IBarMat" });
        myresult = false;
      }

      if (!CheckMe(oDataIn.ICtrlType, "ChkController", oParam)) // Checks against list of allowed Controllers 'ICtrlType'
      {
        Messages.GetInstance().Add("ER0012", "TESTOPT", "", "", (object)new string[] { "ICtrlType" });
        myresult = false;
      }

      if (!CheckMe(oDataIn.IIPClass, "ChkIPClass", oParam)) // Checks against list of allowed IP classes 'IIPClass'
      {
        Messages.GetInstance().Add("ER0012", "TESTOPT", "", "", (object)new string[] { "IIPClass" });
        myresult = false;
      }

      if (!CheckMe(oDataIn.IBarMat, "ChkBarMat", oParam))
      {
        Messages.GetInstance().Add("ER0012", "TESTOPT", "", "", (object)new string[] { "IBarMat" });
        myresult = false;
      }

      if (!CheckMe(oDataIn.IGlTp, "ChkGlandTP", oParam))
      {
        Messages.GetInstance().Add("ER0012", "TESTOPT", "", "", (object)new string[] { "IGlTp" });
        myresult = false;
      }

      if (!CheckMe(oDataIn.IGlPos, "ChkGlandPos", oParam))
      {
        Messages.GetInstance().Add("ER0012", "TESTOPT", "", "", (object)new string[] { "IGlPos" });
        myresult = false;
      }

      if (!CheckMe(oDataIn.IConSide, "ChkConSide", oParam))
      {
        Messages.GetInstance().Add("ER0012", "TESTOPT", "", "", (object)new string[] { "IConSide" });
        myresult = false;
      }

      if (!CheckMe(oDataIn.IOptTS, "ChkTempSens", oParam))
      {
        Messages.GetInstance().Add("ER0012", "TESTOPT", "", "", (object)new string[] { "IOptTS" });
        myresult = false;
      }

      // Several yes/no options share the ChkYesNo list.
      if (!CheckMe(oDataIn.IOptTFA, "ChkYesNo", oParam))
      {
        Messages.GetInstance().Add("ER0012", "TESTOPT", "", "", (object)new string[] { "IOptTFA" });
        myresult = false;
      }

      if (!CheckMe(oDataIn.IOptRei, "ChkOptRei", oParam)) // Checks against list of allowed Other Reheater: 'IOptRei'
      {
        Messages.GetInstance().Add("ER0012", "TESTOPT", "", "", (object)new string[] { "IOptRei" });
        myresult = false;
      }

      if (!CheckMe(oDataIn.IOptPS, "ChkYesNo", oParam))
      {
        Messages.GetInstance().Add("ER0012", "TESTOPT", "", "", (object)new string[] { "IOptPS" });
        myresult = false;
      }

      if (!CheckMe(oDataIn.IOptHr, "ChkOptHr", oParam))
      {
        Messages.GetInstance().Add("ER0012", "TESTOPT", "", "", (object)new string[] { "IOptHr" });
        myresult = false;
      }

      if (!CheckMe(oDataIn.IOptB, "ChkYesNo", oParam))
      {
        Messages.GetInstance().Add("ER0012", "TESTOPT", "", "", (object)new string[] { "IOptB" });
        myresult = false;
      }

      if (!CheckMe(oDataIn.IOptAC, "ChkYesNo", oParam)) // Checks against list of allowed Air Cap Service: 'IOptAC'
      {
        Messages.GetInstance().Add("ER0012", "TESTOPT", "", "", (object)new string[] { "IOptAC" });
        myresult = false;
      }

      if (!CheckMe(oDataIn.IOptPTC, "ChkYesNo", oParam)) // Checks against list of allowed 'PTC module' mounted: 'IOptPTC'
      {
        Messages.GetInstance().Add("ER0012", "TESTOPT", "", "", (object)new string[] { "IOptPTC"});
        myresult = false;
      }

      // IMFrameW and IMFrameH are checked against the same product-keyed list.
      if (!CheckMe(oDataIn.IMFrameW, "ChkMFrame_" + oDataIn.IProduct, oParam))
      {
        Messages.GetInstance().Add("ER0012", "TESTOPT", "", "", (object)new string[] { "IMFrameW" });
        myresult = false;
      }

      if (!CheckMe(oDataIn.IMFrameH, "ChkMFrame_" + oDataIn.IProduct, oParam))
      {
        Messages.GetInstance().Add("ER0012", "TESTOPT", "", "", (object)new string[] { "IMFrameH" });
        myresult = false;
      }

      if (!CheckMe(oDataIn.ISteps, "ChkSteps", oParam))
      {
        Messages.GetInstance().Add("ER0012", "TESTOPT", "", "", (object)new string[] { "ISteps" });
        myresult = false;
      }

      // A PTC module requires a controller type other than 0 and rules out TFA.
      if (oDataIn.IOptPTC != 0)
      {
        if (oDataIn.ICtrlType == 0)
        {
          Messages.GetInstance().Add("ER0031", "TESTOPT", "", "", (object)new string[] { "IOptPTC" });
          myresult = false;
        }
        if (oDataIn.IOptTFA != 0)
        {
          Messages.GetInstance().Add("ER0030", "TESTOPT", "", "", (object)new string[] { "IOptPTC", "IOptTFA" });
          myresult = false;
        }
      }

      // TFA requires controller type 1, while IOptB and ISteps each require controller type 0.
      if (oDataIn.IOptTFA != 0 && oDataIn.ICtrlType != 1)
      {
        Messages.GetInstance().Add("ER0029", "TESTOPT", "", "", (object)new string[] { "IOptTFA" });
        myresult = false;
      }

      if (oDataIn.IOptB != 0 && oDataIn.ICtrlType != 0)
      {
        Messages.GetInstance().Add("ER0027", "TESTOPT", "", "", (object)new string[] { "IOptB" });
        myresult = false;
      }

      // IP class 2 is allowed only with controller type 2.
      if (oDataIn.ICtrlType != 2 && oDataIn.IIPClass == 2)
      {
        Messages.GetInstance().Add("ER0032", "TESTOPT", "", "", (object)new string[] { "IOptTFA", "IOptPTC" });
        myresult = false;
      }

      if (oDataIn.ISteps != 0 && oDataIn.ICtrlType != 0)
      {
        Messages.GetInstance().Add("ER0028", "TESTOPT", "", "", (object)new string[] { "ISteps" });
        myresult = false;
      }

      return myresult;
    }

    /// <summary>
    ///     Prüft, ob der Eintrag oValue im Dictionary-Eintrag sKey vorhanden ist
    /// </summary>
    /// <param name="oValue">Options-ID z.B. "E" oder wie in oParam angegeben</param>
    /// <param name="sKey">Schlüssel z.B. "Cat" oder wie in oParam angegeben</param>
    /// <param name="oParam">
    ///     Dictionary-Objekts mit dem aus App.Config gelesenem SET<paramref name="oParam"></paramref> von
    ///     Parametern
    /// </param>
    /// <returns></returns>
    /// <remarks></remarks>
    private static bool CheckMe(object oValue, string sKey, Dictionary<string, object> oParam)
    {
      // Value and entries are compared as exact, case-sensitive strings after splitting on ';':
      // integer 2 becomes "2" and matches "0;1;2" but not "0; 1; 2".
      return Helper.GetParam(Singleton.GetInstance().Expert, sKey, oParam).ToString().Split(';').Contains(oValue.ToString());
    }

    #endregion
  }
}
