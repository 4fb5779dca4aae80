namespace Welririx.Core.BatchProcessing
{
  /// <summary>
  /// The batch processes whose exceptions are reviewed; the values are batch_schedule.PROCESSTYPE
  /// </summary>
  public enum UserExceptionProcessType
  {
    /// <summary>
    /// These numbers are stored in batch_schedule, so renumbering them changes the meaning of
    /// existing rows.
    /// </summary>
    BulkBilling = 1,
    PaymentExtractProcess = 2,
    PenaltyProcess = 3,
    DirectDebit = 4,
    Other = 5
  }

  /// <summary>
  /// The status of a batch task; the values are batch_schedule.TASKSTATUS
  /// </summary>
  public enum BatchTaskStatus
  {
    Ready = 0,
    Running = 1,
    Stopped = 2
  }

  /// <summary>
  /// How the last run of a batch task ended; the values are batch_schedule.LASTINVOCATIONSTATUS
  /// </summary>
  public enum BatchTaskLastInvocationStatus
  {
    Succeeded = 0,
    Failed = 1,
    Aborted = 2
  }

  /// <summary>
  /// The status of a batch schedule; the values are batch_schedule.SCHEDULE_STATUS
  /// </summary>
  public enum BatchScheduleStatus
  {
    /// <summary>
    /// Schedules in this status are left out of the exceptions list.
    /// </summary>
    Error = 2
  }
}
