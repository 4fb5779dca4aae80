/*
 * Reads and writes the SCHEDULE_STATUS of one batch_schedule row, picked by ScheduleKey, so
 * callers set ScheduleKey before calling LoadByKey or Update. Each call goes through
 * BatchDatabase.Execute, which opens its own connection and turns any database exception into a
 * failed Result. A key that matches no row also fails the Result, with a message naming the
 * method.
 */
using Welririx.Core.Business;

namespace Welririx.Core.BatchProcessing
{
  /// <summary>
  /// A batch schedule
  /// </summary>
  public interface ISchedule
  {
    int ScheduleKey { get; set; }

    BatchScheduleStatus ScheduleStatus { get; set; }

    Result LoadByKey();

    Result Update();
  }

  /// <summary>
  /// A batch schedule, a row of batch_schedule
  /// </summary>
  public class Schedule : ISchedule
  {
    public int ScheduleKey { get; set; }

    public BatchScheduleStatus ScheduleStatus { get; set; }

    /// <summary>
    /// Loads the schedule of ScheduleKey
    /// </summary>
    /// <returns>Result</returns>
    public Result LoadByKey()
    {
      Result l_Result = Result.Success;

      l_Result += BatchDatabase.Execute(this, "SELECT SCHEDULE_STATUS FROM batch_schedule WHERE SCHEDULEKEY = " + ScheduleKey, p_Command =>
      {
        object l_objStatus = p_Command.ExecuteScalar();
        // ExecuteScalar gives null only when no row matches; a NULL column comes back as DBNull,
        // which CastToInt turns into int.MinValue.
        if (l_objStatus == null)
        {
          return NotFound("LoadByKey()");
        }
        ScheduleStatus = (BatchScheduleStatus)Converter.CastToInt(l_objStatus);
        return Result.Success;
      });

      return l_Result;
    }

    /// <summary>
    /// Writes the ScheduleStatus of the schedule back
    /// </summary>
    /// <returns>Result</returns>
    public Result Update()
    {
      Result l_Result = Result.Success;

      l_Result += BatchDatabase.Execute(this, "UPDATE batch_schedule SET SCHEDULE_STATUS = " + (int)ScheduleStatus + " WHERE SCHEDULEKEY = " + ScheduleKey, p_Command =>
      {
        // ExecuteNonQuery returns the count of rows changed, so 0 means no schedule has this key.
        return p_Command.ExecuteNonQuery() == 0 ? NotFound("Update()") : Result.Success;
      });

      return l_Result;
    }

    /// <summary>
    /// The method name is put in the message so the two failures can be told apart.
    /// </summary>
    private Result NotFound(string p_sMethod)
    {
      return new Result(this, 1, ResultSeverity.Error, "No batch schedule " + ScheduleKey + " in " + p_sMethod + ".");
    }
  }
}
