// Stand-in for the Welririx platform's browser front end: Welririx.Host.exe DB [file.sql ...], then
// one user action a line on standard input.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;
using Welririx.UI.Web;

namespace Welririx.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: Welririx.Host.exe DB [file.sql ...] < actions");
                return 2;
            }
            OpenDatabase(args[0], args.Skip(1).ToArray());
            string rights = ConfigurationManager.AppSettings["Rights"] ?? "";
            string accessRights = ConfigurationManager.AppSettings["AccessRights"] ?? "";
            User user = new User(int.Parse(ConfigurationManager.AppSettings["EmployeeID"]),
                rights.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse),
                accessRights.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            new CommandReader(new Session(user), Console.Out).Run(Console.In);
            return 0;
        }

        /// <summary>
        /// Opens the database, creating a missing file from the schema files, then runs the further
        /// SQL files.
        /// </summary>
        public static void OpenDatabase(string file, params string[] sqlFiles)
        {
            bool isNew = !File.Exists(file);
            DataProvider.Current = new DataProvider(file);
            if (isNew)
            {
                foreach (string schema in new[] { "Resources/Welririx.sql", "CDR/CDR.sql" })
                {
                    DataProvider.Current.ExecuteScript(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, schema)));
                }
            }
            foreach (string sqlFile in sqlFiles)
            {
                DataProvider.Current.ExecuteScript(File.ReadAllText(sqlFile));
            }
        }
    }
}
