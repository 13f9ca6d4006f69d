/*
 * Exercises AttendanceRealTimeUpdate against a real database file that is rebuilt before each
 * test. Helpers insert header rows for an employee and day, send punch batches through
 * AttendanceMachine, and reload a header together with its detail rows. The tests pin down several
 * behaviours: punches fill a header's TimeIN and TimeOut before spilling into detail rows, a bad
 * date stops a batch, open earlier days close at 23:59 with In_Out 1 carrying over, and total
 * hours split into working hours and overtime.
 */
using AttendanceRealTimeUpdate.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// The tests share one database file.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AttendanceRealTimeUpdate.Tests
{
    public class AttendanceRealTimeUpdateTests
    {
        #region Helpers
        /// <summary>
        /// xUnit creates a new instance for each test, so this constructor deletes the file and
        /// runs the schema script before every test, and no rows leak from one test into another.
        /// </summary>
        public AttendanceRealTimeUpdateTests()
        {
            File.Delete(Path.Combine(AppContext.BaseDirectory, "RealTimeDB.db"));
            using (var db = new RealTimeDB())
            {
                db.Database.ExecuteSqlCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Model", "RealTimeDB.sql")));
            }
        }

        static int AddHeader(int employee, string day, string timeIn = null)
        {
            using (var db = new RealTimeDB())
            {
                // IsAvailable is true only when a TimeIN is given, so headers made without timeIn
                // stand for a day nobody has punched into yet.
                var header = new civ_EmpAttendance { EmpIDFK = employee, Created_date = DateTime.Parse(day), IsAvailable = timeIn != null, TimeIN = timeIn == null ? (DateTime?)null : DateTime.Parse(timeIn) };
                db.civ_EmpAttendance.Add(header);
                db.SaveChanges();
                return header.Id;
            }
        }

        static string Punch(int employee, int inOut, params string[] times)
        {
            // Every time in the batch carries the same employee and In_Out value, and
            // MachineNumber is left at its default.
            return new AttendanceRealTimeUpdate().AttendanceMachine(times.Select(x => new MachineInfo { IndRegID = employee, In_Out = inOut, DateTimeRecord = x }).ToList());
        }

        static civ_EmpAttendance Header(int id)
        {
            using (var db = new RealTimeDB())
            {
                // Include loads the detail rows before the context is disposed, so the tests can
                // read civ_EmpAttendanceList after the using block ends.
                return db.civ_EmpAttendance.Include("civ_EmpAttendanceList").Single(x => x.Id == id);
            }
        }
        #endregion

        #region AttendanceMachine
        [Fact]
        public void BatchFillsHeaderThenDetailAndCountsHours()
        {
            int id = AddHeader(7, "2024-03-06");

            // Four punches give header 08:00–12:00 (4h) and one detail row 13:00–17:30 (4.5h). The
            // total of 8.5 is under nine, so one lunch hour comes off, giving 7.5.
            Assert.Equal("Record Save Successfully", Punch(7, 0, "2024-03-06 08:00:00", "2024-03-06 12:00:00", "2024-03-06 13:00:00", "2024-03-06 17:30:00"));

            var header = Header(id);
            Assert.Equal(DateTime.Parse("2024-03-06 08:00:00"), header.TimeIN);
            Assert.Equal(DateTime.Parse("2024-03-06 12:00:00"), header.TimeOut);
            var detail = Assert.Single(header.civ_EmpAttendanceList);
            Assert.Equal(DateTime.Parse("2024-03-06 17:30:00"), detail.TimeOut);
            Assert.Equal(7.5m, header.Working_hours);
        }

        [Fact]
        public void DateThatDoesNotParseStopsTheBatchAfterEarlierPunches()
        {
            int id = AddHeader(7, "2024-03-06");

            // The unparseable second time makes the call return something other than the success
            // message. The 08:00 punch stays saved and 12:00 is never applied.
            Assert.NotEqual("Record Save Successfully", Punch(7, 0, "2024-03-06 08:00:00", "not a date", "2024-03-06 12:00:00"));

            var header = Header(id);
            Assert.Equal(DateTime.Parse("2024-03-06 08:00:00"), header.TimeIN);
            Assert.Null(header.TimeOut);
        }

        [Fact]
        public void PunchWithoutHeaderChangesNothingOnceAnEarlierDayIsOpen()
        {
            AddHeader(7, "2024-03-06", "2024-03-06 08:00:00");
            int today = AddHeader(7, "2024-03-07");

            // The 03-08 punch has no header of its own. The test expects only the 03-07 punch to
            // land, on that day's header.
            Assert.Equal("Record Save Successfully", Punch(7, 0, "2024-03-08 08:00:00", "2024-03-07 08:00:00"));

            Assert.Equal(DateTime.Parse("2024-03-07 08:00:00"), Header(today).TimeIN);
        }
        #endregion

        #region AttendanceMachineGapsPolicy
        [Theory]
        [InlineData(0, "2024-03-07 08:00:00", null)]
        [InlineData(1, "2024-03-07 00:01:00", "2024-03-07 08:00:00")]
        public void OpenEarlierDayClosesAtMidnightAndInOutOneCarriesOver(int inOut, string todayIn, string todayOut)
        {
            int yesterday = AddHeader(7, "2024-03-06", "2024-03-06 08:00:00");
            int today = AddHeader(7, "2024-03-07");

            // In both cases yesterday closes at 23:59 (08:00–23:59 is 15.98h, capped at 8
            // working). With In_Out 0, today opens at the punch time. With In_Out 1, today opens
            // at 00:01 and the punch becomes TimeOut.
            Assert.Equal("Record Save Successfully", Punch(7, inOut, "2024-03-07 08:00:00"));

            Assert.Equal(DateTime.Parse("2024-03-06 23:59:00"), Header(yesterday).TimeOut);
            Assert.Equal(8m, Header(yesterday).Working_hours);
            Assert.Equal(DateTime.Parse(todayIn), Header(today).TimeIN);
            Assert.Equal(todayOut == null ? (DateTime?)null : DateTime.Parse(todayOut), Header(today).TimeOut);
        }

        [Fact]
        public void ClosingAnEarlierDetailRowRecountsItsOwnHeader()
        {
            // The header for employee 7 is inserted first, so employee 8's headers do not share
            // its Ids.
            AddHeader(7, "2024-03-06");
            int yesterday = AddHeader(8, "2024-03-06");
            Punch(8, 0, "2024-03-06 08:00:00", "2024-03-06 12:00:00", "2024-03-06 13:00:00");
            AddHeader(8, "2024-03-07");

            Assert.Equal("Record Save Successfully", Punch(8, 0, "2024-03-07 08:00:00"));

            var header = Header(yesterday);
            Assert.Equal(DateTime.Parse("2024-03-06 23:59:00"), Assert.Single(header.civ_EmpAttendanceList).TimeOut);
            Assert.Equal(8m, header.Working_hours);
            // Header 08:00–12:00 (4h) plus the detail 13:00–23:59 (10.98h) gives 14.98. Working
            // hours cap at 8, and overtime is 14.98 − 9 = 5.98.
            Assert.Equal(5.98m, header.OverTime);
        }
        #endregion

        #region Hours
        [Theory]
        [InlineData(10.5, "8", "1.5")]
        [InlineData(7, "6", "")]
        [InlineData(4, "4", "")]
        public void LunchHourComesOffFromFiveAndOvertimeStartsAtNine(decimal total, string working, string overTime)
        {
            Assert.Equal(new[] { working, overTime }, new AttendanceRealTimeUpdate().calculateLaunchHour(total));
        }

        [Fact]
        public void TotalHoursAddClosedHeaderAndDetailSpans()
        {
            int id = AddHeader(7, "2024-03-06", "2024-03-06 07:00:00");
            using (var db = new RealTimeDB())
            {
                db.civ_EmpAttendance.Find(id).TimeOut = DateTime.Parse("2024-03-06 12:00:00");
                db.civ_EmpAttendanceList.Add(new civ_EmpAttendanceList { EmpAttdIDFk = id, TimeIn = DateTime.Parse("2024-03-06 13:00:00"), TimeOut = DateTime.Parse("2024-03-06 18:30:00") });
                // This detail row has no TimeOut, and the expected totals leave it out.
                db.civ_EmpAttendanceList.Add(new civ_EmpAttendanceList { EmpAttdIDFk = id, TimeIn = DateTime.Parse("2024-03-06 19:00:00") });
                db.SaveChanges();
            }

            new AttendanceRealTimeUpdate().UpdateTotalHours(id);

            Assert.Equal(8m, Header(id).Working_hours);
            // 07:00–12:00 (5h) plus 13:00–18:30 (5.5h) gives 10.5, which splits into 8 working and
            // 1.5 overtime.
            Assert.Equal(1.5m, Header(id).OverTime);
        }
        #endregion

        #region Helper
        [Fact]
        public void DateHelpersReadTheirFormatsAndRefuseOthers()
        {
            // Surrounding spaces are accepted, and the date is read as year, month, day.
            Assert.Equal(new DateTime(2024, 3, 7), Helper.DateConvertionFromYYMMDD(" 2024-03-07 "));
            Assert.Equal(new DateTime(2024, 3, 7, 14, 5, 9), Helper.DateTimeConvertion("03/07/2024 2:05:09 PM"));
            // A slash-separated day-first date is refused with a FormatException rather than read
            // another way.
            Assert.Throws<FormatException>(() => Helper.DateConvertionFromYYMMDD("07/03/2024"));
        }
        #endregion
    }
}
