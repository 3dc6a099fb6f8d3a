/*
 * Keeps one process-wide collection of Message objects, keyed case-insensitively by "ID.Source",
 * plus a fixed table that turns a message ID into its default text. Callers get the shared
 * instance from GetInstance and then use Add, Find, Exist, Remove or Clear on the container it
 * holds. Add with a blank text fills it from MessageStore, so the table supplies text for any ID
 * added without its own. Find, Exist and Remove take their two arguments as regular expressions,
 * not exact keys, and match them against each stored message's ID and Source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace braretia.Eng.Renrorix
{
    /// <summary>
    /// Holds the message container; GetInstance hands out one shared instance, but the constructor
    /// is public, so any object built with new has its own separate, empty container.
    /// </summary>
    class Messages
    {
        /// <summary>
        /// Created lazily by GetInstance on its first call and reused after that.
        /// </summary>
        private static Messages instance = null;
        /// <summary>
        /// Lock object for GetInstance only; Add, Find, Exist, Remove and Clear take no lock.
        /// </summary>
        private static readonly object mylock = new Object();
        /// <summary>
        /// Maps "ID.Source" to its Message; the sorted dictionary makes Values enumerate in key
        /// order, so Find returns matches in that order.
        /// </summary>
        private SortedDictionary<string, Message> mContainer = null;

        public Messages()
        {
            // The invariant, case-insensitive comparer makes "ER0001.Startup" and "er0001.STARTUP"
            // the same key, so the second Add of either one is ignored.
            mContainer = new SortedDictionary<string, Message>(StringComparer.InvariantCultureIgnoreCase);
        }
        /// <summary>
        /// Exposes the live dictionary itself, so callers can add or remove entries directly and
        /// skip the duplicate check in Add.
        /// </summary>
        public SortedDictionary<string, Message> Container
        {
            get
            {
                return (mContainer);
            }
        }
        /// <summary>Implement Singleton Pattern - Get singleton instance of class Messages.</summary>
        /// <returns>Singleton instance</returns>
        public static Messages GetInstance()
        {
            // The lock makes two threads that call this at the same moment see one instance, and
            // not each build a new one.
            lock (mylock)
            {
                if ((instance == null))
                {
                    instance = new Messages();
                }
            }
            return instance;
        }
        /// <summary>
        /// Empties only this instance's container; a later GetInstance still returns the same
        /// object, now with no messages.
        /// </summary>
        public void  Clear()
        {
            mContainer.Clear();
        }
        /// <summary>
        /// Builds a Message from the parts and stores it through Add(Message), so the same key and
        /// duplicate rule apply; oArgs is passed to the Message unchanged.
        /// </summary>
        public void Add(string sID, string sSource = "", string sText = "", string sTextExt = "", object oArgs = null)
        {
            Message oMsg = new Message(sID, sSource, sText, sTextExt, oArgs);
            // sText must not be null, because its Length is read here. An empty text means "use
            // the default": for example, Add("ER0002") stores "Startup data path is missing".
            if (sText.Length == 0)
            {
                // This replaces the text after the Message is constructed, so the constructor sees
                // the empty string and the lookup result only arrives through the Text setter.
                oMsg.Text = this.MessageStore(sID);
            };
            this.Add(oMsg);
        }
        /// <summary>
        /// A key that is already present is skipped silently, so the first message stored under an
        /// ID and Source pair is kept and later ones are dropped.
        /// </summary>
        public void Add(Message oMsg)
        {
            // The key joins ID and Source with a dot, for example ID "ER0013" and Source "Parts"
            // give "ER0013.Parts". Because dots can also occur inside either part, ID "A.B" with
            // Source "C" and ID "A" with Source "B.C" both give "A.B.C" and share one slot.
            string sKey = string.Format("{0}.{1}", oMsg.ID, oMsg.Source);
            if (!mContainer.ContainsKey(sKey))
            {
                mContainer.Add(sKey, oMsg);
            };
        }
        /// <summary>
        /// Returns every stored message whose ID matches sID and whose Source matches sSource. Both
        /// conditions must hold, and the result is an empty list, not null, when none match.
        /// </summary>
        public ArrayList Find(string sID , string sSource)
        {
            // The patterns are unanchored and ignore case, so "er00" matches "ER0001" and also
            // "XER0099". An empty pattern matches every value; use "^ER0001$" for an exact ID. A
            // null or invalid pattern makes the Regex constructor throw before any message is
            // checked.
            System.Text.RegularExpressions.Regex oRegExID = new System.Text.RegularExpressions.Regex(sID, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            System.Text.RegularExpressions.Regex oRegExSource = new System.Text.RegularExpressions.Regex(sSource, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            ArrayList arList = new ArrayList();
            // Walks the messages in key order, so the list holds matches sorted by their
            // "ID.Source" key.
            foreach (Message msg in mContainer.Values)
            {
                if (oRegExID.IsMatch(msg.ID) && oRegExSource.IsMatch(msg.Source))
                {
                    arList.Add(msg);
                };
            };
            return (arList);
        }
        /// <summary>
        /// Uses the same pattern rules as Find, but returns true at the first match without
        /// building a list. For example, Exist("^ER3", "") is true as soon as any ER3xxx message is
        /// stored from any source.
        /// </summary>
        public bool Exist(string sID, string sSource)
        {
            System.Text.RegularExpressions.Regex oRegExID = new System.Text.RegularExpressions.Regex(sID, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            System.Text.RegularExpressions.Regex oRegExSource = new System.Text.RegularExpressions.Regex(sSource, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            foreach (Message msg in mContainer.Values)
            {
                if (oRegExID.IsMatch(msg.ID) && oRegExSource.IsMatch(msg.Source))
                {
                    return (true);
                };
            };
            return (false);
        }
        /// <summary>
        /// Deletes every message that Find would return for the same two patterns. With empty
        /// patterns it removes everything, just like Clear.
        /// </summary>
        public void Remove(string sID, string sSource)
        {
            System.Text.RegularExpressions.Regex oRegExID = new System.Text.RegularExpressions.Regex(sID, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            System.Text.RegularExpressions.Regex oRegExSource = new System.Text.RegularExpressions.Regex(sSource, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // Matches are first gathered into a separate list, because removing entries from a
            // SortedDictionary while enumerating its Values makes the enumerator throw
            // InvalidOperationException.
            ArrayList arList = new ArrayList();
            foreach (Message msg in mContainer.Values)
            {
                if (oRegExID.IsMatch(msg.ID) && oRegExSource.IsMatch(msg.Source))
                {
                    arList.Add(msg);
                };
            };
            foreach (Message msg in arList)
            {
                // The key is rebuilt with the same "{0}.{1}" format that Add(Message) uses, so
                // each collected message is removed under the key it was stored with.
                mContainer.Remove(string.Format("{0}.{1}", msg.ID, msg.Source));
            };
        }
        /// <summary>
        /// Looks up the default text for a message ID. The switch compares exactly and is
        /// case-sensitive, unlike the container keys, so "er0001" gets "Unknown error".
        /// Placeholders such as {0} are returned unfilled; this method does no formatting.
        /// </summary>
        public string MessageStore(string sMsgID)
        {
            string sMsg;
            // Null is mapped to the empty string, so both null and "" land on the "No Error" case
            // and not on the default one.
            switch (sMsgID ?? "")
            {
                case "":
                    {
                        sMsg = "No Error";
                        break;
                    }
                case "ER0001":
                    {
                        sMsg = "Program key is missing";
                        break;
                    }
                case "ER0002":
                    {
                        sMsg = "Startup data path is missing";
                        break;
                    }
                case "ER0003":
                    {
                        sMsg = "Startup data path does not exist";
                        break;
                    }
                case "ER0004":
                    {
                        sMsg = "Error reading Startup data path";
                        break;
                    }
                case "ER0005":
                    {
                        sMsg = "Wrong program key";
                        break;
                    }
                case "ER0006":
                    {
                        sMsg = "Blackbox engine is not running";
                        break;
                    }
                case "ER0007":
                    {
                        sMsg = "Family type is not valid";
                        break;
                    }
                case "ER0008":
                    {
                        // This text expects two arguments, index 0 and index 1, in that order.
                        sMsg = "Unknown field content, field: '{0}' content: '{1}'";
                        break;
                    }
                case "ER0009":
                    {
                        sMsg = "Index out of range";
                        break;
                    }
                case "ER0010":
                    {
                        sMsg = "Error writing json input fields to dataset, wrong field: {0}";
                        break;
                    }
                case "ER0011":
                    {
                        sMsg = "Error writing dataset to json";
                        break;
                    }
                case "ER0012":
                    {
                        sMsg = "Field contains wrong data entry: {0}";
                        break;
                    }
                case "ER0013":
                    {
                        sMsg = "Part Code not found, part ID: '{0}'";
                        break;
                    }
                case "ER0014":
                    {
                        sMsg = "Error on price and weight calculation";
                        break;
                    }
                case "ER0015":
                    {
                        sMsg = "Error, Interface not active";
                        break;
                    }
                case "ER0016":
                    {
                        sMsg = "No solution found, please check some input values, maybe some selected option is not available";
                        break;
                    }
                case "ER0017":
                    {
                        sMsg = "Code is missing";
                        break;
                    }
                case "ER0018":
                    {
                        sMsg = "Line on 'CalcData' not found - please contact Dorvovex Support";
                        break;
                    }
                case "ER0019":
                    {
                        sMsg = "Product type is not valid";
                        break;
                    }
                case "ER0020":
                    {
                        sMsg = "No air outlet optimization mode given, please choose T2, X2, W2, Eta or Capacity";
                        break;
                    }
                case "ER0021":
                    {
                        sMsg = "More than one air outlet optimization mode given, please choose T2, X2, W2, Eta or Capacity";
                        break;
                    }
                case "ER0022":
                    {
                        sMsg = "No reverse osmosis or Softener available if the booster is not selected";
                        break;
                    }
                case "ER0023":
                    {
                        sMsg = "No Softener Options available if Softener is not selected";
                        break;
                    }
                case "ER0024":
                    {
                        sMsg = "Integrated unit flag can be used only with reverse osmosis selected";
                        break;
                    }
                case "ER0025":
                    {
                        sMsg = "Price Code not found, part ID: '{0}'";
                        break;
                    }
                // There is no case for ER0026 or for the other gaps in the numbering, such as
                // ER3007, so those IDs fall through to "Unknown error".
                case "ER0027":
                    {
                        sMsg = "Internal contactors are added as standard option, no need to add extra.";
                        break;
                    }
                case "ER0028":
                    {
                        sMsg = "Number of steps only selectable if B type is selected.";
                        break;
                    }
                case "ER0029":
                    {
                        sMsg = "Triac fault alarm only possible for NIS Type.";
                        break;
                    }
                case "ER0030":
                    {
                        sMsg = "Only triac fault alarm or PTC airflow sensor, not both.";
                        break;
                    }
                case "ER0031":
                    {
                        sMsg = "PTC airflow sensor is not available for B type.";
                        break;
                    }
                case "ER0032":
                    {
                        sMsg = "IP44, Ip55 and IP65 only B, NIS and NI type allowed.";
                        break;
                    }
                case "ER0033":
                    {
                        sMsg = "Reinforced eletrical insulation not allowed.";
                        break;
                    }
                case "ER0034":
                    {
                        sMsg = "Hoisting rings not allowed.";
                        break;
                    }
                case "ER1001":
                    {
                        sMsg = "Width out of limit, please enter a value between {0} and {1} mm";
                        break;
                    }
                case "ER1002":
                    {
                        sMsg = "Height out of limit, please enter a value between {0} and {1} mm";
                        break;
                    }
                case "ER1003":
                    {
                        sMsg = "Only massflow or airflow can be given";
                        break;
                    }
                case "ER1004":
                    {
                        sMsg = "Specific air density must be given";
                        break;
                    }
                case "ER1005":
                    {
                        sMsg = "Input of specific air density not allowed";
                        break;
                    }
                case "ER3001":
                    {
                        // In this series the range uses indexes 1 and 2, and index 0 comes after
                        // the range. An argument array built in 0-1-2 order must keep that order.
                        sMsg = "Volume flow out of limit, please enter a value between {1} and {2} {0}";
                        break;
                    }
                case "ER3002":
                    {
                        sMsg = "Mass flow out of limit, please enter a value between {1} and {2} {0}";
                        break;
                    }
                case "ER3003":
                    {
                        sMsg = "Air density out of limit, please enter a value between {1} and {2} {0}";
                        break;
                    }
                case "ER3004":
                    {
                        sMsg = "Dry bulb temperature out of limit, please enter a value between {1} and {2} {0}";
                        break;
                    }
                case "ER3005":
                    {
                        // Unlike the others in this series, the range here is written into the
                        // text, so no arguments are needed.
                        sMsg = "Relative humidity out of limit, please enter a value between 0 and 100 %";
                        break;
                    }
                case "ER3006":
                    {
                        sMsg = "Capacity out of limit, please enter a value between {1} and {2} {0}";
                        break;
                    }
                case "ER3008":
                    {
                        sMsg = "Requested capacity out of limit";
                        break;
                    }
                case "ER3011":
                    {
                        sMsg = "Wet bulb temperature not allowed if dry bulb is higher than 100°C. Please use the rel. humidity.";
                        break;
                    }
                case "ER3012":
                    {
                        sMsg = "Requested outlet humidity is smaller or equal than input value";
                        break;
                    }
                case "ER3013":
                    {
                        sMsg = "Humidifying capacity cannot be smaller than zero";
                        break;
                    }
                case "ER3014":
                    {
                        sMsg = "Air velocity out of limit, valid values between {0} and {1} m/s";
                        break;
                    }
                case "ER3015":
                    {
                        sMsg = "Humidification length out of limit, valid values between {0} And {1} mm";
                        break;
                    }
                case "ER3401":
                    {
                        sMsg = "Dimension in height too small to support requested capacity, minimum {0} mm needed";
                        break;
                    }
                case "ER3402":
                    {
                        sMsg = "Evaporation stretch too short, please contact Dorvovex";
                        break;
                    }
                case "ER3403":
                    {
                        sMsg = "Number of lances too high, please contact Dorvovex";
                        break;
                    }
                case "ER3404":
                    {
                        sMsg = "Not possible to select a booster, maybe capacity too high: {0} kg/h";
                        break;
                    }
                case "ER3405":
                    {
                        sMsg = "Not possible to select a reversed osmosis, maybe capacity too high: {0} kg/h";
                        break;
                    }
                case "ER3406":
                    {
                        sMsg = "Not possible to select a softener, maybe capacity too high: {0} ltr";
                        break;
                    }
                case "ER3407":
                    {
                        sMsg = "Not possible to select an expansion vessel, maybe capacity too high: {0} ltr";
                        break;
                    }
                // A WA-prefixed ID is looked up in the same table as the ER codes; the container
                // treats it the same way, since keys only use the ID and the Source.
                case "WA0001":
                    {
                        sMsg = "This Is a demo warning";
                        break;
                    }
                case "ER9101":
                    {
                        sMsg = "STARTUP Not executed, please startup first the engine";
                        break;
                    }
                case "ER9102":
                    {
                        sMsg = "Requested voltage selector sheet not found";
                        break;
                    }
                case "ER9103":
                    {
                        sMsg = "Requested voltage frame manager entry not found";
                        break;
                    }
                case "ER9104":
                    {
                        sMsg = "Requested exchanger height has no frame size rule";
                        break;
                    }
                case "ER9105":
                    {
                        sMsg = "Requested exchanger width has no frame size rule";
                        break;
                    }
                case "ER9106":
                    {
                        sMsg = "No corresponding bar length fond on bar manager";
                        break;
                    }
                // This case appears after ER9106 in the switch, but a switch on strings matches by
                // value, so its position has no effect on which text is returned.
                case "ER9100":
                    {
                        sMsg = "Error open internal the database '{0}'";
                        break;
                    }
                case "ER9901":
                    {
                        sMsg = "Error on calculating wet bulb temperature / relative humidity";
                        break;
                    }
                case "ER9902":
                    {
                        sMsg = "Error on calculating water content of given air state";
                        break;
                    }
                case "ER9903":
                    {
                        sMsg = "Error on checking maximal temperature: {0}";
                        break;
                    }
                case "ER9904":
                    {
                        sMsg = "Error on checking dimensions: {0}";
                        break;
                    }
                case "ER9999":
                    {
                        sMsg = "Internal System Error";
                        break;
                    }
                // Any ID not listed above, including well-formed but unassigned codes, gets this
                // text. Callers therefore can't tell an unknown ID from a real one by a null or
                // empty result.
                default:
                    {
                        sMsg = "Unknown error";
                        break;
                    }
            };
            // The result is never null, because every branch of the switch, the default included,
            // assigns sMsg.
            return (sMsg);
        }
    }
}
