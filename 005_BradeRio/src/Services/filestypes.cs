/*
 * Lists four file kinds as an enum with the implicit values 0 to 3.
 */
using BradeRio.Calculations.Compact;
using Newtonsoft.Json;

namespace BradeRio.Services
{
    public enum filestypes
    {
        KOLEKTOR, SIDEPART, BOTTOMTOPPART, COVERPART
    }
}
