// Stand-in for the Welririx platform's browser front end: reads user actions and prints the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Host
{
    /// <summary>
    /// One action a line:
    ///   open MONIKER [ARG ...]        type ID [TEXT]          popup ID
    ///   press ID|BUTTONTYPE           press GRID COLUMN KEY   select GRID KEY
    ///   dblclick GRID KEY             delete GRID KEY ...     accept GRID
    ///   answer Yes|No|OK              show
    /// After each it prints a result that is not a plain success, the message box, and the screen.
    /// </summary>
    public class CommandReader
    {
        private static readonly Assembly Module = Assembly.Load("Welririx.CDR");
        private readonly TextWriter m_Output;

        public CommandReader(Session session, TextWriter output)
        {
            Session = session;
            m_Output = output;
        }

        public Session Session { get; private set; }

        public void Run(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                Execute(line);
            }
        }

        /// <summary>
        /// Runs one action and returns what it printed.
        /// </summary>
        public string Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return "";
            }
            StringBuilder text = new StringBuilder("> " + line + "\n");
            try
            {
                Result result = Act(line);
                if (result.Severity != ResultSeverity.Success || result.IsNoDataFound)
                {
                    text.AppendLine("result: " + result);
                }
            }
            catch (Exception e)
            {
                text.AppendLine("error: " + e.Message);
            }
            if (Session.Message != null)
            {
                text.AppendLine("message: " + Session.Message.Text + " [" + Session.Message.Buttons + "]");
            }
            text.Append(Screen());
            m_Output.Write(text);
            return text.ToString();
        }

        private Result Act(string line)
        {
            string[] words = Regex.Matches(line, "\"[^\"]*\"|\\S+").Cast<Match>().Select(m => m.Value.Trim('"')).ToArray();
            string verb = words[0];
            if (verb == "open")
            {
                return Session.Open(words[1], words.Skip(2).Select(Argument).ToArray());
            }
            if (verb == "answer")
            {
                return Session.Answer(words[1]);
            }
            if (verb == "show")
            {
                return Result.Success;
            }
            VisualApplet applet = Session.Top;
            if (verb == "press" && words.Length == 2)
            {
                Button button = Buttons(applet).FirstOrDefault(b => b.ID == words[1] || b.Caption == words[1]);
                if (button == null) throw new ArgumentException("no button " + words[1]);
                return button.View.Applet.Press(button);
            }
            WebControl control = applet.PageControls.FirstOrDefault(c => c.ID == words[1] && Shown(c));
            if (control == null) throw new ArgumentException("no control " + words[1] + " on the screen");
            Grid grid = control as Grid;
            switch (verb)
            {
                case "type":
                    if (!control.Enabled) throw new ArgumentException(control.ID + " is disabled");
                    Match typed = Regex.Match(line, @"^\s*type\s+\S+\s?(.*)$");
                    control.Type(typed.Groups[1].Value);
                    DropDownBox box = control as DropDownBox;
                    return box != null && !string.IsNullOrEmpty(box.ChangeRuleId) && control.BadText == null
                        ? Session.Raise(control.View.Applet, box.ChangeRuleId, control.DecoratedName) : Result.Success;
                case "popup":
                    return Session.Raise(control.View.Applet, ((EditBox)control).PopupRuleId, control.DecoratedName);
                case "press":
                    GridColumn column = grid.Columns.First(c => c.ID == words[2]);
                    return Session.Raise(applet, column.ClickRuleId, column.DecoratedName, Grid.Path(Row(grid, words[3]).Item, column.Bind));
                case "select":
                    grid.State.SelectedKey = Row(grid, words[2]).Key;
                    return Result.Success;
                case "dblclick":
                    grid.State.SelectedKey = Row(grid, words[2]).Key;
                    return string.IsNullOrEmpty(grid.OnDoubleClickRuleId) ? Result.Success
                        : Session.Raise(applet, grid.OnDoubleClickRuleId, grid.DecoratedName, grid.State.SelectedKey);
                case "delete":
                    if (!grid.CanDelete) throw new ArgumentException(grid.ID + " does not allow deleting");
                    grid.State.DeletedKeys.AddRange(words.Skip(2).Select(k => Row(grid, k).Key));
                    try
                    {
                        return Session.Raise(applet, grid.OnDeleteRuleId, grid.DecoratedName);
                    }
                    finally
                    {
                        grid.State.DeletedKeys.Clear();
                    }
                case "accept":
                    if (!grid.CanAdd) throw new ArgumentException(grid.ID + " does not allow adding");
                    return grid.Accept();
                default:
                    throw new ArgumentException("unknown action " + verb);
            }
        }

        private static GridRow Row(Grid grid, string key)
        {
            GridRow row = grid.Row(key);
            if (row == null) throw new ArgumentException(grid.ID + " has no row " + key);
            return row;
        }

        private static object Argument(string word)
        {
            int number;
            bool flag;
            if (int.TryParse(word, out number)) return number;
            if (bool.TryParse(word, out flag)) return flag;
            return word;
        }

        private static IEnumerable<Button> Buttons(VisualApplet applet)
        {
            return applet.PageControls.OfType<NavigationBar>().SelectMany(b => b.Items.Select(i => { i.View = i.View ?? b.View; return i; }));
        }

        /// <summary>
        /// A grid's add row shows only while the grid allows adding.
        /// </summary>
        private bool Shown(WebControl control)
        {
            return !Session.Top.PageControls.OfType<Grid>().Any(g => g.AddRow.Contains(control) && !g.CanAdd);
        }

        /// <summary>
        /// The top view of the top applet: each control with its value and each grid with its rows.
        /// </summary>
        public string Screen()
        {
            VisualApplet applet = Session.Top;
            if (applet == null || applet.Views.Count == 0)
            {
                return "(no applet open)\n";
            }
            View view = applet.Views.Last();
            StringBuilder text = new StringBuilder("== " + view.Title + " [" + view.Path + "]\n");
            foreach (WebControl control in applet.PageControls.Where(Shown))
            {
                Grid grid = control as Grid;
                string message = control.ValidationMessage == null ? "" : "  ! " + control.ValidationMessage;
                string disabled = control.Enabled ? "" : " (disabled)";
                if (grid != null)
                {
                    text.AppendLine("  " + grid.ID + ":" + message);
                    foreach (GridRow row in grid.Rows)
                    {
                        text.AppendLine("    " + row.Key + " | " + string.Join(" | ", row.Cells));
                    }
                }
                else if (control is NavigationBar)
                {
                    text.AppendLine("  buttons: " + string.Join(", ", ((NavigationBar)control).Items.Select(b => b.Caption)));
                }
                else if (control is EditBox || control is DropDownBox || control is SearchRange || control is TextTemplate)
                {
                    text.AppendLine("  " + control.ID + disabled + ": " + control.Display + message);
                }
            }
            return text.ToString();
        }
    }
}
