// Stand-in for the Welririx platform's results: written from what the Bond module calls.
using System;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Welririx.Host")]

namespace Welririx.Core
{
    /// <summary>
    /// Severity of a result, from the least to the worst.
    /// </summary>
    public enum ResultSeverity
    {
        Success,
        Information,
        Warning,
        Error,
        Severe,
        Critical
    }

    /// <summary>
    /// Outcome of a rule or a persistence call. Adding two results keeps the worse of the two, and
    /// the no-data flag if either has it.
    /// </summary>
    public class Result
    {
        public static readonly Result Success = new Result(null, 0, ResultSeverity.Success, "");

        public Result(object source, long code, ResultSeverity severity, string message)
        {
            Code = code;
            Severity = severity;
            Message = message;
        }

        public long Code { get; private set; }
        public ResultSeverity Severity { get; private set; }
        public string Message { get; private set; }
        public bool IsNoDataFound { get; private set; }

        /// <summary>
        /// Warnings and milder count as success.
        /// </summary>
        public bool IsSuccess
        {
            get { return Severity <= ResultSeverity.Warning; }
        }

        public static Result NoDataFound(object source)
        {
            Result result = new Result(source, 0, ResultSeverity.Success, "No data found.");
            result.IsNoDataFound = true;
            return result;
        }

        public static Result operator +(Result a, Result b)
        {
            if (a == null) return b ?? Success;
            if (b == null) return a;
            Result worse = b.Severity > a.Severity ? b : a;
            Result result = new Result(null, worse.Code, worse.Severity, worse.Message);
            result.IsNoDataFound = a.IsNoDataFound || b.IsNoDataFound;
            return result;
        }

        public override string ToString()
        {
            return Severity + " " + Code + (IsNoDataFound ? " (no data)" : "") + ": " + Message;
        }
    }

    /// <summary>
    /// The application server's services.
    /// </summary>
    public static class ServerApplication
    {
        public static DateTime GetDateNow()
        {
            return DateTime.Now;
        }
    }
}
