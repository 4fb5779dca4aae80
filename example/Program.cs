// Example host: does the Welririx web host's part for the Review Batch Exceptions applet, and no more.
using System;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using Welririx.Core.BatchProcessing;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;

namespace Welririx.Example
{
  /// <summary>
  /// Plays the host's part for the applet on the command line. Any first argument other than
  /// "remove" is taken as a zoom.
  /// </summary>
  internal static class Program
  {
    /// <summary>
    /// Shows the to-do list grid and its commands; "remove [N]" runs the command on row N, "zoom N" zooms on row N's Run #
    /// </summary>
    private static int Main(string[] p_Args)
    {
      ReviewBatchProcessApplet l_Applet = new ReviewBatchProcessApplet();
      Grid l_Grid = new Grid();
      MenuCommandCollection l_Commands = new MenuCommandCollection();

      Result l_Result = l_Applet.InitializeToDoListGrid(l_Grid, l_Applet.CurrentUser, new StringDictionary());
      l_Result += l_Applet.PopulateToDoListActionCommands(l_Commands);
      // With no arguments, the printed state is the grid itself, so its loaded rows are listed.
      GridState l_State = l_Grid;

      if (p_Args.Length == 0)
      {
        Console.WriteLine("Commands: " + string.Join(", ", l_Commands.Select(p_Command => p_Command.Caption)));
      }
      else if (l_Result.IsSuccess)
      {
        // The posted state shares the grid's DataTable, so rows the handler removes from it also
        // vanish from the grid.
        l_State = new GridState();
        l_State.AddData(l_Grid.Data);
        if (p_Args.Length > 1)
        {
          // A row number that is not a number or is past the last row throws here, before the
          // applet is called.
          l_State.SelectedRows.Add(new GridRow(l_Grid.Data.Rows[int.Parse(p_Args[1])]));
        }

        if (p_Args[0] == "remove")
        {
          // The applet finds the posted grid by a control ID that contains the grid ID, so the key
          // must hold it.
          l_Applet.PostedValues["ToDoList$" + l_Grid.ID] = l_State;
          l_Result += Call(l_Applet, l_Commands[0].Handler, l_Grid.ID);
        }
        else
        {
          // Without a row number, SelectedRows[0] throws on the next line.
          GridColumn l_Column = l_Grid.Columns.First(p_Column => p_Column.ZoomRule != null);
          // The arguments go in the order the zoom rule method takes them: grid ID, posted state,
          // key cell value, zoom column, user and parameters.
          l_Result += Call(l_Applet, l_Column.ZoomRule, l_Grid.ID, l_State, l_State.SelectedRows[0].Cells[l_Grid.KeyColumn].Value, l_Column.ZoomColumn, l_Applet.CurrentUser, new StringDictionary());
        }
        l_Applet.MessageBoxes.ForEach(p_sText => Console.WriteLine("Message box: " + p_sText));
        l_Applet.ChildApplets.ForEach(p_sApplet => Console.WriteLine("Open: " + p_sApplet));
      }

      foreach (string l_sMessage in l_Result.Messages)
      {
        Console.WriteLine(l_sMessage);
      }
      GridColumn[] l_Visible = l_Grid.Columns.Where(p_Column => !p_Column.HideAlways).ToArray();
      Console.WriteLine(string.Join(" | ", l_Visible.Select(p_Column => p_Column.Caption)));
      // Data stays null when the grid failed to load, and then only the header is printed.
      foreach (DataRow l_Row in l_State.Data == null ? new DataRow[0] : l_State.Data.Select())
      {
        Console.WriteLine(string.Join(" | ", l_Visible.Select(p_Column => l_Row[p_Column.ID])));
      }

      return l_Result.IsSuccess ? 0 : 1;
    }

    /// <summary>
    /// Calls the applet method that a command or zoom rule names, as the host does
    /// </summary>
    private static Result Call(ReviewBatchProcessApplet p_Applet, string p_sMethod, params object[] p_Args)
    {
      return (Result)p_Applet.GetType().GetMethod(p_sMethod).Invoke(p_Applet, p_Args);
    }
  }
}
