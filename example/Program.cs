/*
 * Runs a one-employee walkthrough against a newly built database. It deletes the database file,
 * creates the schema from the SQL script, then adds each day's header row just before feeding that
 * day's punches to AttendanceMachine, printing each returned message. A separate context then
 * reads back every header in Id order with its detail rows and prints them.
 */
using AttendanceRealTimeUpdate.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AttendanceRealTimeUpdate.Example
{
    /// <summary>
    /// Starts from a fresh database, records yesterday's punches for one employee, leaves the day
    /// open, then carries the employee over into today with In_Out 1 and prints the rows.
    /// </summary>
    public class Program
    {
        public static void Main()
        {
            // File.Delete does not throw when the file is absent, so the first run and every later
            // run both start from an empty database.
            File.Delete(Path.Combine(AppContext.BaseDirectory, "RealTimeDB.db"));
            // This context stays open for the whole run, and only AddHeader writes through it.
            var db = new RealTimeDB();
            db.Database.ExecuteSqlCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Model", "RealTimeDB.sql")));

            using (var attendance = new AttendanceRealTimeUpdate())
            {
                DateTime yesterday = DateTime.Today.AddDays(-1);
                // Each day's header comes before that day's punches: the newest header is taken as today.
                AddHeader(db, 7, yesterday);
                Console.WriteLine(attendance.AttendanceMachine(new List<MachineInfo>
                {
                    Punch(7, yesterday.AddHours(8), 0),
                    Punch(7, yesterday.AddHours(12), 0),
                    Punch(7, yesterday.AddHours(13), 0)
                }));
                // Today's header is added only after yesterday's punches are saved, so while those
                // punches run, yesterday's header is still the newest one.
                AddHeader(db, 7, DateTime.Today);
                Console.WriteLine(attendance.AttendanceMachine(new List<MachineInfo> { Punch(7, DateTime.Today.AddHours(8), 1) }));
            }

            // A new context is opened so the printed rows are read from the database, not from
            // entities that db is already tracking.
            using (var rows = new RealTimeDB())
            {
                foreach (var header in rows.civ_EmpAttendance.OrderBy(x => x.Id).ToList())
                {
                    Console.WriteLine($"header {header.Id}: employee {header.EmpIDFK}, {header.TimeIN} - {header.TimeOut}, working hours {header.Working_hours}, overtime {header.OverTime}");
                    foreach (var detail in header.civ_EmpAttendanceList)
                    {
                        Console.WriteLine($"  detail {detail.Id}: {detail.TimeIn} - {detail.TimeOut}");
                    }
                }
            }
        }

        static void AddHeader(RealTimeDB db, int employee, DateTime day)
        {
            db.civ_EmpAttendance.Add(new civ_EmpAttendance { EmpIDFK = employee, Created_date = day });
            db.SaveChanges();
        }

        static MachineInfo Punch(int employee, DateTime time, int inOut)
        {
            // The machine number is fixed at 1, and the time is passed as text produced by
            // DateTime.ToString in the current culture's format.
            return new MachineInfo { MachineNumber = 1, IndRegID = employee, In_Out = inOut, DateTimeRecord = time.ToString() };
        }
    }
}
