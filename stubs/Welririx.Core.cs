// Stand-in for the Welririx framework's core (Result, Converter, Strings, access control, to-do list):
// the framework is the maker's and can't be had, so this holds only what the applet calls.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Resources;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.Business
{
  /// <summary>
  /// How bad a reported Result is
  /// </summary>
  public enum ResultSeverity
  {
    Error
  }

  /// <summary>
  /// The outcome of an operation, with the messages of what failed
  /// </summary>
  public class Result
  {
    private readonly List<string> m_Messages = new List<string>();

    /// <summary>
    /// A Result that reports nothing
    /// </summary>
    public static readonly Result Success = new Result();

    private Result()
    {
      IsSuccess = true;
    }

    /// <summary>
    /// A Result reported by p_objSource
    /// </summary>
    public Result(object p_objSource, long p_nCode, ResultSeverity p_Severity, string p_sMessage)
    {
      IsSuccess = p_Severity != ResultSeverity.Error;
      m_Messages.Add(p_objSource.GetType().Name + " " + p_nCode + ": " + p_sMessage);
    }

    /// <summary>
    /// False when an error was reported
    /// </summary>
    public bool IsSuccess { get; private set; }

    /// <summary>
    /// The reported messages, for the host to show
    /// </summary>
    public IEnumerable<string> Messages
    {
      get { return m_Messages; }
    }

    /// <summary>
    /// Joins two Results: an error in either is an error of both
    /// </summary>
    public static Result operator +(Result p_First, Result p_Second)
    {
      Result l_Result = new Result();
      l_Result.IsSuccess = p_First.IsSuccess && p_Second.IsSuccess;
      l_Result.m_Messages.AddRange(p_First.m_Messages);
      l_Result.m_Messages.AddRange(p_Second.m_Messages);
      return l_Result;
    }
  }
}

namespace Welririx.Core
{
  /// <summary>
  /// The values that stand for "no value"
  /// </summary>
  public static class NullDefault
  {
    public const string StringDefault = "";
    public const int IntDefault = int.MinValue;
  }

  /// <summary>
  /// Converts database and control values, null and DBNull giving the NullDefault values
  /// </summary>
  public static class Converter
  {
    /// <summary>
    /// The value as a string
    /// </summary>
    public static string CastToString(object p_objValue)
    {
      return p_objValue == null || p_objValue is DBNull ? NullDefault.StringDefault : p_objValue.ToString();
    }

    /// <summary>
    /// The value as an int
    /// </summary>
    public static int CastToInt(object p_objValue)
    {
      return p_objValue == null || p_objValue is DBNull ? NullDefault.IntDefault : Convert.ToInt32(p_objValue);
    }

    /// <summary>
    /// The value as an int
    /// </summary>
    public static int ConvertToInt32(object p_objValue)
    {
      return CastToInt(p_objValue);
    }
  }

  /// <summary>
  /// Loads localised strings
  /// </summary>
  public static class Strings
  {
    /// <summary>
    /// Loads the string p_sID from the string resources of p_objOwner's class
    /// </summary>
    public static Result LoadLocalString(ref string p_sString, object p_objOwner, string p_sID)
    {
      Result l_Result = Result.Success;
      try
      {
        p_sString = new ResourceManager(p_objOwner.GetType()).GetString(p_sID);
      }
      catch (MissingManifestResourceException)
      {
        p_sString = null;
      }
      if (p_sString == null)
      {
        l_Result += new Result(p_objOwner, 1, ResultSeverity.Error, "No local string " + p_sID + ".");
      }
      return l_Result;
    }
  }
}

namespace Welririx.Core.AccessControl
{
  /// <summary>
  /// The user the host signed in
  /// </summary>
  public interface IAccessUser
  {
  }
}

namespace Welririx.Core.ServerApplication
{
  /// <summary>
  /// How the host's to-do list calls an applet
  /// </summary>
  public interface IToDoList
  {
    Result InitializeToDoListGrid(Grid p_Grid, IAccessUser p_objCurrentUser, StringDictionary p_Parameters);

    Result PopulateToDoListActionCommands(MenuCommandCollection p_Commands);

    Result UpdateToDoListGrid(string p_sGridID, GridState p_GridState, IAccessUser p_objCurrentUser, StringDictionary p_Parameters);
  }
}
