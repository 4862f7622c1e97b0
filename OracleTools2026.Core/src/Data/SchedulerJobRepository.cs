/*
 * Loads every scheduler job visible to the session in one query and maps each row into a
 * SchedulerJob. The query joins the job view with ALL_OBJECTS to add creation and last DDL times.
 * A new connection is opened for each call and disposed together with its command and reader. NULL
 * columns become empty strings, null dates or zero counts through the OracleExtensions helpers.
 * The two staleness flags are computed by the database rather than on the client.
 */
using OracleTools2026.Models;
using OracleTools2026.Settings;
using Oracle.ManagedDataAccess.Client;

namespace OracleTools2026.Data;

public sealed class SchedulerJobRepository(IOracleSession session)
{
    private readonly IOracleSession _session = session;

    public async Task<IReadOnlyList<SchedulerJob>> GetJobsAsync(
        CancellationToken cancellationToken = default)
    {
        OracleConnection connection = await _session.OpenConnectionAsync(cancellationToken);
        try
        {
            // The column order in this SELECT defines the ordinals 0–21 read below, so adding or
            // moving a column means renumbering every reader call. Start and next-run timestamps
            // are converted to the session time zone and cast to DATE, so they arrive as DateTime.
            // The CASE flags compare against SYSTIMESTAMP on the server: a next run due more than
            // one minute ago gives PAST_NEXT_RUN_DATE = 1. Enabled jobs come first ('TRUE' sorts
            // after 'FALSE' descending), then the most recently started, with never-started jobs
            // last.
            OracleCommand command = connection.CreateTextCommand("SELECT O.CREATED,\r\n       O.LAST_DDL_TIME,\r\n       J.OWNER,\r\n       J.JOB_NAME,\r\n       J.JOB_ACTION,\r\n       J.ENABLED,\r\n       J.JOB_TYPE,\r\n       J.PROGRAM_OWNER,\r\n       J.PROGRAM_NAME,\r\n       J.SCHEDULE_OWNER,\r\n       J.SCHEDULE_NAME,\r\n       J.SCHEDULE_TYPE,\r\n       J.REPEAT_INTERVAL,\r\n       CAST(J.LAST_START_DATE AT TIME ZONE SESSIONTIMEZONE AS DATE) AS LAST_START_DATE,\r\n       J.LAST_RUN_DURATION,\r\n       CAST(J.NEXT_RUN_DATE AT TIME ZONE SESSIONTIMEZONE AS DATE) AS NEXT_RUN_DATE,\r\n       J.RUN_COUNT,\r\n       J.FAILURE_COUNT,\r\n       J.COMMENTS,\r\n       J.STATE,\r\n       CASE WHEN J.NEXT_RUN_DATE < SYSTIMESTAMP - INTERVAL '1' MINUTE THEN 1 ELSE 0 END AS PAST_NEXT_RUN_DATE,\r\n       CASE WHEN J.LAST_START_DATE < SYSTIMESTAMP - INTERVAL '1' HOUR THEN 1 ELSE 0 END AS STARTED_OVER_AN_HOUR_AGO\r\nFROM ALL_SCHEDULER_JOBS J\r\n     INNER JOIN ALL_OBJECTS O\r\n        ON O.OWNER = J.OWNER\r\n       AND O.OBJECT_NAME = J.JOB_NAME\r\n       AND O.OBJECT_TYPE = 'JOB'\r\nORDER BY J.ENABLED DESC, J.LAST_START_DATE DESC NULLS LAST");
            try
            {
                OracleDataReader reader = await command.ExecuteReaderAsync(cancellationToken);
                try
                {
                    List<SchedulerJob> jobs = new List<SchedulerJob>();
                    while (await reader.ReadAsync(cancellationToken))
                    {
                        DateTime? created = OracleExtensions.GetDateTimeOrNull(reader, 0);
                        DateTime? lastDdlTime = OracleExtensions.GetDateTimeOrNull(reader, 1);
                        string owner = OracleExtensions.GetStringOrEmpty(reader, 2);
                        string jobName = OracleExtensions.GetStringOrEmpty(reader, 3);
                        string jobAction = OracleExtensions.GetStringOrEmpty(reader, 4);
                        // ENABLED is text in the view, and anything other than TRUE, including
                        // NULL, maps to false.
                        bool enabled = OracleExtensions.GetStringOrEmpty(reader, 5).Equals("TRUE", StringComparison.OrdinalIgnoreCase);
                        string jobType = OracleExtensions.GetStringOrEmpty(reader, 6);
                        string programOwner = OracleExtensions.GetStringOrEmpty(reader, 7);
                        string programName = OracleExtensions.GetStringOrEmpty(reader, 8);
                        string scheduleOwner = OracleExtensions.GetStringOrEmpty(reader, 9);
                        string scheduleName = OracleExtensions.GetStringOrEmpty(reader, 10);
                        string scheduleType = OracleExtensions.GetStringOrEmpty(reader, 11);
                        string repeatInterval = OracleExtensions.GetStringOrEmpty(reader, 12);
                        DateTime? lastStartDate = OracleExtensions.GetDateTimeOrNull(reader, 13);
                        // LAST_RUN_DURATION is an interval read directly as a TimeSpan; a NULL
                        // value stays null.
                        TimeSpan? lastRunDuration = !reader.IsDBNull(14) ? new TimeSpan?(reader.GetTimeSpan(14)) : new TimeSpan?();
                        DateTime? nextRunDate = OracleExtensions.GetDateTimeOrNull(reader, 15);
                        // Counts are read through GetInt64OrZero, so a NULL count is reported as
                        // 0.
                        long runCount = OracleExtensions.GetInt64OrZero(reader, 16);
                        long failureCount = OracleExtensions.GetInt64OrZero(reader, 17);
                        // Never null here despite the string? type, since missing comments come
                        // back as an empty string.
                        string? comments = OracleExtensions.GetStringOrEmpty(reader, 18);
                        string status = OracleExtensions.GetStringOrEmpty(reader, 19);
                        // The server emits 1 or 0, so comparing with 1 turns each flag into a
                        // bool. A NULL also reads as 0 and therefore false.
                        bool pastNextRunDate = OracleExtensions.GetInt64OrZero(reader, 20) == 1L;
                        bool startedMoreThanOneHourAgo = OracleExtensions.GetInt64OrZero(reader, 21) == 1L;
                        jobs.Add(
                            new SchedulerJob(
                                created,
                                lastDdlTime,
                                owner,
                                jobName,
                                jobAction,
                                enabled,
                                jobType,
                                programOwner,
                                programName,
                                scheduleOwner,
                                scheduleName,
                                scheduleType,
                                repeatInterval,
                                lastStartDate,
                                lastRunDuration,
                                nextRunDate,
                                runCount,
                                failureCount,
                                comments,
                                status,
                                pastNextRunDate,
                                startedMoreThanOneHourAgo));
                    }
                    // Returned inside the reader's try, so the reader, command and connection are
                    // disposed in that order after the list is built.
                    return jobs;
                }
                finally
                {
                    if (reader != null)
                        await reader.DisposeAsync();
                }
            }
            finally
            {
                if (command != null)
                    await command.DisposeAsync();
            }
        }
        finally
        {
            if (connection != null)
                await connection.DisposeAsync();
        }
    }
}
