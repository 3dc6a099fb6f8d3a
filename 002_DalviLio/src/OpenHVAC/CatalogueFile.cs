using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace DalviLio.OpenHVAC
{
    /// <summary>
    /// The catalogue data file in its plain text form: one record a line, fields separated by ';',
    /// the first field naming the record, '#' starting a comment line. The password given with the
    /// file belongs to the protected form of the catalogue and is not used to read this one.
    /// </summary>
    internal class CatalogueFile
    {
        private readonly List<string[]> _rows;

        public CatalogueFile(string pwd, string dataFile)
        {
            _rows = File.ReadAllLines(dataFile)
                .Where(l => l.Trim().Length > 0 && !l.TrimStart().StartsWith("#"))
                .Select(l => l.Split(';').Select(f => f.Trim()).ToArray())
                .ToList();
        }

        /// <summary>Rows of one record type, the record name left out.</summary>
        public IEnumerable<string[]> Rows(string record) => _rows.Where(r => r[0] == record).Select(r => r.Skip(1).ToArray());

        public double Const(string name) => D(Rows("CONST").First(r => r[0] == name)[1]);

        public static double D(string s) => double.Parse(s, CultureInfo.InvariantCulture);
    }
}
