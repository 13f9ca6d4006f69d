/*
 * Turns attendance-machine punches into per-day attendance records and keeps their hour totals
 * current. AttendanceMachine takes each punch and finds the employee's header record for that
 * calendar day. It first closes any session left open on the employee's second newest header
 * through AttendanceMachineGapsPolicy. It then fills the day's TimeIN, TimeOut or a detail
 * session. After each change UpdateTotalHours sums the completed spans with GetEmpTotalHoursOfDay
 * and splits them with calculateLaunchHour into working hours and overtime.
 */
using AttendanceRealTimeUpdate.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AttendanceRealTimeUpdate
{
    public class AttendanceRealTimeUpdate : IDisposable
    {
        #region Object Declaration
        /// <summary>
        /// One context shared by every method, so an entity loaded in one call is the same tracked
        /// instance another call sees, and each SaveChanges commits whatever those instances hold.
        /// </summary>
        RealTimeDB db;
        #endregion
        #region Constructor
        public AttendanceRealTimeUpdate()
        {
            db = new RealTimeDB();
        }
        ~AttendanceRealTimeUpdate()
        {
            db = null;
        }
        public void Dispose()
        {
            db.Dispose();
        }
        #endregion

        /// <summary>
        /// Returns {working hours, overtime} as strings, with one hour taken out as a break. From 9
        /// up, working hours cap at 8 and overtime is the rest minus the break: 10.5 gives "8" and
        /// "1.5". From 5 up to under 9 only the break is removed: 7.5 gives "6.5" and "". Below 5
        /// the input comes back unrounded with empty overtime.
        /// </summary>
        public string[] calculateLaunchHour(decimal TotalHours)
        {
            string[] values = new string[] { TotalHours.ToString(),"" };
            if (TotalHours >= 9)
            {
                decimal OverTime = TotalHours - 8 - 1;
                TotalHours = 8;
                values[0] =  Math.Round(TotalHours, 2).ToString();
                values[1] =  Math.Round(OverTime, 2).ToString();
            }
            else if ((TotalHours <= 8 && TotalHours >= 5) || (TotalHours > 8 && TotalHours < 9))
            {
                TotalHours = 8 - (9 - TotalHours);
                values[0] = Math.Round(TotalHours, 2).ToString();
                values[1] = "";

            }
            return values;
        }

        /// <summary>
        /// Closes an earlier header, or for any other level a detail session, at 23:59:00 of its
        /// day. For In_Out 1 it also starts header CurrentAttId at 00:01:00. Other In_Out values
        /// change no times. Totals are then recomputed for the affected header.
        /// </summary>
        public void AttendanceMachineGapsPolicy(int Id, string level, MachineInfo item, int CurrentAttId)
        {
            if (item.In_Out == 0)
            {
                if (level == "header")
                {
                    var EmpAttendance = db.Set<civ_EmpAttendance>().FirstOrDefault(x => x.Id == Id);
                    // ToShortDateString and Convert.ToDateTime both use the current culture, so
                    // the date survives this round trip only while that culture stays the same.
                    string DateTimeOut = EmpAttendance.Created_date.Value.ToShortDateString() + " 23:59:00";
                    EmpAttendance.TimeOut = Convert.ToDateTime(DateTimeOut);
                    db.SaveChanges();
                }
                else
                {
                    var EmpAttendance = db.Set<civ_EmpAttendanceList>().FirstOrDefault(x => x.Id == Id);
                    string DateTimeOut = EmpAttendance.TimeIn.Value.ToShortDateString() + " 23:59:00";
                    EmpAttendance.TimeOut = Convert.ToDateTime(DateTimeOut);
                    db.SaveChanges();
                }
            }
            else if (item.In_Out == 1)
            {
                if (level == "header")
                {
                    var EmpAttendance = db.Set<civ_EmpAttendance>().FirstOrDefault(x => x.Id == Id);
                    string DateTimeOut = EmpAttendance.Created_date.Value.ToShortDateString() + " 23:59:00";
                    EmpAttendance.TimeOut = Convert.ToDateTime(DateTimeOut);
                    db.SaveChanges();
                }
                else
                {
                    var EmpAttendance = db.Set<civ_EmpAttendanceList>().FirstOrDefault(x => x.Id == Id);
                    string DateTimeOut = EmpAttendance.TimeIn.Value.ToShortDateString() + " 23:59:00";
                    EmpAttendance.TimeOut = Convert.ToDateTime(DateTimeOut);
                    db.SaveChanges();
                }

                // save time In
                var CurrentEmpAttendance = db.Set<civ_EmpAttendance>().FirstOrDefault(x => x.Id == CurrentAttId);
                string DateTimeIn = CurrentEmpAttendance.Created_date.Value.ToShortDateString() + " 00:01:00";
                CurrentEmpAttendance.TimeIN = Convert.ToDateTime(DateTimeIn);
                CurrentEmpAttendance.IsAvailable = true;
                // When the current header had no TimeIN, AttendanceMachine's later check sees this
                // value on the same tracked instance, so the triggering punch is stored as
                // TimeOut.
                db.SaveChanges();
            }

            // if 1 =  Update Io proper time 
            // if 0  = end of day automatically with 23;59:00

            // in case of completing record got attd list modified update THoures
            UpdateTotalHours(level == "header" ? Id : db.civ_EmpAttendanceList.Find(Id).EmpAttdIDFk);

        }

        /// <summary>
        /// Punches whose employee has no header for that day are skipped, since nothing here
        /// creates headers. An exception stops the loop and its message is returned; changes saved
        /// for earlier punches remain.
        /// </summary>
        public string AttendanceMachine(List<MachineInfo> model)
        {
            try
            {
                foreach (var item in model)
                {

                    // Only the calendar day of the parsed punch selects the header; the full value
                    // is stored as the time.
                    DateTime created_date = Convert.ToDateTime(item.DateTimeRecord);
                    civ_EmpAttendance Attendanceinfo = db.civ_EmpAttendance.Where(x => x.EmpIDFK == item.IndRegID && x.Created_date.Value.Year == created_date.Year &&
                         x.Created_date.Value.Month == created_date.Month && x.Created_date.Value.Day == created_date.Day).FirstOrDefault();

                    // Numbers the employee's headers newest first and keeps the second one, but
                    // only if it is still marked available; {0} is sent as a query parameter.
                    string strSQl = "select * from (select top 2 row_number() OVER(ORDER BY Created_date desc) serial, * from civ_EmpAttendance where EmpIDFK = {0})data where serial = 2 and IsAvailable = 1";
                   
                    var AttInfoVacancyBefore = db.Database.SqlQuery<civ_EmpAttendance>(strSQl, item.IndRegID).FirstOrDefault();
                    // Gaps are handled before today's punch is applied, so a 00:01:00 TimeIN set
                    // there changes which branch below runs.
                    if (AttInfoVacancyBefore != null && Attendanceinfo != null)
                    {
                        //get attd notok for previous Attid
                        int NotOKAttId = GetNotOKAttTrans(AttInfoVacancyBefore.Id);
                        if (NotOKAttId > 0)
                        {
                            AttendanceMachineGapsPolicy(NotOKAttId, "header", item, Attendanceinfo.Id);
                        }
                        else
                        {
                            int NotOKDetailId = GetNotOKMultiAttTrans(AttInfoVacancyBefore.Id);
                            if (NotOKDetailId > 0)
                            {
                                AttendanceMachineGapsPolicy(NotOKDetailId, "detail", item, Attendanceinfo.Id);
                            }
                        }
                    }

                    if (Attendanceinfo != null)
                    {
                        //case of first time or got new session
                        if (!Attendanceinfo.TimeIN.HasValue)
                        {
                            var ExistingAttendance = db.Set<civ_EmpAttendance>().FirstOrDefault(x => x.Id == Attendanceinfo.Id);
                            ExistingAttendance.TimeIN = created_date;
                            ExistingAttendance.IsAvailable = true;
                            db.SaveChanges();
                        }
                        else if (!Attendanceinfo.TimeOut.HasValue)
                        {
                            var ExistingAttendance = db.Set<civ_EmpAttendance>().FirstOrDefault(x => x.Id == Attendanceinfo.Id);
                            ExistingAttendance.TimeOut = created_date;
                            db.SaveChanges();
                        }
                        else
                        {
                            // check 1st !complete attendance and update
                            int NotOKDetailId = GetNotOKMultiAttTrans(Attendanceinfo.Id);
                            // A third or later punch closes an open detail session if there is
                            // one, otherwise opens a new one, so punches alternate in and out.
                            if (NotOKDetailId > 0)
                            {
                                var ExistingAttendance = db.Set<civ_EmpAttendanceList>().FirstOrDefault(x => x.Id == NotOKDetailId);
                                ExistingAttendance.TimeOut = created_date;
                                db.SaveChanges();
                            }
                            else
                            {
                                // case of new att transaction
                                civ_EmpAttendanceList empattendanceList = new civ_EmpAttendanceList()
                                {
                                    TimeIn = created_date,
                                    EmpAttdIDFk = Attendanceinfo.Id
                                };
                                db.civ_EmpAttendanceList.Add(empattendanceList);
                                db.SaveChanges();
                            }
                        }

                        UpdateTotalHours(Attendanceinfo.Id);
                    }
                }
                return "Record Save Successfully";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

        }

        /// <summary>
        /// An empty overtime string leaves the stored OverTime untouched rather than clearing it.
        /// </summary>
        public void UpdateTotalHours(int AttendanceId)
        {
            double TotalHoursOfDay = GetEmpTotalHoursOfDay(AttendanceId);
            var time = calculateLaunchHour(Convert.ToDecimal(TotalHoursOfDay));
            var EmpAttendance = db.Set<civ_EmpAttendance>().FirstOrDefault(x => x.Id == AttendanceId);
            if (EmpAttendance != null)
            {
                EmpAttendance.Working_hours = Convert.ToDecimal(time[0]);
                if (time[1] != "")
                {
                    EmpAttendance.OverTime = Convert.ToDecimal(time[1]);
                }

                db.SaveChanges();
            }
        }

        /// <summary>
        /// Returns the header's own Id when it is available and has no TimeOut, else 0. Callers
        /// test &gt; 0, which assumes positive Ids.
        /// </summary>
        public int GetNotOKAttTrans(int AttendanceId)
        {
            var AttInfo = db.civ_EmpAttendance.Where(x => x.Id == AttendanceId && x.IsAvailable == true && x.TimeOut == null).FirstOrDefault();
            if (AttInfo != null)
            {
                return AttInfo.Id;
            }
            return 0;
        }

        /// <summary>
        /// Returns an open detail session of the header, or 0. With no ordering, the database picks
        /// among several open sessions.
        /// </summary>
        public int GetNotOKMultiAttTrans(int AttendanceId)
        {
            var AttInfo = db.civ_EmpAttendanceList.Where(x => x.EmpAttdIDFk == AttendanceId && x.TimeOut == null).FirstOrDefault();
            if (AttInfo != null)
            {
                return AttInfo.Id;
            }
            return 0;
        }

        /// <summary>
        /// Adds the header's first session, once closed, to every closed detail session. Example:
        /// header 08:00–12:00 gives 4 and a detail 13:00–17:30 gives 4.5, total 8.5, which
        /// calculateLaunchHour turns into 7.5 working hours.
        /// </summary>
        public double GetEmpTotalHoursOfDay(int AttendanceId)
        {
            double TotalHours = 0;
            var civAttend = db.civ_EmpAttendance.Where(x => x.Id == AttendanceId).FirstOrDefault();

            if (civAttend.TimeOut != null)
            {
                TotalHours = TotalHours + ((TimeSpan)(civAttend.TimeOut - civAttend.TimeIN)).TotalHours;
            }

            // Get next transaction
            var civ_EmpAttendanceList = db.civ_EmpAttendanceList.Where(x => x.EmpAttdIDFk == AttendanceId && x.TimeOut != null).ToList();

            foreach (var empAttend in civ_EmpAttendanceList)
            {
                TotalHours = TotalHours + ((TimeSpan)(empAttend.TimeOut - empAttend.TimeIn)).TotalHours;
            }
            return TotalHours;
        }

    }
}
