using System;
using System.Configuration;
using Npgsql;
using Welririx.Core.Business;

namespace Welririx.Core.BatchProcessing
{
  /// <summary>
  /// Runs commands on the billing database of the "Welririx" connection string
  /// </summary>
  internal static class BatchDatabase
  {
    /// <summary>
    /// Runs p_Work on a command for p_sSql, a database problem failing the Result
    /// </summary>
    /// <param name="p_objSource">The component that reports the Result</param>
    /// <param name="p_sSql">The SQL of the command</param>
    /// <param name="p_Work">What is done with the command</param>
    /// <returns>Result</returns>
    public static Result Execute(object p_objSource, string p_sSql, Func<NpgsqlCommand, Result> p_Work)
    {
      Result l_Result = Result.Success;

      try
      {
        // A missing "Welririx" connection string throws inside the try as well, so it also comes
        // back as a failed Result.
        using (NpgsqlConnection l_Connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["Welririx"].ConnectionString))
        using (NpgsqlCommand l_Command = new NpgsqlCommand(p_sSql, l_Connection))
        {
          l_Connection.Open();
          // Exceptions thrown by p_Work are caught below too, and the connection is closed on
          // every path.
          l_Result += p_Work(l_Command);
        }
      }
      catch (Exception e)
      {
        // Every database problem uses the same code, 99999.
        l_Result += new Result(p_objSource, 99999, ResultSeverity.Error, "Database problem: " + e.Message);
      }

      return l_Result;
    }
  }
}
