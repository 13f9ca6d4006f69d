/*
 * Entity Framework context whose connection string named RealTimeDB must carry the model mapping,
 * since OnModelCreating throws instead of building a code-first model.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace AttendanceRealTimeUpdate.Model
{
    public class RealTimeDB : DbContext
    {
        public RealTimeDB()
            : base("name=RealTimeDB")
        {
        }
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }

        public virtual DbSet<civ_EmpAttendance> civ_EmpAttendance { get; set; }
        public virtual DbSet<civ_EmpAttendanceList> civ_EmpAttendanceList { get; set; }

    }
}
