using System;
using System.Collections.Generic;

namespace Melravia.PureAccess.ADPod.Entity.Common
{
    /// <summary>
    /// The timezone map as held in timezone.json: one line per timezone the cloud names, with its
    /// hour difference from Greenwich as text.
    /// </summary>
    public class Timezone
    {
        public List<Timezone_line> Result { set; get; }

        public class Timezone_line
        {
            public String id { set; get; }
            public String label { set; get; }
            public String greenwichHourDiff { set; get; }
        }
    }
}
