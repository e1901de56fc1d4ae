// Stand-in for the Welririx platform's applets: the server side of its browser screens, written
// from what the Bond module calls. Session plays the browser's part for the console host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web.ClientScript;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web.Events
{
    public delegate Result EventDelegate(params object[] obj);
}

namespace Welririx.UI.Web.ClientScript
{
    public class CmdShowMessageBox
    {
        public enum MessageBoxButton
        {
            OK,
            YesNo
        }
    }
}

namespace Welririx.UI.Web
{
    /// <summary>
    /// An applet embedded in a container of another applet's view.
    /// </summary>
    public class VisualDelegate
    {
        public string AppletID { get; internal set; }
        public string Moniker { get; internal set; }
        public string Bind { get; internal set; }
        internal VisualApplet Applet { get; set; }
    }

    public class PageContext
    {
        public string ViewPage { get; internal set; }
    }

    public class ViewContext
    {
        public PageContext Page { get; } = new PageContext();
        public string SourceID { get; internal set; }
    }

    /// <summary>
    /// A message box waiting for its answer.
    /// </summary>
    public class MessageBox
    {
        public string Text { get; internal set; }
        public CmdShowMessageBox.MessageBoxButton Buttons { get; internal set; }
        internal EventDelegate Callback { get; set; }
        internal VisualApplet Applet { get; set; }
    }

    /// <summary>
    /// One user's open applets, the top one over the others, as a browser shows them.
    /// </summary>
    public class Session
    {
        private int m_NextId;

        public Session(User user)
        {
            User = user;
        }

        public User User { get; private set; }
        public List<VisualApplet> Applets { get; } = new List<VisualApplet>();
        public MessageBox Message { get; internal set; }

        public VisualApplet Top
        {
            get { return Applets.LastOrDefault(); }
        }

        public Result Open(string moniker, params object[] args)
        {
            VisualApplet applet = Create(moniker, null);
            Applets.Add(applet);
            return Start(applet, args);
        }

        /// <summary>
        /// Runs a rule, a public method of the applet, then loads the views it asked for.
        /// </summary>
        public Result Raise(VisualApplet applet, string rule, string sourceId, params object[] args)
        {
            applet.VContext.SourceID = sourceId;
            MethodInfo method = applet.GetType().GetMethods().Where(m => m.Name == rule).OrderBy(m => m.GetParameters().Length == (args.Length > 0 ? 1 : 0) ? 0 : 1).First();
            Result result = (Result)Invoke(applet, method, method.GetParameters().Length == 0 ? new object[0] : new object[] { args });
            return result + applet.Flush();
        }

        public Result Answer(string answer)
        {
            MessageBox box = Message;
            Message = null;
            if (box == null || box.Callback == null)
            {
                return Result.Success;
            }
            return box.Callback(answer) + box.Applet.Flush();
        }

        internal VisualApplet Create(string moniker, VisualApplet parent)
        {
            VisualApplet applet = (VisualApplet)Activator.CreateInstance(CompList.FindType(moniker));
            applet.Session = this;
            applet.Parent = parent;
            applet.AppletID = moniker + "#" + (++m_NextId);
            return applet;
        }

        /// <summary>
        /// SetDefaultValues, then the InitView overload that fits the arguments best.
        /// </summary>
        internal Result Start(VisualApplet applet, object[] args)
        {
            Result result = applet.RunSetDefaultValues();
            MethodInfo init = applet.GetType().GetMethods()
                .Where(m => m.Name == "InitView" && m.GetParameters().Length == args.Length)
                .OrderByDescending(m => m.GetParameters().Select((p, i) => Fit(p.ParameterType, args[i])).Sum())
                .First();
            result += (Result)Invoke(applet, init, args);
            return result + applet.Flush();
        }

        /// <summary>
        /// Takes a child applet off the screen and hands its values to the opener's callback.
        /// </summary>
        internal Result Close(VisualApplet applet, object[] values)
        {
            Applets.Remove(applet);
            applet.RunCleanUp();
            if (applet.Callback == null)
            {
                return Result.Success;
            }
            return applet.Callback(values) + applet.Parent.Flush();
        }

