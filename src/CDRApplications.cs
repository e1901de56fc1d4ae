/*
 * Four application families (Building, Planning, Project and Use) are set up the same way, and
 * each one differs only by its key property. CDRApplication.Load finds a row by ApplicationNumber
 * through Component.LoadBy. The popup applet fills a collection by number prefix, shows its page,
 * and closes with the grid's state. The viewer applet adds the family's class to its CompList
 * under the ID "Component", and its page comes from PagePath.
 */
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;

namespace Welririx.CDR
{
    /// <summary>
    /// An application of one family: its number and the Application it stands for.
    /// </summary>
    public interface ICDRApplication : IComponent
    {
        string ApplicationNumber { get; set; }
        IApplication Application { get; }
        Result Load();
    }

    /// <summary>
    /// What the four family applications share; each adds its own key.
    /// </summary>
    public abstract class CDRApplication : Component, ICDRApplication
    {
        public string ApplicationNumber { get; set; }
        public IApplication Application { get; set; } = new Application();

        /// <summary>
        /// Loads the application with this number; no such number gives no data.
        /// </summary>
        public Result Load()
        {
            // The table is the runtime class name, so for BuildingApplication this runs "select *
            // from BuildingApplication where ApplicationNumber = @p0". When no row is found,
            // LoadBy returns NoDataFound without calling Fill, so every property keeps its current
            // value.
            return LoadBy("ApplicationNumber", ApplicationNumber);
        }
    }

    /// <summary>
    /// Lists a family's applications whose number starts with the text given; Select closes it
    /// with its grid's state, keyed by the number.
    /// </summary>
    public abstract class ApplicationsPopupApplet<T> : VisualApplet where T : CDRApplication
    {
        public ComponentCollection Applications { get; } = new ComponentCollection(typeof(T), "Application");

        public Result InitView(bool modal, string number)
        {
            // The match is a prefix match: "B12" becomes "B12%". An empty or null number becomes
            // "%", which matches every row whose number is not null. Rows come back in key order.
            Applications.LoadWhere("ApplicationNumber like @p0", number + "%");
            return SetViewPage(PagePath + "/ApplicationsPopup.aspx");
        }

        public Result OnSelect()
        {
            // Grid.ControlValue is the grid's GridState, so the popup closes with the selected key
            // and the deleted keys.
            return CloseModalView(GetControlValue("gdApplications"));
        }
    }

    /// <summary>
    /// Shows the application of a family key.
    /// </summary>
    public abstract class ApplicationViewerApplet<T> : InfoViewerApplet where T : CDRApplication
    {
        protected override string PageUrl
        {
            get { return PagePath + "/ApplicationViewer.aspx"; }
        }

        protected override Result SetDefaultValues()
        {
            Result result = base.SetDefaultValues();
            // The type is found by T's full name and created, and CompList.Add replaces any
            // component already held under "Component".
            result += CompList.Add(typeof(T).FullName, "Component");
            return result;
        }
    }
}

namespace Welririx.CDR.Building
{
    public interface IBuildingApplication : ICDRApplication
    {
        /// <summary>
        /// Component.KeyName is the class name plus "Key", so this name must stay
        /// BuildingApplicationKey. PrimaryKey, LoadByKey and the insert, update and delete
        /// statements all look it up by that name.
        /// </summary>
        int BuildingApplicationKey { get; set; }
    }

    public class BuildingApplication : CDRApplication, IBuildingApplication
    {
        /// <summary>
        /// The grid and the row statements read this as the key column. It is left out of inserts,
        /// and InsertRow sets it to the key the database gives.
        /// </summary>
        public int BuildingApplicationKey { get; set; }
    }

    public class BldgApplicationsPopupApplet : ApplicationsPopupApplet<BuildingApplication>
    {
    }

    public class BldgApplicationViewerApplet : ApplicationViewerApplet<BuildingApplication>
    {
    }
}

namespace Welririx.CDR.Planning
{
    public interface IPlanningApplication : ICDRApplication
    {
        int PlanningApplicationKey { get; set; }
    }

    public class PlanningApplication : CDRApplication, IPlanningApplication
    {
        public int PlanningApplicationKey { get; set; }
    }

    public class PlanApplicationsPopupApplet : ApplicationsPopupApplet<PlanningApplication>
    {
    }

    public class PlanApplicationViewerApplet : ApplicationViewerApplet<PlanningApplication>
    {
    }
}

namespace Welririx.CDR.Project
{
    public interface IProjectApplication : ICDRApplication
    {
        int ProjectApplicationKey { get; set; }
    }

    public class ProjectApplication : CDRApplication, IProjectApplication
    {
        public int ProjectApplicationKey { get; set; }
    }

    public class ProjApplicationsPopupApplet : ApplicationsPopupApplet<ProjectApplication>
    {
    }

    public class ProjApplicationViewerApplet : ApplicationViewerApplet<ProjectApplication>
    {
    }
}

namespace Welririx.CDR.Use
{
    public interface IUseApplication : ICDRApplication
    {
        int UseApplicationKey { get; set; }
    }

    public class UseApplication : CDRApplication, IUseApplication
    {
        public int UseApplicationKey { get; set; }
    }

    public class UseApplicationsPopupApplet : ApplicationsPopupApplet<UseApplication>
    {
    }

    public class UseApplicationViewerApplet : ApplicationViewerApplet<UseApplication>
    {
    }
}
