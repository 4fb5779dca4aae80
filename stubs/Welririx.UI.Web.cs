// Stand-in for the Welririx web framework that hosts applets (VisualApplet, Grid, commands, message boxes):
// the framework is the maker's and can't be had, so this holds only what the applet calls.
// What the host is asked to open or show is kept for the host's part to read.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Web.UI.WebControls;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
  /// <summary>
  /// An applet the host creates and calls
  /// </summary>
  public abstract class VisualApplet
  {
    /// <summary>
    /// The user the host signed in
    /// </summary>
    public IAccessUser CurrentUser { get; set; }

    /// <summary>
    /// The control values the host posted, by control ID
    /// </summary>
    public Dictionary<string, object> PostedValues { get; } = new Dictionary<string, object>();

    /// <summary>
    /// The child applets the host is asked to open, as "moniker key"
    /// </summary>
    public List<string> ChildApplets { get; } = new List<string>();

    /// <summary>
    /// The texts the host is asked to show in a message box
    /// </summary>
    public List<string> MessageBoxes { get; } = new List<string>();

    protected virtual Result SetDefaultValues()
    {
      return Result.Success;
    }

    protected virtual Result InitialLoad()
    {
      return Result.Success;
    }

    public virtual Result InitView()
    {
      return Result.Success;
    }

    /// <summary>
    /// Creates the business component whose class has the full name p_sMoniker; null when there is none
    /// </summary>
    protected object NewComponent(string p_sMoniker, IAccessUser p_objUser)
    {
      Type l_Type = AppDomain.CurrentDomain.GetAssemblies().Select(p_Assembly => p_Assembly.GetType(p_sMoniker)).FirstOrDefault(p_Type => p_Type != null);
      return l_Type == null ? null : Activator.CreateInstance(l_Type);
    }

    /// <summary>
    /// Asks the host to open the child applet p_sMoniker on p_objKey
    /// </summary>
    protected Result CallChildApplet(string p_sMoniker, StringDictionary p_Parameters, object p_objKey)
    {
      ChildApplets.Add(p_sMoniker + " " + p_objKey);
      return Result.Success;
    }

    /// <summary>
    /// The posted value of the control whose ID contains p_sID; null when there is none
    /// </summary>
    protected object GetControlValueContaining(string p_sID)
    {
      return PostedValues.Where(p_Value => p_Value.Key.Contains(p_sID)).Select(p_Value => p_Value.Value).FirstOrDefault();
    }

    /// <summary>
    /// Asks the host to show p_sText in a message box
    /// </summary>
    protected Result OpenMessageBox(string p_sText, CmdShowMessageBox.MessageBoxType p_Type)
    {
      MessageBoxes.Add(p_sText);
      return Result.Success;
    }
  }
}

namespace Welririx.UI.Web.Events
{
  /// <summary>
  /// The command that shows a message box
  /// </summary>
  public static class CmdShowMessageBox
  {
    public enum MessageBoxType
    {
      Information
    }
  }
}

namespace Welririx.UI.Web.Controls
{
  public enum DataType
  {
    String,
    Int
  }

  /// <summary>
  /// The state of a grid as the host posts it: its data and the rows the user selected
  /// </summary>
  public class GridState
  {
    public DataTable Data { get; private set; }

    public List<GridRow> SelectedRows { get; } = new List<GridRow>();

    /// <summary>
    /// Shows p_Data in the grid
    /// </summary>
    public Result AddData(DataTable p_Data)
    {
      Data = p_Data;
      return Result.Success;
    }
  }

  /// <summary>
  /// A grid the host shows, with its columns
  /// </summary>
  public class Grid : GridState
  {
    public string ID { get; set; }

    public List<GridColumn> Columns { get; } = new List<GridColumn>();

    public int RefreshRate { get; set; }

    public bool MultiSelect { get; set; }

    public string KeyColumn { get; set; }
  }

  /// <summary>
  /// A row of a grid, its cells by column ID
  /// </summary>
  public class GridRow
  {
    public GridRow(DataRow p_Row)
    {
      Cells = p_Row.Table.Columns.Cast<DataColumn>().ToDictionary(p_Column => p_Column.ColumnName, p_Column => new GridCell { Value = p_Row[p_Column] });
    }

    public Dictionary<string, GridCell> Cells { get; private set; }
  }

  public class GridCell
  {
    public object Value { get; set; }
  }

  public class GridColumn
  {
    public GridColumn(string p_sID, string p_sCaption)
    {
      ID = p_sID;
      Caption = p_sCaption;
    }

    public string ID { get; private set; }

    public string Caption { get; private set; }

    public DataType DataType { get; set; }

    public string ToolTip { get; set; }

    public Unit Width { get; set; }

    /// <summary>
    /// The applet method the host calls when the column is zoomed
    /// </summary>
    public string ZoomRule { get; set; }

    public string ZoomColumn { get; set; }

    public bool HideAlways { get; set; }
  }

  /// <summary>
  /// A command the host offers, calling the applet method p_sHandler
  /// </summary>
  public class MenuCommand
  {
    public MenuCommand(string p_sCaption, string p_sHandler)
    {
      Caption = p_sCaption;
      Handler = p_sHandler;
    }

    public string Caption { get; private set; }

    public string Handler { get; private set; }
  }

  public class MenuCommandCollection : List<MenuCommand>
  {
  }
}
