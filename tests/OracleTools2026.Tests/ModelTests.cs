/*
 * Unit tests of model and formatting types that need no database. They cover splitting the
 * privilege out of a user name and building connection strings, parsing and formatting server
 * addresses, SchedulerJob health, and the texts the grids display and copy.
 */
using OracleTools2026.Formatting;
using OracleTools2026.Models;

namespace OracleTools2026.Tests;

public class ModelTests
{
    [Fact]
    public void ConnectionInfo_keeps_the_privilege_in_the_stored_user_and_the_connection_string()
    {
        // Whitespace is trimmed, and the "as" keyword and the privilege name are matched without
        // case. A null user gives an empty user and Normal.
        var (user, privilege) = ConnectionInfo.SplitUser("  sys As SysDba ");
        Assert.Equal(("sys", DbaPrivilege.SysDba), (user, privilege));
        Assert.Equal(("", DbaPrivilege.Normal), ConnectionInfo.SplitUser(null));

        // The password contains ';', a double quote and a single quote to exercise escaping. The
        // data source contains a newline and indentation.
        var connection = new ConnectionInfo(user, "a;b\"c'", "(DESCRIPTION=\n   (ADDRESS=(HOST=h)))", privilege);
        Assert.Equal("sys AS SYSDBA", connection.StoredUser);
        Assert.Equal(("sys", DbaPrivilege.SysDba), ConnectionInfo.SplitUser(connection.StoredUser));
        // DisplayName collapses the newline and the following indentation of the data source into
        // one space.
        Assert.Equal("sys AS SYSDBA@(DESCRIPTION= (ADDRESS=(HOST=h)))", connection.DisplayName);

        // Parsing the built string back with the Oracle builder recovers the exact password and
        // the privilege.
        var built = new Oracle.ManagedDataAccess.Client.OracleConnectionStringBuilder(connection.BuildConnectionString());
        Assert.Equal("a;b\"c'", built.Password);
        Assert.Equal("SYSDBA", built.DBAPrivilege);
        // With the Normal privilege, no DBA Privilege key is written.
        Assert.DoesNotContain("DBA Privilege", new ConnectionInfo("scott", "x", "PROD", DbaPrivilege.Normal).BuildConnectionString());

        Assert.True(connection.IsComplete);
        // A whitespace-only password makes the connection incomplete.
        Assert.False(new ConnectionInfo("scott", " ", "PROD", DbaPrivilege.Normal).IsComplete);
    }

    [Fact]
    public void ServerAddress_round_trips_what_it_writes_and_rejects_the_rest()
    {
        Assert.True(ServerAddress.TryParse("dbhost:1522/ORCLPDB", out var ez));
        // Easy Connect host:port/service parses as a service name, not a SID, and formats back to
        // the same text.
        Assert.Equal(("dbhost", 1522, "ORCLPDB", false), (ez.Host, ez.Port, ez.ServiceName, ez.IsSid));
        Assert.Equal("dbhost:1522/ORCLPDB", ez.ToDataSource());

        var sid = new ServerAddress("10.0.0.5", 1521, "ORCL", isSid: true).ToDataSource();
        Assert.True(ServerAddress.IsDirect(sid));
        // The SID descriptor is still accepted after lower-casing and spacing out the parentheses,
        // and the name keeps the case it was given.
        Assert.True(ServerAddress.TryParse(sid.ToLowerInvariant().Replace("(", " ( "), out var parsed));
        Assert.Equal(("10.0.0.5", 1521, "orcl", true), (parsed.Host, parsed.Port, parsed.ServiceName, parsed.IsSid));

        Assert.False(ServerAddress.TryParse("PROD", out _));
        Assert.False(ServerAddress.IsDirect("PROD"));
        // A port above 65535 is rejected. A descriptor with two addresses cannot be held in one
        // ServerAddress and is rejected as well.
        Assert.False(ServerAddress.TryParse("dbhost:70000/ORCL", out _));
        Assert.False(ServerAddress.TryParse(
            "(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST=a)(PORT=1521))(ADDRESS=(PROTOCOL=TCP)(HOST=b)(PORT=1521)))(CONNECT_DATA=(SERVICE_NAME=X)))", out _));
    }

    /// <summary>
    /// A disabled job reports Disabled even while running for over an hour. Past its next run while
    /// SCHEDULED is Overdue, and RUNNING for over an hour is LongRunning. The over-an-hour flag
    /// alone, without RUNNING, stays Ok.
    /// </summary>
    [Theory]
    [InlineData(false, false, "RUNNING", true, SchedulerJobHealth.Disabled)]
    [InlineData(true, true, "SCHEDULED", false, SchedulerJobHealth.Overdue)]
    [InlineData(true, false, "RUNNING", true, SchedulerJobHealth.LongRunning)]
    [InlineData(true, false, "SCHEDULED", true, SchedulerJobHealth.Ok)]
    [InlineData(true, false, "RUNNING", false, SchedulerJobHealth.Ok)]
    public void SchedulerJob_health_follows_its_flags(bool enabled, bool pastNextRun, string state, bool startedOverAnHourAgo, SchedulerJobHealth expected)
    {
        var job = new SchedulerJob(null, null, "HR", "J", "", enabled, "", "", "", "", "", "", "", null, null, null,
            0, 0, null, state, pastNextRun, startedOverAnHourAgo);
        Assert.Equal(expected, job.Health);
    }

    [Fact]
    public void DisplayFormat_and_TabularText_write_the_grid_texts()
    {
        // Dates are written day/month/year with 24-hour time. A duration of a day or more gets a
        // days prefix: 2 days 1:02:03 gives "2.01:02:03".
        Assert.Equal("05/03/2026 14:07:09", DisplayFormat.Date(new DateTime(2026, 3, 5, 14, 7, 9)));
        Assert.Equal("", DisplayFormat.Date(null));
        Assert.Equal("01:02:03", DisplayFormat.Duration(new TimeSpan(1, 2, 3)));
        Assert.Equal("2.01:02:03", DisplayFormat.Duration(new TimeSpan(2, 1, 2, 3)));
        Assert.Equal("512 B", DisplayFormat.Bytes(512));
        // Below 1024 the size is whole bytes. Above that it has two decimals with a comma: 1536 /
        // 1024 = 1.5 gives "1,50 KB", and 2 << 30 bytes gives "2,00 GB".
        Assert.Equal("1,50 KB", DisplayFormat.Bytes(1536));
        Assert.Equal("2,00 GB", DisplayFormat.Bytes(2L << 30));
        Assert.Equal("", DisplayFormat.Value(DBNull.Value));

        // Tabs and CR/LF inside a cell become spaces, so each row stays one tab-separated line.
        // Rows are joined with CRLF.
        Assert.Equal("A\tB\r\nx y\tz w",
            TabularText.Build(["A", "B"], [["x\ty", "z\r\nw"]]));
    }
}