        private static int Fit(Type type, object arg)
        {
            if (arg == null) return type.IsValueType ? -100 : 1;
            if (arg.GetType() == type) return 2;
            return type.IsInstanceOfType(arg) ? 1 : -100;
        }

        private static object Invoke(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }

    /// <summary>
    /// Base of the applets: components, state, views and the rules the views raise.
    /// </summary>
    public abstract class VisualApplet
    {
        private readonly Dictionary<string, object> m_State = new Dictionary<string, object>();
        private readonly List<string[]> m_Pending = new List<string[]>();
        private readonly List<VisualDelegate> m_Children = new List<VisualDelegate>();

        public CompList CompList { get; } = new CompList();
        public ViewContext VContext { get; } = new ViewContext();
        public bool IsClean { get; set; }
        internal Session Session { get; set; }
        internal VisualApplet Parent { get; set; }
        internal EventDelegate Callback { get; set; }
        internal string AppletID { get; set; }
        internal UserControlContainer Container { get; set; }

        /// <summary>
        /// The views on screen: the page, then the modal views over it.
        /// </summary>
        public List<View> Views { get; } = new List<View>();

        protected virtual string PageUrl
        {
            get { return null; }
        }

        /// <summary>
        /// The folder of the applet's views: "CDR" for the Welririx.CDR applets.
        /// </summary>
        protected string PagePath
        {
            get { return GetType().Namespace.Split('.')[1]; }
        }

        public User CurrentUser
        {
            get { return Session.User; }
        }

        public IEnumerable<VisualDelegate> ChildDelegates
        {
            get { return m_Children.ToList(); }
        }

        public virtual Result InitView()
        {
            return SetViewPage(PageUrl);
        }

        protected virtual Result SetDefaultValues()
        {
            return Result.Success;
        }

        protected virtual void CleanUpStateSettings()
        {
        }

        protected virtual Result InitialLoad()
        {
            return Result.Success;
        }

        protected virtual Result InitialLoad(string id)
        {
            return Result.Success;
        }

        protected virtual Result CheckContinue()
        {
            return Result.Success;
        }

        internal Result RunSetDefaultValues()
        {
            return SetDefaultValues();
        }

        internal void RunCleanUp()
        {
            CleanUpStateSettings();
        }

        public object GetStateValue(string name)
        {
            object value;
            return m_State.TryGetValue(name, out value) ? value : null;
        }

        public void SaveStateValue(string name, object value)
        {
            m_State[name] = value;
        }

        public void ClearStateValue(string name)
        {
            m_State.Remove(name);
        }

        public object NewComponent(string moniker)
        {
            Type type = CompList.FindType(moniker);
            return type == null ? null : CompList.Create(type);
        }

        public T NewComponent<T>()
        {
            return (T)CompList.Create(typeof(T));
        }

        public Result SetComponentProperty(string path, object value)
        {
            CompList.SetValue(path, value);
            return Result.Success;
        }

        #region Views

        public Result SetViewPage(string url)
        {
            m_Pending.Add(new[] { "page", url });
            return Result.Success;
        }

        public Result OpenWindow(string url, int width, int height)
        {
            return SetViewPage(url);
        }

        public Result OpenModalWindow(string url, int width, int height, string title)
        {
            m_Pending.Add(new[] { "modal", url, title });
            return Result.Success;
        }

        public Result SwapView(string containerId, string url)
        {
            m_Pending.Add(new[] { "swap", url, containerId });
            return Result.Success;
        }

        /// <summary>
        /// Closes the top modal view and runs the method the first value names; with no modal view
        /// open, closes the applet and hands the values to its opener.
        /// </summary>
        public Result CloseModalView(params object[] values)
        {
            if (Views.Count > 1)
            {
                Views.RemoveAt(Views.Count - 1);
                VContext.Page.ViewPage = Views.Last().Path;
                return values.Length > 0 && values[0] is string ? Session.Raise(this, (string)values[0], null) : Result.Success;
            }
            return Session.Close(this, values);
        }

