/*
 * Carries raw machine punches and provides date parsing with the invariant culture; each helper
 * uses DateTime.ParseExact, so input not matching the exact pattern ends in an exception.
 */
using System;
using System.Globalization;

namespace AttendanceRealTimeUpdate
{
    /// <summary>
    /// One punch: IndRegID is matched to EmpIDFK, DateTimeRecord is parsed with the current
    /// culture, and the gaps policy acts only on In_Out 0 or 1.
    /// </summary>
    public class MachineInfo
    {
        public int MachineNumber { get; set; }
        public int IndRegID { get; set; }
        public int In_Out { get; set; }
        public string DateTimeRecord { get; set; }
    }
    public static class Helper
    {
        public static DateTime DateConvertionFromYYMMDD(string Date)
        {
            DateTime rtnValue;
            try
            {
                rtnValue = DateTime.ParseExact(Date.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                // Formatting as MM/dd/yyyy and parsing again yields the same date at midnight.
                rtnValue = ParseStringToDateUs(rtnValue.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture));
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            return rtnValue;
        }

        public static DateTime ParseStringToDateUs(string datetime, string format = "MM/dd/yyyy")
        {
            try
            {
                return DateTime.ParseExact(datetime, format, CultureInfo.InvariantCulture);
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }

        /// <summary>
        /// The default pattern expects a 12-hour clock with an AM/PM designator.
        /// </summary>
        public static DateTime DateTimeConvertion(string Date, string format = "MM/dd/yyyy h:mm:ss tt")
        {
            try
            {
                return DateTime.ParseExact(Date, format, CultureInfo.InvariantCulture);
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }

    }
}
