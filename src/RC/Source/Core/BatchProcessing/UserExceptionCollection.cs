using System.Data;
using Npgsql;
using Welririx.Core.Business;

namespace Welririx.Core.BatchProcessing
{
  /// <summary>
  /// The batch schedules whose last runs left exceptions
  /// </summary>
  public interface IUserExceptionCollection
  {
    Result GetBatchProcessException(ref DataSet p_dsExceptions);
  }

  /// <summary>
  /// Loads the batch schedules whose last runs left exceptions
  /// </summary>
  public class UserExceptionCollection : IUserExceptionCollection
  {
    /// <summary>
    /// Loads the schedules with exceptions that are not in Error
    /// </summary>
    /// <param name="p_dsExceptions">Gets one table of those schedules</param>
    /// <returns>Result</returns>
    public Result GetBatchProcessException(ref DataSet p_dsExceptions)
    {
      Result l_Result = Result.Success;
      DataSet l_dsExceptions = new DataSet();

      // Schedules already set to Error drop out of the list. ORDER BY fixes the row order, and
      // callers pick rows by index.
      l_Result += BatchDatabase.Execute(this, "SELECT PROCESSTYPE, RUNKEY, EXCEPTIONCOUNT, SCHEDULEKEY, TASKSTATUS, LASTINVOCATIONSTATUS, LASTERRORMESSAGE"
        + " FROM batch_schedule WHERE EXCEPTIONCOUNT > 0 AND SCHEDULE_STATUS <> " + (int)BatchScheduleStatus.Error + " ORDER BY SCHEDULEKEY", p_Command =>
      {
        // Fill adds a single table to the set.
        new NpgsqlDataAdapter(p_Command).Fill(l_dsExceptions);
        return Result.Success;
      });
      // The caller always gets a new DataSet. After a database problem it has no tables.
      p_dsExceptions = l_dsExceptions;

      return l_Result;
    }
  }
}
