using System;
using System.Data;
using System.IO;
using System.Linq;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;
using Welririx.Host;
using Welririx.UI.Web;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bonds.Tests
{
    /// <summary>
    /// Drives the module through the host's command reader on a new database holding the example's
    /// contacts, employees and applications.
    /// </summary>
    public abstract class HostTest : IDisposable
    {
        private readonly string m_File = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");

        protected HostTest()
        {
            Program.OpenDatabase(m_File, Example("sample.sql"));
            SignIn("CDR/Building/View Bonds/Add", "CDR/Building/View Bonds/Delete");
        }

        /// <summary>
        /// Starts a new session for employee 1 with these path rights.
        /// </summary>
        protected void SignIn(params string[] accessRights)
        {
            Reader = new CommandReader(new Session(new User(1, new[] { 8663 }, accessRights)), TextWriter.Null);
        }

        protected CommandReader Reader { get; private set; }

        protected static string Example(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "example", name);
        }

        /// <summary>
        /// Runs the actions and returns what the last one printed.
        /// </summary>
        protected string Run(params string[] lines)
        {
            string screen = "";
            foreach (string line in lines)
            {
                screen = Reader.Execute(line);
            }
            return screen;
        }

        /// <summary>
        /// Saves the example's bond 1: contact 2, a deposit of 500 on B-1001 and its link.
        /// </summary>
        protected string CreateExampleBond()
        {
            return Run(File.ReadAllLines(Example("create-bond.txt")));
        }

        protected static DataRowCollection Rows(string sql, params object[] values)
        {
            return DataProvider.Current.Query(sql, values).Rows;
        }

        public void Dispose()
        {
            File.Delete(m_File);
        }
    }
}
