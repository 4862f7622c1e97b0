/*
 * Tests of the data layer that need no running database. They check how an OracleSession behaves
 * when no connection can be made, which aliases the tnsnames reader returns, how ScriptRunner
 * trims the end of a statement, and when identifiers get quoted. ClosedPort is also used by other
 * test classes to get a loopback port that nothing listens on.
 */
using System.Net;
using System.Net.Sockets;
using Oracle.ManagedDataAccess.Client;
using OracleTools2026.Data;
using OracleTools2026.Models;

namespace OracleTools2026.Tests;

public class DataTests
{
    /// <summary>
    /// Binding to port 0 lets the operating system pick a free loopback port. The listener is
    /// stopped straight away, so the returned port refuses connections until something else binds
    /// it.
    /// </summary>
    internal static int ClosedPort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public async Task OracleSession_failed_connect_changes_nothing()
    {
        var settings = new MemorySettings();
        var session = new OracleSession(settings);
        var raised = false;
        session.ConnectionChanged += (_, _) => raised = true;

        // Before any login, asking for an open connection fails with InvalidOperationException
        // instead of trying to connect.
        await Assert.ThrowsAsync<InvalidOperationException>(() => session.OpenConnectionAsync());
        var connection = new ConnectionInfo("scott", "tiger", $"127.0.0.1:{ClosedPort()}/XE", DbaPrivilege.Normal);
        // The connect targets a port with no listener, so the Oracle client throws. The asserts
        // below check that the failure left no current connection, raised no event and wrote
        // nothing to settings.
        await Assert.ThrowsAsync<OracleException>(() => session.ConnectAsync(connection));

        Assert.Null(session.Current);
        Assert.False(session.IsConnected);
        Assert.False(raised);
        Assert.Empty(settings.Values);
    }

    [Fact]
    public void TnsNamesParser_reads_top_level_aliases_only()
    {
        var path = Path.Combine(Path.GetTempPath(), $"tnsnames-{Guid.NewGuid():N}.ora");
        File.WriteAllText(path, """
            # comment = NOT_AN_ALIAS
            prod, prod_alt =
              (DESCRIPTION =
                (ADDRESS_LIST = (ADDRESS = (PROTOCOL = TCP)(HOST = h1)(PORT = 1521)))
                (CONNECT_DATA = (SERVICE_NAME = prod)))
            DEV = (DESCRIPTION = (ADDRESS = (HOST = h2)) (CONNECT_DATA = (SID = dev))) # DEV2 = x
            prod = (DESCRIPTION = (ADDRESS = (HOST = h3)))
            """);
        try
        {
            // The expected list shows the rules. A comma gives several aliases, '#' starts a
            // comment even at the end of a line, names inside parentheses are skipped, names are
            // upper-cased, a repeated alias appears once, and the result is sorted.
            Assert.Equal(["DEV", "PROD", "PROD_ALT"], TnsNamesParser.ReadAliases(path));
        }
        finally
        {
            File.Delete(path);
        }

        // Once the file is deleted, reading the missing path gives an empty list instead of
        // throwing.
        Assert.Empty(TnsNamesParser.ReadAliases(path));
    }

    /// <summary>
    /// Plain SQL loses trailing whitespace, a closing '/' line and every trailing semicolon. A
    /// block that starts with BEGIN, DECLARE or CREATE PACKAGE BODY keeps its final ';'.
    /// </summary>
    [Theory]
    [InlineData("SELECT 1 FROM DUAL;\r\n/\r\n", "SELECT 1 FROM DUAL")]
    [InlineData("  update t set a = 1;;  \n\n", "update t set a = 1")]
    [InlineData("BEGIN\n  NULL;\nEND;\n/", "BEGIN\n  NULL;\nEND;")]
    [InlineData("declare x number; begin null; end;", "declare x number; begin null; end;")]
    [InlineData("create or replace package body p is\nend p;\n/\n", "create or replace package body p is\nend p;")]
    public void ScriptRunner_normalizes_the_statement_tail(string sql, string expected)
    {
        Assert.Equal(expected, ScriptRunner.NormalizeStatement(sql));
    }

    [Fact]
    public void QuoteIfNeeded_quotes_reserved_words_and_names_outside_the_plain_pattern()
    {
        // Names that match the plain pattern are left unquoted and joined with a dot. A reserved
        // word and a mixed-case name get double quotes.
        Assert.Equal("HR.EMP", "HR".QuoteIfNeeded("EMP"));
        Assert.Equal("\"DATE\", \"Level\"", "DATE".QuoteIfNeeded() + ", " + "Level".QuoteIfNeeded());
    }
}
