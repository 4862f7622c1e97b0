/*
 * Loads every scheduler job visible to the session in one query and maps each row into a
 * SchedulerJob. The query joins the job view with ALL_OBJECTS to add creation and last DDL times.
 * A new connection is opened for each call and disposed together with its command and reader. NULL
 * columns become empty strings, null dates or zero counts through the OracleExtensions helpers.
 * The two staleness flags are computed by the database rather than on the client.
 */
using OracleTools2026.Models;
using Oracle.ManagedDataAccess.Client;

namespace OracleTools2026.Data;

public sealed class SchedulerJobRepository(IOracleSession session)
{
    private readonly IOracleSession _session = session;

    public async Task<IReadOnlyList<SchedulerJob>> GetJobsAsync(
        CancellationToken cancellationToken = default)
    {
        await using OracleConnection connection = await _session.OpenConnectionAsync(cancellationToken);
        // The column order in this SELECT defines the ordinals 0–21 read below, so adding or
        // moving a column means renumbering every reader call. Start and next-run timestamps
        // are converted to the session time zone and cast to DATE, so they arrive as DateTime.
        // The CASE flags compare against SYSTIMESTAMP on the server: a next run due more than
        // one minute ago gives PAST_NEXT_RUN_DATE = 1. Enabled jobs come first ('TRUE' sorts
        // after 'FALSE' descending), then the most recently started, with never-started jobs
        // last.
        await using OracleCommand command = connection.CreateTextCommand("SELECT O.CREATED,\r\n       O.LAST_DDL_TIME,\r\n       J.OWNER,\r\n       J.JOB_NAME,\r\n       J.JOB_ACTION,\r\n       J.ENABLED,\r\n       J.JOB_TYPE,\r\n       J.PROGRAM_OWNER,\r\n       J.PROGRAM_NAME,\r\n       J.SCHEDULE_OWNER,\r\n       J.SCHEDULE_NAME,\r\n       J.SCHEDULE_TYPE,\r\n       J.REPEAT_INTERVAL,\r\n       CAST(J.LAST_START_DATE AT TIME ZONE SESSIONTIMEZONE AS DATE) AS LAST_START_DATE,\r\n       J.LAST_RUN_DURATION,\r\n       CAST(J.NEXT_RUN_DATE AT TIME ZONE SESSIONTIMEZONE AS DATE) AS NEXT_RUN_DATE,\r\n       J.RUN_COUNT,\r\n       J.FAILURE_COUNT,\r\n       J.COMMENTS,\r\n       J.STATE,\r\n       CASE WHEN J.NEXT_RUN_DATE < SYSTIMESTAMP - INTERVAL '1' MINUTE THEN 1 ELSE 0 END AS PAST_NEXT_RUN_DATE,\r\n       CASE WHEN J.LAST_START_DATE < SYSTIMESTAMP - INTERVAL '1' HOUR THEN 1 ELSE 0 END AS STARTED_OVER_AN_HOUR_AGO\r\nFROM ALL_SCHEDULER_JOBS J\r\n     INNER JOIN ALL_OBJECTS O\r\n        ON O.OWNER = J.OWNER\r\n       AND O.OBJECT_NAME = J.JOB_NAME\r\n       AND O.OBJECT_TYPE = 'JOB'\r\nORDER BY J.ENABLED DESC, J.LAST_START_DATE DESC NULLS LAST");
        await using OracleDataReader reader = await command.ExecuteReaderAsync(cancellationToken);
        List<SchedulerJob> jobs = new List<SchedulerJob>();
        while (await reader.ReadAsync(cancellationToken))
        {
            DateTime? created = reader.GetDateTimeOrNull(0);
            DateTime? lastDdlTime = reader.GetDateTimeOrNull(1);
            string owner = reader.GetStringOrEmpty(2);
            string jobName = reader.GetStringOrEmpty(3);
            string jobAction = reader.GetStringOrEmpty(4);
            // ENABLED is text in the view, and anything other than TRUE, including
            // NULL, maps to false.
            bool enabled = reader.GetStringOrEmpty(5).Equals("TRUE", StringComparison.OrdinalIgnoreCase);
            string jobType = reader.GetStringOrEmpty(6);
            string programOwner = reader.GetStringOrEmpty(7);
            string programName = reader.GetStringOrEmpty(8);
            string scheduleOwner = reader.GetStringOrEmpty(9);
            string scheduleName = reader.GetStringOrEmpty(10);
            string scheduleType = reader.GetStringOrEmpty(11);
            string repeatInterval = reader.GetStringOrEmpty(12);
            DateTime? lastStartDate = reader.GetDateTimeOrNull(13);
            // LAST_RUN_DURATION is an interval read directly as a TimeSpan; a NULL
            // value stays null.
            TimeSpan? lastRunDuration = !reader.IsDBNull(14) ? reader.GetTimeSpan(14) : null;
            DateTime? nextRunDate = reader.GetDateTimeOrNull(15);
            // Counts are read through GetInt64OrZero, so a NULL count is reported as
            // 0.
            long runCount = reader.GetInt64OrZero(16);
            long failureCount = reader.GetInt64OrZero(17);
            // Missing comments come back as an empty string.
            string comments = reader.GetStringOrEmpty(18);
            string status = reader.GetStringOrEmpty(19);
            // The server emits 1 or 0, so comparing with 1 turns each flag into a
            // bool. A NULL also reads as 0 and therefore false.
            bool pastNextRunDate = reader.GetInt64OrZero(20) == 1L;
            bool startedMoreThanOneHourAgo = reader.GetInt64OrZero(21) == 1L;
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
        // The reader, command and connection are disposed in that order after the list is
        // built.
        return jobs;
    }
}
