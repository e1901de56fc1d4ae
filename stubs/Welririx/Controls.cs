// Stand-in for the Welririx platform's web controls and views: a view is read from the module's
// markup file and its controls keep their values on the server. Written from what the Bond module
// calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;

namespace Welririx.UI.Web.Controls
{
    /// <summary>
    /// A page of the platform, with the title its header shows.
    /// </summary>
    public class Page : System.Web.UI.Page
    {
        public string HeaderTitle { get; set; }
    }

    /// <summary>
    /// Base of the controls. A control with a Bind path shows and sets that component property of
    /// its applet.
    /// </summary>
    public abstract class WebControl
    {
        public string ID { get; set; }
        public string Bind { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Required { get; set; }
        public string ValidationMessage { get; set; }
        public View View { get; internal set; }

        /// <summary>
        /// Text typed that did not convert to the bound property's type.
        /// </summary>
        public string BadText { get; protected set; }

        public string DecoratedName
        {
            get { return View.Name + "_" + ID; }
        }

        public virtual object ControlValue
        {
            get { return null; }
        }

        /// <summary>
        /// The text the screen shows.
        /// </summary>
        public virtual string Display
        {
            get { return ""; }
        }

        public virtual void SetValue(object value)
        {
        }

        /// <summary>
        /// What the user types; a control whose text does not convert keeps it as BadText.
        /// </summary>
        public virtual void Type(string text)
        {
            ValidationMessage = null;
            try
            {
                SetValue(text);
                BadText = null;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                BadText = text;
            }
        }

        internal virtual void AddChild(WebControl child)
        {
        }

        internal CompList Components
        {
            get { return View.Applet.CompList; }
        }

        public static string Format(object value, bool blankDefault)
        {
            if (value == null || (blankDefault && value.GetType().IsValueType && !(value is bool)
                && value.Equals(Activator.CreateInstance(value.GetType()))))
            {
                return "";
            }
            if (value is DateTime)
            {
                DateTime date = (DateTime)value;
                return date == DateTime.MinValue ? "" : date.ToString(date.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public class EditBox : WebControl
    {
        private string m_Text = "";

        /// <summary>
        /// The rule the box's popup button raises.
        /// </summary>
        public string PopupRuleId { get; set; }

        /// <summary>
        /// The column a search criteria box compares with.
        /// </summary>
        public string Column { get; set; }

        public override object ControlValue
        {
            get { return Bind == null ? m_Text : Components.GetValue(Bind) ?? ""; }
        }

        public override string Display
        {
            get { return BadText ?? (Bind == null ? m_Text : Format(Components.GetValue(Bind), true)); }
        }

        public override void SetValue(object value)
        {
            if (Bind == null)
            {
                m_Text = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            else
            {
                Components.SetValue(Bind, value);
            }
        }
    }

    public class HTMLComments : EditBox
    {
    }

    public class DropDownItem : WebControl
    {
        public string Value { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// A list to choose from; its value is the chosen item's value. Choosing raises ChangeRuleId.
    /// </summary>
    public class DropDownBox : WebControl
    {
        private string m_Selected;

        public List<DropDownItem> Items { get; } = new List<DropDownItem>();
        public string ChangeRuleId { get; set; }

        public override object ControlValue
        {
            get { return Bind == null ? m_Selected ?? Items[0].Value : (string)Components.GetValue(Bind); }
        }

        public override string Display
        {
            get
            {
                DropDownItem item = Items.FirstOrDefault(i => i.Value == (string)ControlValue);
                return item == null ? "" : item.Text;
            }
        }

        public override void SetValue(object value)
        {
            DropDownItem item = Items.First(i => i.Value == (string)value || i.Text == (string)value);
            if (Bind == null)
            {
                m_Selected = item.Value;
            }
            else
            {
                Components.SetValue(Bind, item.Value);
            }
        }

        internal override void AddChild(WebControl child)
        {
            Items.Add((DropDownItem)child);
        }
    }

    public class GroupBox : WebControl
    {
    }

    public class SearchGridLayout : WebControl
    {
    }

    /// <summary>
    /// A search criterion between two ends, typed as "from..to"; either end may stay empty.
    /// </summary>
    public class SearchRange : WebControl
    {
        public string Column { get; set; }
        public string From { get; private set; } = "";
        public string To { get; private set; } = "";

        public override object ControlValue
        {
            get { return Display; }
        }

        public override string Display
        {
            get { return From.Length + To.Length == 0 ? "" : From + ".." + To; }
        }

        public override void SetValue(object value)
        {
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            int dots = text.IndexOf("..", StringComparison.Ordinal);
            From = (dots < 0 ? text : text.Substring(0, dots)).Trim();
            To = (dots < 0 ? text : text.Substring(dots + 2)).Trim();
        }
    }

    public class GridColumn : WebControl
    {
        /// <summary>
        /// The rule a click on the column's cell raises with the cell's value.
        /// </summary>
        public string ClickRuleId { get; set; }
    }

    /// <summary>
    /// A grid's value: its selection and the rows marked deleted.
    /// </summary>
    public class GridState
    {
        internal Grid Grid { get; set; }
        public object SelectedKey { get; set; }
        public List<object> DeletedKeys { get; } = new List<object>();

        /// <summary>
        /// Reads the rows again from the bound collection, or from the last search.
        /// </summary>
        public Result Refresh(bool reload)
        {
            Grid.ReadRows();
            return Result.Success;
        }
    }

    public class GridRow
    {
        public object Key { get; set; }
        public List<string> Cells { get; set; }
        public object Item { get; set; }
    }

    /// <summary>
    /// Rows of the collection its Bind names (keyed by each row's PrimaryKey or its KeyBind), or of
    /// its Query when it is a search grid (keyed by the first column).
    /// </summary>
    public class Grid : WebControl
    {
        public Grid()
        {
            State = new GridState { Grid = this };
        }

        public GridState State { get; private set; }
        public List<GridColumn> Columns { get; } = new List<GridColumn>();
        public List<WebControl> AddRow { get; } = new List<WebControl>();
        public List<GridRow> Rows { get; private set; } = new List<GridRow>();
        public string KeyBind { get; set; }
        public string OnDoubleClickRuleId { get; set; }
        public string OnDeleteRuleId { get; set; }
        public bool CanAdd { get; set; }
        public bool CanDelete { get; set; }

        /// <summary>
        /// The CompList ID of the component the add row fills.
        /// </summary>
        public string AddComponent { get; set; }
        public string Query { get; set; }
        internal string SearchSql { get; set; }
        internal object[] SearchValues { get; set; }

        public override object ControlValue
        {
            get { return State; }
        }

        internal override void AddChild(WebControl child)
        {
            if (child is GridColumn)
            {
                Columns.Add((GridColumn)child);
            }
            else
            {
                AddRow.Add(child);
            }
        }

        internal void ReadRows()
        {
            List<GridRow> rows = new List<GridRow>();
            if (Query != null && SearchSql != null)
            {
                foreach (DataRow row in Core.Data.DataProvider.Current.Query(SearchSql, SearchValues).Rows)
                {
                    rows.Add(new GridRow { Key = row[0] is long ? Convert.ToInt32(row[0]) : row[0], Cells = row.ItemArray.Select(v => Format(v == DBNull.Value ? null : v, false)).ToList() });
                }
            }
            else if (Bind != null)
            {
                // A collection of a component, or one the applet itself holds.
                foreach (object item in (IEnumerable)(Components.GetValue(Bind) ?? Path(View.Applet, Bind)))
                {
                    rows.Add(new GridRow
                    {
                        Key = KeyBind == null ? ((IComponent)item).PrimaryKey : Path(item, KeyBind),
                        Cells = Columns.Select(c => Format(Path(item, c.Bind), false)).ToList(),
                        Item = item
                    });
                }
            }
            Rows = rows;
            if (!rows.Any(r => Equals(r.Key, State.SelectedKey)))
            {
                // A selection the rows read no longer hold is dropped.
                State.SelectedKey = null;
            }
        }

        /// <summary>
        /// Accepts a valid add row: links its component to the collection's owner, stores it and
        /// reads the rows again. As a foreign key would, a box whose reference does not load is
        /// refused.
        /// </summary>
        public Result Accept()
        {
            if (!View.Applet.ValidatePageControls())
            {
                return Result.Success;
            }
            ComponentCollection collection = (ComponentCollection)Components.GetValue(Bind);
            Component comp = (Component)Components.GetByID(AddComponent);
            foreach (WebControl control in AddRow.Where(c => c.Bind != null))
            {
                IComponent reference = Components.GetValue(control.Bind.Substring(0, control.Bind.LastIndexOf('.'))) as IComponent;
                if (reference != null && reference != comp && reference.LoadByKey().IsNoDataFound)
                {
                    control.ValidationMessage = "The value is not valid.";
                    return Result.Success;
                }
            }
            PropertyInfo owner = Component.Columns(comp.GetType()).First(p => Component.ColumnName(p) == collection.OwnerColumn);
            ((IComponent)owner.GetValue(comp, null)).PrimaryKey = collection.Owner;
            Result result = comp.InsertRow() + collection.Load() + comp.Clear();
            ReadRows();
            return result;
        }

        public GridRow Row(string key)
        {
            return Rows.FirstOrDefault(r => Convert.ToString(r.Key, CultureInfo.InvariantCulture) == key);
        }

        internal static object Path(object item, string path)
        {
            foreach (string name in path.Split('.'))
            {
                item = item == null ? null : item.GetType().GetProperty(name).GetValue(item, null);
            }
            return item;
        }
    }

    /// <summary>
    /// A button; with no ClickRuleId it does what its predefined type does.
    /// </summary>
    public class Button : WebControl
    {
        public enum PredefinedButtons
        {
            None,
            OK,
            Cancel,
            Save,
            QuickSearch,
            Select,
            Recent,
            ClearForm
        }

        public PredefinedButtons PredefinedType { get; set; }
        public string ClickRuleId { get; set; }
        public string Text { get; set; }

        public string Caption
        {
            get { return Text ?? (PredefinedType == PredefinedButtons.None ? ID : PredefinedType.ToString()); }
        }
    }

    public class MenuCommand : Button
    {
    }

    public class NavigationBar : WebControl
    {
        public List<Button> Items { get; } = new List<Button>();

        internal override void AddChild(WebControl child)
        {
            Items.Add((Button)child);
        }
    }

    public class Label : WebControl
    {
        public string Text { get; set; }
        public string CssClass { get; set; }
    }

    public class TextTemplate : WebControl
    {
        public List<Label> Labels { get; } = new List<Label>();

        public override string Display
        {
            get { return string.Join(" ", Labels.Select(l => l.CssClass == null ? l.Text : "*" + l.Text + "*")); }
        }

        internal override void AddChild(WebControl child)
        {
            Labels.Add((Label)child);
        }
    }

    /// <summary>
    /// Holds a control view swapped into it, or an embedded applet's view.
    /// </summary>
    public class UserControlContainer : WebControl
    {
        public string Src { get; set; }
        public View Content { get; set; }
    }

    /// <summary>
    /// A page or control read from a markup file: an optional directive naming the code-behind
    /// class (Inherits) and the title, then wx: elements for the controls with their properties as
    /// attributes.
    /// </summary>
    public class View
    {
        public string Path { get; private set; }
        public string Name { get; private set; }
        public string Title { get; set; }
        public VisualApplet Applet { get; private set; }
        public object CodeBehind { get; private set; }
        public List<WebControl> Controls { get; } = new List<WebControl>();

        /// <summary>
        /// The view's controls and those of the views in its containers.
        /// </summary>
        public IEnumerable<WebControl> All()
        {
            foreach (WebControl control in Controls)
            {
                yield return control;
                UserControlContainer container = control as UserControlContainer;
                if (container != null && container.Content != null)
                {
                    foreach (WebControl inner in container.Content.All())
                    {
                        yield return inner;
                    }
                }
            }
        }

        internal static View Load(VisualApplet applet, string url)
        {
            View view = new View { Path = url, Name = System.IO.Path.GetFileNameWithoutExtension(url), Applet = applet };
            string text = File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, url));
            Match directive = Regex.Match(text, "<%@(.*?)%>", RegexOptions.Singleline);
            string inherits = Regex.Match(directive.Value, "Inherits=\"([^\"]*)\"").Groups[1].Value;
            view.Title = Regex.Match(directive.Value, "Title=\"([^\"]*)\"").Groups[1].Value;
            XmlDocument markup = new XmlDocument();
            markup.LoadXml("<view xmlns:wx=\"urn:welririx\">" + text.Replace(directive.Value, "") + "</view>");
            view.Read(markup.DocumentElement, null);

            if (inherits.Length > 0)
            {
                view.CodeBehind = Activator.CreateInstance(CompList.FindType(inherits));
                foreach (WebControl control in view.Controls.Where(c => c.ID != null))
                {
                    FieldInfo field = view.CodeBehind.GetType().GetField(control.ID, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                    if (field != null && field.FieldType.IsInstanceOfType(control))
                    {
                        field.SetValue(view.CodeBehind, control);
                    }
                }
                foreach (string step in new[] { "OnInit", "OnLoad" })
                {
                    view.CodeBehind.GetType().GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(view.CodeBehind, new object[] { EventArgs.Empty });
                }
                Page page = view.CodeBehind as Page;
                if (page != null && page.HeaderTitle != null)
                {
                    view.Title = page.HeaderTitle;
                }
            }

            foreach (WebControl control in view.Controls)
            {
                DropDownBox box = control as DropDownBox;
                UserControlContainer container = control as UserControlContainer;
                if (box != null && box.Bind != null && string.IsNullOrEmpty((string)box.ControlValue))
                {
                    // A browser posts the item a list shows first.
                    box.SetValue(box.Items[0].Value);
                }
                else if (container != null && container.Src != null)
                {
                    container.Content = Load(applet, System.IO.Path.GetDirectoryName(url) + "/" + container.Src);
                }
                else if (control is Grid)
                {
                    ((Grid)control).ReadRows();
                }
            }
            return view;
        }

        private void Read(XmlElement element, WebControl parent)
        {
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                WebControl control = parent;
                if (child.Prefix == "wx")
                {
                    control = (WebControl)Activator.CreateInstance(CompList.FindType("Welririx.UI.Web.Controls." + child.LocalName));
                    control.View = this;
                    foreach (XmlAttribute attribute in child.Attributes)
                    {
                        PropertyInfo property = control.GetType().GetProperty(attribute.Name,
                            BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                        if (property != null)
                        {
                            property.SetValue(control, Component.ConvertTo(attribute.Value, property.PropertyType), null);
                        }
                    }
                    Controls.Add(control);
                    if (parent != null)
                    {
                        parent.AddChild(control);
                    }
                }
                Read(child, control);
            }
        }
    }
}
