/*
 * One attendance header per employee per day, matched by EmpIDFK and the date part of
 * Created_date. TimeIN and TimeOut hold the first session, and later sessions live in
 * civ_EmpAttendanceList. UpdateTotalHours writes Working_hours and OverTime. The constructor fills
 * the collection, so a new instance never has a null navigation.
 */
using System;
using System.Collections.Generic;

namespace AttendanceRealTimeUpdate.Model
{
    public class civ_EmpAttendance
    {
        public civ_EmpAttendance()
        {
            civ_EmpAttendanceList = new HashSet<civ_EmpAttendanceList>();
        }

        public int Id { get; set; }
        public bool IsAvailable { get; set; }
        public decimal? Bonus_hours { get; set; }
        public decimal? Pelanty_hours { get; set; }
        public decimal? Working_hours { get; set; }
        public decimal? OverTime { get; set; }
        public string Comments { get; set; }
        public DateTime? Created_date { get; set; }
        public int? MateIDFK { get; set; }
        public int EmpIDFK { get; set; }
        public int CompanyIDFK { get; set; }
        public int ProjectIDFK { get; set; }
        public DateTime? TimeIN { get; set; }
        public DateTime? TimeOut { get; set; }
        public decimal? HourRate { get; set; }
        public decimal? OverTimeRate { get; set; }
        public bool IsApproved { get; set; }
        public int? BOQItemIDFK { get; set; }

        public virtual ICollection<civ_EmpAttendanceList> civ_EmpAttendanceList { get; set; }
    }
}
