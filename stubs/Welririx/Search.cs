// Stand-in for the Welririx platform's search applets, written from what the Bond module calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Search
{
    /// <summary>
    /// Runs the search its view declares: the search grid's Query, a condition for each filled
    /// criteria box, then the extra operatives as written.
    /// </summary>
    public abstract class SearchApplet : VisualApplet
    {
        public bool ApplyDistinctIfNeeded { get; set; } = true;

        public Result InitView(bool modal, string view)
        {
            return SetViewPage(view);
        }

        public Result InitView(bool modal, bool popup, string view)
        {
            return SetViewPage(view);
        }

        public virtual Result PerformSearch()
        {
            return PerformSearch(new DBOperativeCollection(), true);
        }

        /// <summary>
        /// The stand-in shows every row, so it has no pages to reset.
        /// </summary>
        public Result PerformSearch(DBOperativeCollection extra, bool resetPaging)
        {
            Grid grid = PageControls.OfType<Grid>().First(g => g.Query != null);
            string sql = grid.Query.Trim();
            if (ApplyDistinctIfNeeded)
            {
                sql = "select distinct " + sql.Substring("select ".Length);
            }
            List<object> values = new List<object>();
            foreach (WebControl control in PageControls)
            {
                EditBox box = control as EditBox;
                SearchRange range = control as SearchRange;
                if (box != null && box.Column != null && box.Display.Length > 0)
                {
                    sql += " and " + box.Column + " = @p" + values.Count;
                    values.Add(box.Display);
                }
                if (range != null && range.From.Length > 0)
                {
                    sql += " and " + range.Column + " >= @p" + values.Count;
                    values.Add(RangeEnd(range.Column, range.From));
                }
                if (range != null && range.To.Length > 0)
                {
                    // The To end of a date range takes in its whole day.
                    object to = RangeEnd(range.Column, range.To);
                    bool day = to is DateTime && ((DateTime)to).TimeOfDay == TimeSpan.Zero;
                    sql += " and " + range.Column + (day ? " < @p" : " <= @p") + values.Count;
                    values.Add(day ? ((DateTime)to).AddDays(1) : to);
                }
            }
            foreach (IDOpFreeForm op in extra.OfType<IDOpFreeForm>())
            {
                sql += " " + op.Text;
            }
            grid.SearchSql = sql + " order by 1";
            grid.SearchValues = values.ToArray();
            return grid.State.Refresh(true);
        }

        /// <summary>
        /// A range end converted to the type of its column's property: "Bond.ReceivedDateTime" is
        /// the property of the component class Bond in the applet's namespace.
        /// </summary>
        private object RangeEnd(string column, string text)
        {
            string[] parts = column.Split('.');
            Type type = CompList.FindType(GetType().Namespace + "." + parts[0]);
            return Component.ConvertTo(text, type.GetProperty(parts[1]).PropertyType);
        }

        /// <summary>
        /// Empties the criteria and the results.
        /// </summary>
        public Result ClearForm()
        {
            foreach (WebControl control in PageControls.Where(c => c is EditBox || c is SearchRange || c is DropDownBox))
            {
                control.SetValue(control is DropDownBox ? ((DropDownBox)control).Items[0].Value : "");
            }
            foreach (Grid grid in PageControls.OfType<Grid>())
            {
                grid.SearchSql = null;
                grid.ReadRows();
            }
            return Result.Success;
        }

        internal override Result Press(Button button)
        {
            if (string.IsNullOrEmpty(button.ClickRuleId) && button.PredefinedType == Button.PredefinedButtons.QuickSearch)
            {
                return PerformSearch();
            }
            if (string.IsNullOrEmpty(button.ClickRuleId) && button.PredefinedType == Button.PredefinedButtons.ClearForm)
            {
                return ClearForm();
            }
            return base.Press(button);
        }
    }
}
