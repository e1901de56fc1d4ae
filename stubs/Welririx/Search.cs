// Stand-in for the Welririx platform's search applets, written from what the Bond module calls.
using System.Collections.Generic;
using System.Linq;
using Welririx.Core;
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
                    values.Add(range.From);
                }
                if (range != null && range.To.Length > 0)
                {
                    sql += " and " + range.Column + " <= @p" + values.Count;
                    values.Add(range.To);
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
                grid.State.SelectedKey = null;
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