        /// <summary>
        /// Loads the views asked for, in turn, as a browser requests them after a rule.
        /// </summary>
        internal Result Flush()
        {
            Result result = Result.Success;
            while (m_Pending.Count > 0)
            {
                string[] pending = m_Pending[0];
                m_Pending.RemoveAt(0);
                View view = View.Load(this, pending[1]);
                if (pending[0] == "swap")
                {
                    UserControlContainer container = (UserControlContainer)FindControl(pending[2]);
                    container.Content = view;
                    result += InitialLoad(pending[2]);
                    continue;
                }
                if (pending[0] == "modal")
                {
                    view.Title = pending[2];
                }
                else if (Container != null)
                {
                    Container.Content = view;
                }
                else
                {
                    Views.Clear();
                }
                Views.Add(view);
                VContext.Page.ViewPage = pending[1];
                result += InitialLoad();
            }
            return result;
        }

        #endregion Views

        #region Child applets

        public Result CallChildApplet(string moniker, EventDelegate callback = null, params object[] args)
        {
            VisualApplet child = Session.Create(moniker, this);
            child.Callback = callback;
            Session.Applets.Add(child);
            return Session.Start(child, args);
        }

        public Result AddChildAppletEx(EventDelegate callback, string moniker, string containerId, string bind, params object[] args)
        {
            VisualApplet child = Session.Create(moniker, this);
            child.Callback = callback;
            child.Container = (UserControlContainer)FindControl(containerId);
            m_Children.Add(new VisualDelegate { AppletID = child.AppletID, Moniker = moniker, Bind = bind, Applet = child });
            Result result = Session.Start(child, args);
            // The child starts on the key its bind path holds.
            PropertyInfo key = child.GetType().GetProperty("PrimaryKey");
            if (key != null && key.CanWrite)
            {
                key.SetValue(child, CompList.GetValue(bind), null);
            }
            return result;
        }

        public VisualDelegate FindChild(string moniker)
        {
            return m_Children.FirstOrDefault(d => d.Moniker == moniker);
        }

        public void RemoveChild(string appletId)
        {
            VisualDelegate child = m_Children.FirstOrDefault(d => d.AppletID == appletId);
            if (child != null)
            {
                m_Children.Remove(child);
                child.Applet.Container.Content = null;
                child.Applet.RunCleanUp();
            }
        }

        public object GetDelegateProperty(VisualDelegate child, string name)
        {
            return child.Applet.GetType().GetProperty(name).GetValue(child.Applet, null);
        }

        /// <summary>
        /// Validates each embedded child's page and writes an accepted child's key to its bind path.
        /// </summary>
        public Result ValidateChildApplets()
        {
            Result result = Result.Success;
            foreach (VisualDelegate child in m_Children)
            {
                if (child.Applet.ValidatePageControls())
                {
                    result += SetComponentProperty(child.Bind, GetDelegateProperty(child, "PrimaryKey"));
                }
                else
                {
                    result += new Result(this, 0, ResultSeverity.Error, child.Moniker + " is not valid.");
                }
            }
            return result;
        }

        #endregion Child applets

        #region Controls

        /// <summary>
        /// The controls of the top view, those of its containers included.
        /// </summary>
        internal IEnumerable<WebControl> PageControls
        {
            get { return Views.Count == 0 ? Enumerable.Empty<WebControl>() : Views.Last().All(); }
        }

        public WebControl FindControl(string id)
        {
            return PageControls.FirstOrDefault(c => c.ID == id || c.DecoratedName == id);
        }

        public object GetControlValue(string id)
        {
            WebControl control = FindControl(id);
            return control == null ? null : control.ControlValue;
        }

        public object GetControlValueContaining(string text)
        {
            WebControl control = PageControls.FirstOrDefault(c => c.ID != null && c.DecoratedName.Contains(text));
            return control == null ? null : control.ControlValue;
        }

