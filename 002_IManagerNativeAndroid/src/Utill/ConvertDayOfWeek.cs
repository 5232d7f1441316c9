/*
 * Maps a date to a one-character Korean weekday name. The switch covers all seven DayOfWeek
 * values, so the empty starting string is returned only if the enum holds a value outside them.
 */
using System;

namespace IManager_Native.Droid.Utill
{
    public static class ConvertDayOfWeek
    {
        /// <summary>
        /// Only the weekday of the argument is used, so the time and date parts have no effect. For
        /// example, any Monday returns "월".
        /// </summary>
        public static string DayOfWeek(DateTime now)
        {
            string strWeek = "";
            switch (now.DayOfWeek)
            {
                case System.DayOfWeek.Monday:
                    strWeek = "월";
                    break;
                case System.DayOfWeek.Tuesday:
                    strWeek = "화";
                    break;
                case System.DayOfWeek.Wednesday:
                    strWeek = "수";
                    break;
                case System.DayOfWeek.Thursday:
                    strWeek = "목";
                    break;
                case System.DayOfWeek.Friday:
                    strWeek = "금";
                    break;
                case System.DayOfWeek.Saturday:
                    strWeek = "토";
                    break;
                case System.DayOfWeek.Sunday:
                    strWeek = "일";
                    break;   
            }
            return strWeek;
        }


    }
}
