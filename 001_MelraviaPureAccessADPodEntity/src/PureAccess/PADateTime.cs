/*
 * Splits a date and time into separate fields: the weekday and month name as strings, with the
 * month number also given as MonthValue.
 */
using System;

namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    public class PADateTime
    {
        public String DayOfWeek { set; get; }
        public Int32 DayOfMonth { set; get; }
        public Int32 DayOfYear { set; get; }
        public Int32 Year { set; get; }
        public Int32 MonthValue { set; get; }
        public Int32 Minute { set; get; }
        public Int32 Second { set; get; }
        public Int32 Hour { set; get; }
        public String Month { set; get; }
    }
}
