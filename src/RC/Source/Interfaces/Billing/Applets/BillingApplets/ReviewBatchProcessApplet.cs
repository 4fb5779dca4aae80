using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using Welririx.Core.Business;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.Core.ServerApplication;
using Welririx.Core.AccessControl;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Welririx.Core.BatchProcessing
{
  /// <summary>
  /// Shows batch process exceptions in a to-do list grid, opens the info viewer that fits a run's
  /// process type, and removes an exception by changing its schedule's status. All methods add
  /// their outcomes to a Result instead of throwing.
  /// </summary>
  public class ReviewBatchProcessApplet : VisualApplet, IToDoList
  {
    #region ResultCodes
    /// <summary>
    /// Result Codes for this Applet
    /// </summary>
    public struct ResultCodesApplet
    {
      #region Operation Messages 100 -> 999
      /// <summary>search operation failed 
      /// <para>
      ///  cause: (99999: Database problem).
      ///	 action: (1. Try to perform this operation at a later time 2. Contact System Administrator)
      /// </para>
      /// </summary>
      public const long FAILEDOperation = 1;
      #endregion

      #region NULL Componennt 1000 -> 1999
      /// <summary> 
      /// one of the parent components is null
      ///	<para>
      ///	cause: (1. object is null 2. failed to instantiate object)
      ///	action: (1. Make sure that the defined object is a valid object 2. Contact System Administrator)
      ///	</para>
      /// </summary>
      public static long NULLComponent;
      #endregion
    }
    #endregion

    /// <summary>
    /// Monikers passed to NewComponent to create the business components.
    /// </summary>
    private const string m_USEREXCEPTIONCOLLECTIONMoniker = "Welririx.Core.BatchProcessing.UserExceptionCollection";
    private const string m_SCHEDULEMoniker = "Welririx.Core.BatchProcessing.Schedule";
    /// <summary>
    /// Message ids looked up through Strings.LoadLocalString in DisplayMessage.
    /// </summary>
    private const string m_INVALIDSELECTION = "InvalidSelection";
    private const string m_InfoviewerNotAvailable = "InfoviewerNotAvailable";

    /// <summary>
    /// Constructor
    /// </summary>
    public ReviewBatchProcessApplet()
    {
    }

    /// <summary>
    /// SetDefaultValues Method used to Set Applet Defaults
    /// </summary>
    /// <returns>Result</returns>
    protected override Result SetDefaultValues()
    {
      Result l_Result = Result.Success;

      l_Result += base.SetDefaultValues();

      return l_Result;
    }

    /// <summary>
    /// InitView
    /// </summary>
    /// <returns>Result</returns>
    public override Result InitView()
    {
      Result l_Result = Result.Success;

      return l_Result;
    }

    /// <summary>
    /// InitialLoad
    /// </summary>
    /// <returns>Result</returns>
    protected override Result InitialLoad()
    {
      Result l_Result = Result.Success;
            
      l_Result += base.InitialLoad();

      return l_Result;
    }

    /// <summary>
    /// Initializes the Review Batch Exceptions Grid
    /// </summary>
    /// <param name="p_UserExceptionGrid">The Review Batch Exceptions grid</param>
    /// <param name="p_objCurrentUser">The Current User</param>
    /// <param name="p_UserExceptionparameters">The parameters</param>
    /// <returns>Result</returns>
    public Result InitializeToDoListGrid(Grid p_UserExceptionGrid, IAccessUser p_objCurrentUser, StringDictionary p_UserExceptionparameters)
    {
      Result l_Result = Result.Success;

      //set grid properties
      p_UserExceptionGrid.ID = "grdUserException";//need to be same as the GridControl ID grdReviewUserException
      // Columns are cleared first so that calling this again does not add duplicate columns.
      p_UserExceptionGrid.Columns.Clear();
      p_UserExceptionGrid.RefreshRate = 0;
      // Zoom and remove read only SelectedRows[0], so multi-select stays off.
      p_UserExceptionGrid.MultiSelect = false;

      GridColumn column = new GridColumn("gcProcess", "Process");
      column.DataType = DataType.String;
      column.ToolTip = "Process";
      column.Width = new Unit(150, UnitType.Pixel);
      p_UserExceptionGrid.Columns.Add(column);

      column = new GridColumn("gcRun", "Run #");
      column.DataType = DataType.Int;
      column.Width = new Unit(85, UnitType.Pixel);
      column.ToolTip = "Run";
      // ZoomToDoListGrid is named here. Only the Run column carries it, which is why that method
      // checks for "gcRun".
      column.ZoomRule = "ZoomToDoListGrid";
      column.ZoomColumn = "gcRun";
      p_UserExceptionGrid.Columns.Add(column);

      // setting ZoomColumn (columns name need to match)
      p_UserExceptionGrid.KeyColumn = "gcRun";

      column = new GridColumn("gcErrorMessage", "Error Message");
      column.DataType = DataType.String;
      column.Width = new Unit(300, UnitType.Pixel);
      column.ToolTip = "Error Message";
      p_UserExceptionGrid.Columns.Add(column);

      column = new GridColumn("gcExceptionCount", "Exception Count");
      column.DataType = DataType.Int;
      column.Width = new Unit(65, UnitType.Pixel);
      column.ToolTip = "Exception Count";
      p_UserExceptionGrid.Columns.Add(column);

      column = new GridColumn("gcScheduleKey", "Schedule Key");
      column.DataType = DataType.Int;
      column.ToolTip = "Schedule key";
      // Hidden but required: RemoveItemFromGrid reads gcScheduleKey from the selected row.
      column.HideAlways = true;
      p_UserExceptionGrid.Columns.Add(column);

      //load data
      DataTable batchProcessExceptionTable = null;
      l_Result += LoadBatchException(out batchProcessExceptionTable);

      // add data
      if (l_Result.IsSuccess)
      {
        // Data is added only when loading succeeded. On failure the grid keeps its columns but has
        // no rows.
        l_Result += p_UserExceptionGrid.AddData(batchProcessExceptionTable);
      }

      return l_Result;
    }

    /// <summary>
    /// OnValidate
    /// </summary>
    /// <returns>Result</returns>
    public Result OnValidate()
    {
      Result l_Result = Result.Success;

      return l_Result;
    }

    /// <summary>
    /// Sets the Command for the Review Batch Exceptions grid
    /// </summary>
    /// <param name="p_objUserExceptionCommands">User Exception Commands</param>
    /// <returns>Result</returns>
    public Result PopulateToDoListActionCommands(MenuCommandCollection p_objUserExceptionCommands)
    {
      Result l_Result = Result.Success;

      // The second argument matches the name of OnDeleteClickedUpdateTaskLogStatus below, so keep
      // them in step.
      p_objUserExceptionCommands.Add(new MenuCommand("Remove Exception", "OnDeleteClickedUpdateTaskLogStatus"));

      return l_Result;
    }

    /// <summary>
    /// Updates the Review Batch Exceptions grid
    /// </summary>
    /// <param name="p_sReviewExceptionGridID">The Review Batch Exceptions Grid ID</param>
    /// <param name="p_gsUserExceptions">The Review Batch Exceptions Grid State</param>
    /// <param name="p_objCurrentUser">The Current User object</param>
    /// <param name="p_parameters">Parameters</param>
    /// <returns>Result</returns>
    public Result UpdateToDoListGrid(string p_sReviewExceptionGridID, GridState p_gsUserExceptions, IAccessUser p_objCurrentUser, StringDictionary p_parameters)
    {
      Result l_Result = Result.Success;

      return l_Result;
    }

    /// <summary>
    /// Handles zoom event on the Review Batch Exceptions grid
    /// </summary>
    /// <param name="p_sReviewExceptionGridID">The Review Batch Exceptions Grid ID</param>
    /// <param name="p_gsUserExceptions">The Review Batch Exceptions grid</param>
    /// <param name="p_objRunKey">The Run key of the selected row</param>
    /// <param name="p_sZoomColumn">The zoom column id</param>
    /// <param name="p_objCurrentUser">The Current User</param>
    /// <param name="p_parameters">The Parameter Dictionary</param>
    /// <returns>Result</returns>
    public Result ZoomToDoListGrid(string p_sReviewExceptionGridID, GridState p_gsUserExceptions, object p_objRunKey, string p_sZoomColumn, IAccessUser p_objCurrentUser, StringDictionary p_parameters)
    {
      Result l_Result = Result.Success;

      // Without a selected row, a run key and a zoom column this does nothing and still returns
      // success.
      if (p_gsUserExceptions != null && p_gsUserExceptions.SelectedRows.Count > 0 && p_objRunKey != null && p_sZoomColumn != NullDefault.StringDefault)
      {
        if (p_sZoomColumn.Equals("gcRun"))
        {
          // The gcProcess cell holds the enum name that LoadBatchException wrote with
          // Enum.GetName, so parsing it here recovers the process type. Enum.Parse is
          // case-sensitive by default.
          UserExceptionProcessType processType = (UserExceptionProcessType)Enum.Parse(typeof(UserExceptionProcessType), Converter.CastToString(p_gsUserExceptions.SelectedRows[0].Cells["gcProcess"].Value));
          switch (processType)
          {
            case UserExceptionProcessType.BulkBilling:
              l_Result += CallChildApplet("Welririx.Billing.BillRunInfoviewerApplet", null, p_objRunKey);
              break;
            case UserExceptionProcessType.PaymentExtractProcess:
              l_Result += CallChildApplet("Welririx.Billing.PaymentBatchInfoViewerApplet", null, p_objRunKey);
              break;
            case UserExceptionProcessType.PenaltyProcess:
              // The penalty and direct debit viewers get the run key as an int. The billing and
              // payment viewers get the key object as it came in.
              l_Result += CallChildApplet("Welririx.Billing.PenaltyInfoviewerApplet", null, Converter.CastToInt(p_objRunKey));
              break;
            case UserExceptionProcessType.DirectDebit:
              l_Result += CallChildApplet("Welririx.Billing.DirectDebitRunInfoviewerApplet", null, Converter.CastToInt(p_objRunKey));
              break;
            // Any other process type shows the InfoviewerNotAvailable message instead of opening a
            // viewer.
            default:
              l_Result += DisplayMessage(m_InfoviewerNotAvailable);
              break;
          }
        }
      }

      return l_Result;
    }

    /// <summary>
    /// When the remove exception button is clicked.
    /// sets the batch_schedule.SCHEDULE_STATUS to 2 so that it won't be checked again in the next schedule check
    /// </summary>
    /// <param name="p_sUserExceptionGrid">The Review User Exception grid</param>
    /// <returns>Result</returns>
    public Result OnDeleteClickedUpdateTaskLogStatus(string p_sUserExceptionGrid)
    {
      Result l_Result = Result.Success;

      // A null value means the grid control could not be found, and that is reported as a
      // FAILEDOperation error.
      object l_gridState = GetControlValueContaining(p_sUserExceptionGrid);

      //check the control value is not null.
      if (l_gridState != null)
      {
        l_Result += RemoveItemFromGrid(l_gridState);
      }
      else
      {
        l_Result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Could not find the Review Batch Exceptions List in OnDeleteClickedUpdateTaskLogStatus().");
      }

      return l_Result;
    }
    #region Private methods

    /// <summary>
    /// Loads the batch process exceptions
    /// </summary>
    /// <param name="batchProcessExceptionTable">DataTable to fill with batch schedules</param>
    /// <returns>Result</returns>
    private Result LoadBatchException(out DataTable batchProcessExceptionTable)
    {
      Result l_Result = Result.Success;

      batchProcessExceptionTable = new DataTable();

      DataSet batchProcessExceptionDataSet = null;
      string lastErrorMessage = NullDefault.StringDefault;
      int taskStatus = NullDefault.IntDefault;
      int lastInvocationStatus = NullDefault.IntDefault;
      int i = NullDefault.IntDefault;

      //create new columns for the datatable
      batchProcessExceptionTable.Columns.Add(new DataColumn("gcProcess", typeof(string)));
      batchProcessExceptionTable.Columns.Add(new DataColumn("gcRun", typeof(int)));
      batchProcessExceptionTable.Columns.Add(new DataColumn("gcErrorMessage", typeof(string)));
      batchProcessExceptionTable.Columns.Add(new DataColumn("gcExceptionCount", typeof(int)));
      batchProcessExceptionTable.Columns.Add(new DataColumn("gcScheduleKey", typeof(int)));

      //create the component
      IUserExceptionCollection userExceptionCollection = NewComponent(m_USEREXCEPTIONCOLLECTIONMoniker, base.CurrentUser) as IUserExceptionCollection;

      //check the component is successfully created
      if (userExceptionCollection != null)
      {
        //load the batch exceptions
        l_Result += userExceptionCollection.GetBatchProcessException(ref batchProcessExceptionDataSet);
      }
      else
      {
        l_Result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create UserExceptionCollection component in LoadBatchException().");
      }

      // Rows are read only if the component was created and GetBatchProcessException succeeded.
      if (l_Result.IsSuccess)
      {
        //populate the datatable
        try
        {
          // Rows from every table in the data set are appended, in table order.
          for (i = 0; i <= batchProcessExceptionDataSet.Tables.Count - 1; i++)
          {
            foreach (DataRow dr in batchProcessExceptionDataSet.Tables[i].Rows)
            {
              //get statuses
              taskStatus = Converter.CastToInt(dr["TaskStatus"]);
              lastInvocationStatus = Converter.CastToInt(dr["LastInvocationStatus"]);

              //get corresponding result strings
              lastErrorMessage = DetermineTaskStatus(taskStatus);
              lastErrorMessage = DetermineLastInvocationStatus(lastInvocationStatus);

              //append the LastErrorMessage message to the end of the last invocation status message.
              lastErrorMessage = lastErrorMessage + " - " + Converter.CastToString(dr["LastErrorMessage"]);

              //add the row to the datatable
              batchProcessExceptionTable.Rows.Add(new object[] {  Enum.GetName(typeof(UserExceptionProcessType), Converter.ConvertToInt32(dr["PROCESSTYPE"])),
                                                                  dr["RUNKEY"],                                                                                                                //Run key
                                                                  lastErrorMessage,
                                                                  dr["EXCEPTIONCOUNT"],
                                                                  dr["SCHEDULEKEY"] });
            }
          }
        }
        catch (Exception e)
        {
          // Any exception while reading rows, such as a missing column, becomes a FAILEDOperation
          // result with the exception text appended. Rows added before the failure stay in the
          // table.
          l_Result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to load Batch Process Exceptions in LoadBatchException()." + e);
        }
      }

      return l_Result;
    }

    /// <summary>
    /// Determines the meaning of a Task Status
    /// </summary>
    /// <param name="statusValue">The value of the TaskStatus</param>
    /// <returns>The TaskStatus Message</returns>
    private string DetermineTaskStatus(int statusValue)
    {
      string taskStatusMessage = NullDefault.StringDefault;
      Array enumValues = Enum.GetValues(typeof(BatchTaskStatus));
      // Unboxing each enum value to int requires the enum's underlying type to be int. An
      // undefined status returns NullDefault.StringDefault.
      foreach (int value in enumValues)
      {
        if (value == statusValue)
        {
          taskStatusMessage = Enum.GetName(typeof(BatchTaskStatus), statusValue);
          break;
        }
      }
      return taskStatusMessage;
    }

    /// <summary>
    /// Determines the meaning of a Last Invocation Status
    /// </summary>
    /// <param name="p_nStatus">The value of the Last Invocation Status</param>
    /// <returns>The Status Message</returns>
    private string DetermineLastInvocationStatus(int p_nStatus)
    {
      string l_sStatusMessage = NullDefault.StringDefault;
      Array enumValues = Enum.GetValues(typeof(BatchTaskLastInvocationStatus));
      // Same rule as DetermineTaskStatus: the underlying type must be int, and an undefined value
      // yields NullDefault.StringDefault.
      foreach (int value in enumValues)
      {
        if (value == p_nStatus)
        {
          l_sStatusMessage = Enum.GetName(typeof(BatchTaskLastInvocationStatus), p_nStatus);
          break;
        }
      }
      return l_sStatusMessage;
    }


    /// <summary>
    /// Sets the batch_schedule.SCHEDULE_STATUS to 2 so that it won't be checked again in the next schedule check
    /// </summary>
    /// <param name="p_objUserExceptionGrid">The grid state of the Review User Exception grid</param>
    /// <returns>Result</returns>
    private Result RemoveItemFromGrid(object p_objUserExceptionGrid)
    {
      Result l_Result = Result.Success;
      // A direct cast, so a control value that is not a GridState throws here.
      GridState userExceptionGrid = (GridState)p_objUserExceptionGrid;


      //check an item has been selected
      if (userExceptionGrid.SelectedRows.Count > 0)
      {
        //get schedule key
        int scheduleKey = Converter.CastToInt(userExceptionGrid.SelectedRows[0].Cells["gcScheduleKey"].Value);

        //create schedule component
        ISchedule schedule = NewComponent(m_SCHEDULEMoniker, base.CurrentUser) as ISchedule;

        //load the component for the schedule selected in grid
        if (schedule != null)
        {
          schedule.ScheduleKey = scheduleKey;
          // The status is changed only after the schedule loads. A key that fails to load stops
          // here without an update.
          l_Result += schedule.LoadByKey();

          if (l_Result.IsSuccess)
          {
            //update schedule status to 2 or else the exception will show up again in the grid and run again in next run.
            schedule.ScheduleStatus = BatchScheduleStatus.Error;

            l_Result += schedule.Update();
          }
        }
        else
        {
          l_Result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "objSchedule component is null in RemoveItemFromGrid().");
        }

        //refresh grid if schedule successfully updated
        if (l_Result.IsSuccess)
        {
          DataTable batchProcessExceptionTable = null;
          l_Result += LoadBatchException(out batchProcessExceptionTable);

          if (l_Result.IsSuccess)
          {
            l_Result += userExceptionGrid.AddData(batchProcessExceptionTable);
          }
        }
      }
      else
      {
        // With no selected row, no schedule is touched and the InvalidSelection message is shown.
        l_Result += DisplayMessage(m_INVALIDSELECTION);
      }

      return l_Result;
    }

    /// <summary>
    /// Display a Generic Message
    /// </summary>
    /// <param name="p_sMsgID">The Message ID that needs to be displayed</param>  
    /// <returns>Result Object</returns>
    private Result DisplayMessage(string p_sMsgID)
    {
      Result l_Result = Result.Success;
      string l_sMsg = NullDefault.StringDefault;

      l_Result += Strings.LoadLocalString(ref l_sMsg, this, p_sMsgID);
      if (l_Result.IsSuccess)
      {
        // The message box opens only if the local string for the id loaded.
        l_Result += OpenMessageBox(l_sMsg, CmdShowMessageBox.MessageBoxType.Information);
      }
      return l_Result;
    }
    #endregion
  }
}
