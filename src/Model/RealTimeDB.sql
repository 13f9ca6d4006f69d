-- The two tables that RealTimeDB.edmx maps, as SQLite creates them.
create table civ_EmpAttendance (
    Id integer primary key,
    IsAvailable bit not null,
    Bonus_hours decimal,
    Pelanty_hours decimal,
    Working_hours decimal,
    OverTime decimal,
    Comments nvarchar,
    Created_date datetime,
    MateIDFK int,
    EmpIDFK int not null,
    CompanyIDFK int not null,
    ProjectIDFK int not null,
    TimeIN datetime,
    TimeOut datetime,
    HourRate decimal,
    OverTimeRate decimal,
    IsApproved bit not null,
    BOQItemIDFK int
);

create table civ_EmpAttendanceList (
    Id integer primary key,
    TimeIn datetime,
    TimeOut datetime,
    EmpAttdIDFk int not null references civ_EmpAttendance (Id)
);
