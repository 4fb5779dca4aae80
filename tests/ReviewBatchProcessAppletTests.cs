/*
 * Checks ReviewBatchProcessApplet against the database of the "Welririx" connection string. The
 * constructor reseeds batch_schedule, and xUnit builds a new instance for each test, so every test
 * starts from the same five schedules. Post does what the host does: it loads the grid, copies its
 * data into a GridState with an optional selected row, and stores that state where the applet's
 * commands look for it. Rows turns each data row into a pipe-joined string for comparison.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using Npgsql;
using Welririx.Core.BatchProcessing;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Tests
{
  /// <summary>
  /// The applet's jobs as the host joins them, on the real components and database
  /// </summary>
  public class ReviewBatchProcessAppletTests
  {
    private readonly ReviewBatchProcessApplet m_Applet = new ReviewBatchProcessApplet();
    private readonly Grid m_Grid = new Grid();

    public ReviewBatchProcessAppletTests()
    {
      // Five schedules are seeded, but the expected grid lists only schedules 1 to 3, so the last
      // two exercise the query's filter.
      Execute("DELETE FROM batch_schedule; INSERT INTO batch_schedule VALUES (1, 1, 1001, 1, 0, 1, 'Bank file rejected', 3),"
        + " (2, 3, 2002, 1, 0, 2, 'Timed out', 1), (3, 5, 3003, 1, 0, 1, 'Disk full', 2), (4, 2, 4004, 2, 0, 1, 'Removed', 5), (5, 4, 5005, 1, 0, 0, NULL, 0)");
    }

    [Fact]
    public void RemoveExceptionCommandCallsAnAppletMethod()
    {
      MenuCommandCollection l_Commands = new MenuCommandCollection();

      Assert.True(m_Applet.PopulateToDoListActionCommands(l_Commands).IsSuccess);
      Assert.Equal("Remove Exception", l_Commands.Single().Caption);
      Assert.NotNull(typeof(ReviewBatchProcessApplet).GetMethod(l_Commands[0].Handler));
    }

    [Fact]
    public void ToDoListGridListsTheOpenExceptions()
    {
      Assert.True(m_Applet.InitializeToDoListGrid(m_Grid, null, new StringDictionary()).IsSuccess);
      // The names come from the enums: PROCESSTYPE 1 is BulkBilling, LASTINVOCATIONSTATUS 1 is
      // Failed and 2 is Aborted, and the status and error message are joined with " - ".
      Assert.Equal(new[] { "BulkBilling|1001|Failed - Bank file rejected|3|1", "PenaltyProcess|2002|Aborted - Timed out|1|2", "Other|3003|Failed - Disk full|2|3" }, Rows(m_Grid));
    }

    [Fact]
    public void RemoveExceptionPutsTheScheduleInError()
    {
      GridState l_State = Post(0);

      Assert.True(m_Applet.OnDeleteClickedUpdateTaskLogStatus(m_Grid.ID).IsSuccess);
      // 2 is BatchScheduleStatus.Error, and the grid query leaves out schedules in that status.
      Assert.Equal(2, Execute("SELECT SCHEDULE_STATUS FROM batch_schedule WHERE SCHEDULEKEY = 1"));
      // The check runs on the posted state, so the command is expected to reload the GridState it
      // was given.
      Assert.Equal(new[] { "PenaltyProcess|2002|Aborted - Timed out|1|2", "Other|3003|Failed - Disk full|2|3" }, Rows(l_State));
    }

    [Fact]
    public void RemoveExceptionNeedsAPostedGridASelectionAndASchedule()
    {
      // Nothing has been posted yet, so the command fails instead of acting.
      Assert.False(m_Applet.OnDeleteClickedUpdateTaskLogStatus("grdUserException").IsSuccess);

      Post(null);
      // A post with no selected row still succeeds, but the user is asked to select a row.
      Assert.True(m_Applet.OnDeleteClickedUpdateTaskLogStatus(m_Grid.ID).IsSuccess);
      Assert.Equal(new[] { "Select a batch exception first." }, m_Applet.MessageBoxes);

      Post(0);
      // The row goes after Post, so the grid still shows it but the schedule lookup fails.
      Execute("DELETE FROM batch_schedule WHERE SCHEDULEKEY = 1");
      Assert.False(m_Applet.OnDeleteClickedUpdateTaskLogStatus(m_Grid.ID).IsSuccess);
    }

    [Fact]
    public void ZoomOnRunOpensTheInfoViewerOfTheProcess()
    {
      for (int l_nRow = 0; l_nRow < 3; l_nRow++)
      {
        GridState l_State = Post(l_nRow);
        GridColumn l_Column = m_Grid.Columns.Single(p_Column => p_Column.ZoomRule != null);
        object l_objKey = l_State.SelectedRows[0].Cells[m_Grid.KeyColumn].Value;
        // The arguments follow the host's zoom call in Program: grid ID, state, key value, zoom
        // column, user and parameters.
        Result l_Result = (Result)typeof(ReviewBatchProcessApplet).GetMethod(l_Column.ZoomRule)
          .Invoke(m_Applet, new object[] { m_Grid.ID, l_State, l_objKey, l_Column.ZoomColumn, null, new StringDictionary() });
        Assert.True(l_Result.IsSuccess);
      }

      // Rows 0 to 2 are BulkBilling, PenaltyProcess and Other; only the first two open a viewer on
      // their run key.
      Assert.Equal(new[] { "Welririx.Billing.BillRunInfoviewerApplet 1001", "Welririx.Billing.PenaltyInfoviewerApplet 2002" }, m_Applet.ChildApplets);
      Assert.Equal(new[] { "No info viewer is available for this process." }, m_Applet.MessageBoxes);
    }

    /// <summary>
    /// Loads the grid and posts its state with p_nRow selected, as the host does
    /// </summary>
    private GridState Post(int? p_nRow)
    {
      GridState l_State = new GridState();

      Assert.True(m_Applet.InitializeToDoListGrid(m_Grid, null, new StringDictionary()).IsSuccess);
      l_State.AddData(m_Grid.Data);
      if (p_nRow.HasValue)
      {
        l_State.SelectedRows.Add(new GridRow(m_Grid.Data.Rows[p_nRow.Value]));
      }
      m_Applet.PostedValues["ToDoList$" + m_Grid.ID] = l_State;

      return l_State;
    }

    private static IEnumerable<string> Rows(GridState p_State)
    {
      return p_State.Data.Select().Select(p_Row => string.Join("|", p_Row.ItemArray));
    }

    private static object Execute(string p_sSql)
    {
      using (NpgsqlConnection l_Connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["Welririx"].ConnectionString))
      using (NpgsqlCommand l_Command = new NpgsqlCommand(p_sSql, l_Connection))
      {
        l_Connection.Open();
        return l_Command.ExecuteScalar();
      }
    }
  }
}
