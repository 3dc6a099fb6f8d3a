/*
 * Dispatches JSON commands to engine helpers and to a lazily created calculation worker.
 * ExecuteCommand parses the request, refuses every command except STARTUP until the started flag
 * is set, and routes by CMD. Calc fills a fresh dataset from the request and hands it to the
 * worker's late-bound Calculate. It then reports either a result count or every result as a JSON
 * array. ReadResult later returns one stored result by 1-based Index, so CALCULATE has to run
 * first or it answers ER0015.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.CSharp;


using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace braretia.Eng.Renrorix
{
	public class RenrorixEngine
	{
		/// <summary>
		/// Passed by reference to EngineHelper.Startup, which decides whether it becomes true.
		/// </summary>
		private bool mbStarted;
		/// <summary>
		/// Null until the first CALCULATE succeeds in starting a worker. Results stay in it between
		/// calls, which is what lets READRESULT return them afterwards.
		/// </summary>
		private WorkerELH moELHWorker;

		public RenrorixEngine()
		{
			mbStarted = false;
			moELHWorker = null;
		}

		public string ExecuteCommand(ref string sRequestData)
		{
			string sReturn = default;
			string sResult = "No valid command";
			// JObject.Parse sits outside any try block, so malformed request text throws out of
			// ExecuteCommand instead of returning a state string.
			JObject oRequest = JObject.Parse(sRequestData);
			string sCommand = Conversions.ToString(JsonHelper.GetJValue(oRequest["CMD"], ""));
			// The gate compares case-insensitively, but the switch matches exact case. For
			// example, "startup" passes the gate, matches no case and returns "No valid command".
			if ((Operators.CompareString(sCommand, "STARTUP", true) != 0) & !mbStarted)
			{
				sReturn = JsonHelper.SetRSTate("ER9101", 1, "");
				return sReturn;
			}

			// Any command not listed keeps the initial "No valid command" text.
			switch (sCommand ?? "")
			{
				case "GETVERSION":
					{
						sResult = EngineHelper.GetVersion(Helper.pVERSION);
						break;
					}

				case "STARTUP":
					{
						sResult = EngineHelper.Startup(oRequest, ref mbStarted);
						break;
					}

				case "SHUTDOWN":
					{
						sResult = EngineHelper.Shutdown();
						break;
					}

				case "GETFIELDS":
					{
						sResult = EngineHelper.GetFields(oRequest, mbStarted);
						break;
					}

				case "CALCULATE":
					{
						sResult = Calc("ELH", oRequest);
						break;
					}

				case "READRESULT":
					{
						sResult = ReadResult("ELH", oRequest);
						break;
					}

				case "CLEARCACHE":
					{
						sResult = ReadResult("ELH", oRequest);
						break;
					}
			}

			sReturn = sResult;
			return sReturn;
		}

		/// <summary>
		/// Returns ER0015 when there is no worker and E0009 when the worker holds zero results;
		/// otherwise it returns an empty string.
		/// </summary>
		private string GetPartList(string sMode, JObject oRequest)
		{
			string sReturn = default;
			if (moELHWorker is null)
			{
				sReturn = JsonHelper.SetRSTate("ER0015", 1, "");
			}
			else if (Conversions.ToDouble(NewLateBinding.LateGet(NewLateBinding.LateGet(moELHWorker, null, "pResults", new object[] {}, null, null, null), null, "Count", new object[] {}, null, null, null)) == 0d)
			{
				sReturn = JsonHelper.SetRSTate("E0009", 1, "");
			}
			else
			{
				sReturn = "";
			}
			
			return sReturn;
		}

		private string Calc(string sMode, JObject oRequest)
		{
			string sReturn = default;
			try
			{
				// A missing BatchMode defaults to 0. Only 0 and 1 are accepted, so a value of 2
				// returns ER0008 carrying the name and the value.
				int iBM = Conversions.ToInteger(JsonHelper.GetJValue(oRequest["BatchMode"], 0));
				if (iBM != 0 & iBM != 1)
				{
					sReturn = JsonHelper.SetRSTate("ER0008", 1, "", "Batchmode", iBM);
					return sReturn;
				}

				object ds = null;
				object oWorker = null;
				// The worker is created only when it is null; a failed Startup clears
				// moELHWorker, so the next call creates and starts a new worker.
				if (moELHWorker is null)
				{
					moELHWorker = new WorkerELH();
					if (!moELHWorker.Startup())
					{
						moELHWorker = null;
						sReturn = JsonHelper.SetRSTate("ER0015", 1, "");
						return sReturn;
					}
				}

				ds = new IDatasetELH();
				oWorker = moELHWorker;
				var oJh = new JsonHelper(false);
				// Each call fills a new dataset, leaving no values from an earlier request. Any
				// non-empty message from the fill aborts with ER0010.
				string sMsg = oJh.WriteJsonInputToDataset(oRequest, ref ds, new[] { "CMD", "BATCHMODE" });
				if (Operators.CompareString(sMsg, "", false) != 0)
				{
					sReturn = JsonHelper.SetRSTate("ER0010", 1, "", sMsg);
					return sReturn;
				}

				// Clearing the messages first means that after a failed Calculate, the first
				// message describes this run.
				Messages.GetInstance().Clear();
				{
					var withBlock = oWorker;
					object[] args = new object[] { ds };
					// The copy-back flag lets Calculate replace ds through a ByRef parameter, and
					// the replacement is read back from args.
					bool[] copyBack = new bool[] { true };
					object oCalcResult = NewLateBinding.LateGet(withBlock, null, "Calculate", args, null, null, copyBack);
					if (copyBack[0])
						ds = RuntimeHelpers.GetObjectValue(args[0]);
					// A false result returns the first collected message's ID and arguments, or
					// ER0016 when none were collected.
					if (Conversions.ToBoolean(Operators.NotObject(oCalcResult)))
					{
						var oMc = Messages.GetInstance();
						if (oMc.Container.Count != 0)
						{
							sReturn = JsonHelper.SetRSTate(oMc.Container.Values.ElementAtOrDefault(0).ID, 1, "", new object[] { oMc.Container.Values.ElementAtOrDefault(0).Arguments });
						}
						else
						{
							sReturn = JsonHelper.SetRSTate("ER0016", 1, "");
						}

						return sReturn;
					}

					// Batch mode 1 returns only the result count with a result state, not the
					// datasets.
					if (iBM == 1)
					{
						oJh = new JsonHelper(true);
						JsonTextWriter oTw = oJh.Writer;
						oTw.WritePropertyName("Results");
						oTw.WriteValue(RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(NewLateBinding.LateGet(withBlock, null, "pResults", new object[] {}, null, null, null), null, "Count", new object[] {}, null, null, null)));
						oJh.SetResultState();
					}
					else
					{
						if (Conversions.ToDouble(NewLateBinding.LateGet(NewLateBinding.LateGet(oWorker, null, "pResults", new object[] { }, null, null, null), null, "Count", new object[] { }, null, null, null)) == 0d)
						{
							sReturn = JsonHelper.SetRSTate("ER0016", 1, "");
							return sReturn;
						}

						oJh = new JsonHelper(false);
						string[] table = {"O_PLIST"};
						JsonTextWriter oTw = oJh.Writer;
						oTw.WriteStartArray();
						// Each result is written as one array element using the O_PLIST table. The
						// first failure returns ER0011 and discards the partial array.
						foreach (object elmi in (IEnumerable)NewLateBinding.LateGet(oWorker, null, "pResults", new object[] {}, null, null, null))
						{
							var argds = RuntimeHelpers.GetObjectValue(elmi);
							if (!oJh.WriteDataSetToJsonObject(sMode, argds, table, Singleton.GetInstance().Expert))
							{
								sReturn = JsonHelper.SetRSTate("ER0011", 1, "");
								return sReturn;
							}
						}

						oTw.WriteEndArray();
						oTw = null;
					}
				}

				// The flag matches how oJh was created in each branch: true for batch mode 1,
				// false otherwise.
				sReturn = oJh.GetAndClose(iBM == 1);
			}
			catch (Exception ex)
			{
				string msg = ex.Message;
				// Any exception becomes ER9999 with the mode in its text, for example "CalcELH: "
				// followed by the message.
				sReturn = JsonHelper.SetRSTate("ER9999", 1, "Calc" + sMode + ": " + msg);
			}

			return sReturn;
		}

		private string ReadResult(string sMode, JObject oRequest)
		{
			string sReturn = default;
			try
			{
				object oWorker = null;

				// Get engine handle
				if (moELHWorker is null)
				{
					sReturn = JsonHelper.SetRSTate("ER0015", 1, "");
					return sReturn;
				}

				oWorker = moELHWorker;

				// Get request
				int idx = Conversions.ToInteger(JsonHelper.GetJValue(oRequest["Index"], ""));

				// Allowed range: 1-Count
				if (Conversions.ToBoolean(Operators.OrObject((idx < 1), Operators.CompareObjectGreater(idx, NewLateBinding.LateGet(NewLateBinding.LateGet(oWorker, null, "pResults", new object[] {}, null, null, null), null, "Count", new object[] {}, null, null, null), false))))
				{
					sReturn = JsonHelper.SetRSTate("E0009", 1, "");
					return sReturn;
				}

				// Return JSON dataset
				var oJh = new JsonHelper(false);
				string[] lsTable = {"O_PLIST"};
				var argds = RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(oWorker, null, "pResults", new object[] { checked(idx - 1) }, null, null, null));
				if (!oJh.WriteDataSetToJsonObject(sMode, argds, lsTable, Singleton.GetInstance().Expert))
				{
					sReturn = JsonHelper.SetRSTate("ER0011", 1, "", "ReadResult" + sMode + ": ", idx);
					return sReturn;
				}

				sReturn = oJh.GetAndClose(false);
			}
			catch (Exception ex)
			{
				string msg = ex.Message;
				sReturn = JsonHelper.SetRSTate("ER9999", 1, "ReadResult" + sMode + ": " + msg);
			}

			return sReturn;
		}

		/// <summary>
		/// Writes every collected message into one JSON array, in the container's order.
		/// </summary>
		private string GetMessageList()
		{
			JsonHelper oJh = new JsonHelper(false);
			JsonTextWriter oTw = oJh.Writer;
			oTw.WriteStartArray();
			foreach (var msg in Messages.GetInstance().Container.Values)
				oJh.WriteMessageToArray(msg);
			oTw.WriteEndArray();
			oTw = null;
			return oJh.GetAndClose(false);
		}

		/// <summary>
		/// Returns the number of collected messages under the property name Count.
		/// </summary>
		private string GetMessageCount()
		{
			string sReturn = default;
			try
			{
				JsonHelper oJh = new JsonHelper(true);
				JsonTextWriter oTw = oJh.Writer;
				oTw.WritePropertyName("Count");
				oTw.WriteValue(Messages.GetInstance().Container.Count);
				oJh.SetResultState();
				sReturn = oJh.GetAndClose(true);
			}
			catch (Exception ex)
			{
				string msg = ex.Message;
				sReturn = JsonHelper.SetRSTate("ER9999", 1, "GetMessageCount: " + msg);
			}

			return sReturn;
		}
	}
}