        public Result SetControlValue(string name, object value)
        {
            FindControl(name).SetValue(value);
            return Result.Success;
        }

        public string GetDecoratedName(string id)
        {
            WebControl control = FindControl(id);
            return control == null ? id : control.DecoratedName;
        }

        public Result SetValidationMessage(string name, string text)
        {
            FindControl(name).ValidationMessage = text;
            return Result.Success;
        }

        /// <summary>
        /// False, with a message on the box, when a required box of this applet is empty or a typed
        /// value did not convert.
        /// </summary>
        public virtual bool ValidatePageControls()
        {
            bool valid = true;
            foreach (WebControl control in PageControls.Where(c => c.View.Applet == this))
            {
                control.ValidationMessage = null;
                if (control.Enabled && control.BadText != null)
                {
                    control.ValidationMessage = "The value is not valid.";
                }
                else if (control.Enabled && control.Required && control.Display.Length == 0)
                {
                    control.ValidationMessage = "A value is required.";
                }
                valid &= control.ValidationMessage == null;
            }
            return valid;
        }

        #endregion Controls

        #region Messages

        /// <summary>
        /// Reads a local string of the applet's module; an unknown code fails and leaves the text.
        /// </summary>
        public Result LoadLocalString(ref string text, string code, params string[] args)
        {
            string found = new ResourceManager(GetType().Assembly.GetName().Name + ".LocalStrings", GetType().Assembly).GetString(code);
            if (found == null)
            {
                return new Result(this, 0, ResultSeverity.Error, "No local string " + code + ".");
            }
            text = string.Format(found, args);
            return Result.Success;
        }

        public string LoadLocalString(string code)
        {
            string text = code;
            LoadLocalString(ref text, code);
            return text;
        }

        public Result OpenMessageBox(string text)
        {
            return OpenMessageBox(text, null, CmdShowMessageBox.MessageBoxButton.OK);
        }

        public Result OpenMessageBox(string text, EventDelegate callback, CmdShowMessageBox.MessageBoxButton buttons)
        {
            Session.Message = new MessageBox { Text = text, Callback = callback, Buttons = buttons, Applet = this };
            return Result.Success;
        }

        #endregion Messages

        /// <summary>
        /// What a button with no rule does: its predefined type's action.
        /// </summary>
        internal virtual Result Press(Button button)
        {
            if (!string.IsNullOrEmpty(button.ClickRuleId))
            {
                return Session.Raise(this, button.ClickRuleId, button.DecoratedName);
            }
            switch (button.PredefinedType)
            {
                case Button.PredefinedButtons.OK:
                    return CheckContinue() + Flush();
                case Button.PredefinedButtons.Cancel:
                    return CloseModalView();
                default:
                    return Result.Success;
            }
        }
    }

    /// <summary>
    /// An applet that shows one component and saves it.
    /// </summary>
    public abstract class InfoViewerApplet : VisualApplet
    {
        public virtual Result InitView(object key)
        {
            return SetViewPage(PageUrl) + InitInfoViewer(key, "Component");
        }

        public Result InitInfoViewer(object key, string compId)
        {
            SaveStateValue("InfoViewerComponent", compId);
            IComponent comp = CompList.GetByID(compId);
            comp.PrimaryKey = key;
            return comp.LoadByKey();
        }

        /// <summary>
        /// Saves the viewed component when the page is valid.
        /// </summary>
        public virtual Result DefaultUpdateRule()
        {
            if (!ValidatePageControls())
            {
                return Result.Success;
            }
            return ((Component)CompList.GetByID((string)GetStateValue("InfoViewerComponent"))).UpdateRow();
        }

        internal override Result Press(Button button)
        {
            if (string.IsNullOrEmpty(button.ClickRuleId) && button.PredefinedType == Button.PredefinedButtons.Save)
            {
                return DefaultUpdateRule() + Flush();
            }
            return base.Press(button);
        }
    }
}
