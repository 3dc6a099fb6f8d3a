// Stand-in for the outside braretia.Eng.Hol engine (HolEngine), which ObtaTec drives for plate-exchanger
// selection. The real engine checks the licence key given to ServiceStart; that check can't be had here,
// so this stand-in refuses every key. No service is ever started, so it calculates nothing and says so.
using System;

namespace braretia.Eng.Hol
{
    public class HolEngine
    {
        private const int KeyRefused = 1;
        private const int NotStarted = 2;

        public string SystemMessage { get; private set; } = "";

        public int ServiceStart(string workDir, string key)
        {
            SystemMessage = String.IsNullOrEmpty(key) ? "no licence key given" : MessageText(KeyRefused);
            return KeyRefused;
        }

        public int Calculate(string input)
        {
            SystemMessage = MessageText(NotStarted);
            return NotStarted;
        }

        public static string MessageText(int code)
        {
            switch (code)
            {
                case 0: return "ok";
                case KeyRefused: return "licence key refused";
                case NotStarted: return "service not started";
                default: return "unknown code " + code;
            }
        }

        public int NumberOfResults()
        {
            return 0;
        }

        public int GetResult(int index, ref string result)
        {
            result = "";
            return NotStarted;
        }

        public void ServiceEnd()
        {
        }
    }
}
