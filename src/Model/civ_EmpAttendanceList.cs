/*
 * One additional in/out session of a day, linked to its header through EmpAttdIDFk.
 */
using AttendanceRealTimeUpdate;
using System;

namespace AttendanceRealTimeUpdate.Model
{
    public class civ_EmpAttendanceList
    {

        public int Id { get; set; }
        public DateTime? TimeIn { get; set; }
        public DateTime? TimeOut { get; set; }
        public int EmpAttdIDFk { get; set; }

        public virtual civ_EmpAttendance civ_EmpAttendance { get; set; }
    }

}
