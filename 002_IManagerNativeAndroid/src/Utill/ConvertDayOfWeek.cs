using System;

namespace IManager_Native.Droid.Utill
{
    public static class ConvertDayOfWeek
    {
        public static string DayOfWeak(DateTime now)
        {
            string strWeak = "";
            switch (now.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    strWeak = "월";
                    break;
                case DayOfWeek.Tuesday:
                    strWeak = "화";
                    break;
                case DayOfWeek.Wednesday:
                    strWeak = "수";
                    break;
                case DayOfWeek.Thursday:
                    strWeak = "목";
                    break;
                case DayOfWeek.Friday:
                    strWeak = "금";
                    break;
                case DayOfWeek.Saturday:
                    strWeak = "토";
                    break;
                case DayOfWeek.Sunday:
                    strWeak = "일";
                    break;   
            }
            return strWeak;
        }


    }
}
