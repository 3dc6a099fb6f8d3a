using Microsoft.VisualBasic;
using Microsoft.CSharp;



namespace braretia.Eng.Renrorix
{
	internal class IDatasetELH
	{
		/// <summary>
		/// First field of the I-prefixed group, which runs through ISteps. Like every field here,
		/// it is a plain public field, so readers and writers reach it directly.
		/// </summary>
		public int IBMode;
		public double IBSea;
		public double IBPres;
		public double IV;
		public double IM;
		public double IRho;
		public double IT1;
		public double IF1;
		public double IT2;
		public double ICap;
		public string IFamily;
		public string IProduct;
		public double IDimW;
		public double IDimH;
		public int IFrameTp;
		public double IFrameT;
		public double IFrameB;
		public double IFrameS;
		public double IMFrameW;
		public double IMFrameH;
		public int IFrameMat;
		public int IBarMat;
		public int IShortL;
		public int ISupID;
		public int ICtrlType;
		public int IOptAC;
		public int IOptPS;
		public int IOptPTC;
		public int IOptTS;
		public int IOptB;
		public int IOptTFA;
		public int IOptRei;
		public int IOptHr;
		public int IGlTp;
		public string IGlPos;
		public int ISupTp;
		public int IIPClass;
		public int IConSide;
		public int ISteps;
		/// <summary>
		/// First field of the O-prefixed group, which runs to the end of the field list.
		/// </summary>
		public double OV;
		public double OM;
		public double ORho;
		public double OT1;
		public double OF1;
		public double OT2;
		public double OT2T;
		public double OF2;
		public double OF2T;
		public double OCap;
		public double OCapT;
		public double ODp;
		public double OVel;
		public double OTsur;
		public double ODimWint;
		public double ODimHint;
		public double ODimWext;
		public double ODimHext;
		public double ODimDext;
		public string ODimInfo;
		public double ODimCB;
		public int OFrameTp;
		public double OFrameT;
		public double OFrameB;
		public double OFrameS;
		public double OMFrameW;
		public double OMFrameH;
		public int OHSink;
		public int ONoElmA;
		public int ONoElmB;
		public int ONoElmC;
		public int ONoElmD;
		public int ONoElmE;
		public int ONoElmF;
		public int ONoElmG;
		public int ONoElmH;
		/// <summary>
		/// ONoElmA..ONoElmH and OCuElmA..OCuElmH are eight lettered pairs of separate fields, not
		/// arrays. Code that handles all of them must name each one.
		/// </summary>
		public int OCuElmA;
		public int OCuElmB;
		public int OCuElmC;
		public int OCuElmD;
		public int OCuElmE;
		public int OCuElmF;
		public int OCuElmG;
		public int OCuElmH;
		public int ORowsH;
		public int ORowsD;
		public string OOptTS;
		public string OPKey;
		public int OShortL;
		public int OSteps;
		/// <summary>
		/// OStepP1 to OStepP5 are five separate fields, so a step count held elsewhere cannot index
		/// into them.
		/// </summary>
		public double OStepP1;
		public double OStepP2;
		public double OStepP3;
		public double OStepP4;
		public double OStepP5;
		public int OStepStd;
		public string OFamily;
		public string OProduct;
		public double OPrice;
		public double OWeight;
		public string OVersion;
		public int OCalc;
		public string ORState;
		public int ORType;
		public string ORInfo;
		public string ORArgs;

		/// <summary>
		/// Numeric fields would start at zero even without these assignments. What the constructor
		/// adds is that every string field starts as "" rather than null, so string fields can be
		/// read without a null check.
		/// </summary>
		public IDatasetELH()
		{
			IBMode = 0;
			IBSea = 0.0;
			IBPres = 0.0;
			IV = 0.0;
			IM = 0.0;
			IRho = 0.0;
			IT1 = 0.0;
			IF1 = 0.0;
			IT2 = 0.0;
			ICap = 0.0;
			IFamily = "";
			IProduct = "";
			IDimW = 0.0;
			IDimH = 0.0;
			IFrameTp = 0;
			IFrameT = 0.0;
			IFrameB = 0.0;
			IFrameS = 0.0;
			IMFrameW = 0.0;
			IMFrameH = 0.0;
			IFrameMat = 0;
			IBarMat = 0;
			IShortL = 0;
			ISupID = 0;
			ICtrlType = 0;
			IOptAC = 0;
			IOptPS = 0;
			IOptPTC = 0;
			IOptTS = 0;
			IOptB = 0;
			IOptTFA = 0;
			IOptRei = 0;
			IOptHr = 0;
			IGlTp = 0;
			IGlPos = "";
			ISupTp = 0;
			IIPClass = 0;
			IConSide = 0;
			ISteps = 0;
			OV = 0.0;
			OM = 0.0;
			ORho = 0.0;
			OT1 = 0.0;
			OF1 = 0.0;
			OT2 = 0.0;
			OT2T = 0.0;
			OF2 = 0.0;
			OF2T = 0.0;
			OCap = 0.0;
			OCapT = 0.0;
			ODp = 0.0;
			OVel = 0.0;
			OTsur = 0.0;
			ODimWint = 0.0;
			ODimHint = 0.0;
			ODimWext = 0.0;
			ODimHext = 0.0;
			ODimDext = 0.0;
			ODimInfo = "";
			ODimCB = 0.0;
			OFrameTp = 0;
			OFrameT = 0.0;
			OFrameB = 0.0;
			OFrameS = 0.0;
			OMFrameW = 0.0;
			OMFrameH = 0.0;
			OHSink = 0;
			ONoElmA = 0;
			ONoElmB = 0;
			ONoElmC = 0;
			ONoElmD = 0;
			ONoElmE = 0;
			ONoElmF = 0;
			ONoElmG = 0;
			ONoElmH = 0;
			OCuElmA = 0;
			OCuElmB = 0;
			OCuElmC = 0;
			OCuElmD = 0;
			OCuElmE = 0;
			OCuElmF = 0;
			OCuElmG = 0;
			OCuElmH = 0;
			ORowsH = 0;
			ORowsD = 0;
			OOptTS = "";
			OPKey = "";
			OShortL = 0;
			OSteps = 0;
			OStepP1 = 0.0;
			OStepP2 = 0.0;
			OStepP3 = 0.0;
			OStepP4 = 0.0;
			OStepP5 = 0.0;
			OStepStd = 0;
			OFamily = "";
			OProduct = "";
			OPrice = 0.0;
			OWeight = 0.0;
			OVersion = "";
			OCalc = 0;
			ORState = "";
			ORType = 0;
			ORInfo = "";
			ORArgs = "";
		}
		
		/// <summary>
		/// MemberwiseClone makes a shallow copy. Every field is a value type or a string, and
		/// strings are immutable, so assigning a field on the copy leaves the original unchanged.
		/// </summary>
		public IDatasetELH Clone()
		{
			return (IDatasetELH)MemberwiseClone();
		}
	}
}
