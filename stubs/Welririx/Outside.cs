// Stand-ins for what the Bond module uses outside itself: the signed-in user (signing in is the
// platform's, so the host just names the user), employees, contacts and the contact picker.
using System.Collections.Generic;
using System.Linq;
using Welririx.Bizpartner.CDB;
using Welririx.CDB;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;

namespace Welririx.Core.AccessControl
{
    /// <summary>
    /// The signed-in user: an employee, numeric rights and path rights.
    /// </summary>
    public class User
    {
        private readonly List<int> m_Rights;
        private readonly List<string> m_AccessRights;

        public User(int employeeId, IEnumerable<int> rights, IEnumerable<string> accessRights)
        {
            Employee = new Employee { EmployeeID = employeeId };
            m_Rights = rights.ToList();
            m_AccessRights = accessRights.ToList();
        }

        public Employee Employee { get; private set; }

        public bool HasAccess(int right)
        {
            return m_Rights.Contains(right);
        }

        public bool HaveAccRight(string path)
        {
            return m_AccessRights.Contains(path);
        }

        public DataProvider GetProvider()
        {
            return DataProvider.Current;
        }
    }
}

namespace Welririx.CDB
{
    public class Employee : Component
    {
        protected override string KeyName
        {
            get { return "EmployeeID"; }
        }

        public int EmployeeID { get; set; }
    }
}

namespace Welririx.Bizpartner.CDB
{
    /// <summary>
    /// A contact; its names are read from the database for the key it holds.
    /// </summary>
    public class Contact : Component
    {
        private string m_FirstName, m_MiddleName;

        public int ContactKey { get; set; }

        public string FirstName
        {
            get { EnsureLoaded(); return m_FirstName; }
            set { m_FirstName = value; }
        }

        public string MiddleName
        {
            get { EnsureLoaded(); return m_MiddleName; }
            set { m_MiddleName = value; }
        }
    }
}

namespace Welririx.Resources
{
    /// <summary>
    /// The contact picker other applets embed: one required box for the contact's key.
    /// </summary>
    public class ContactControlApplet : VisualApplet
    {
        protected override string PageUrl
        {
            get { return PagePath + "/ContactControl.ascx"; }
        }

        protected override Result SetDefaultValues()
        {
            return CompList.Add("Welririx.Bizpartner.CDB.Contact", "Contact");
        }

        /// <summary>
        /// The flags switch the real picker's search and new-contact buttons, which the stand-in
        /// does not have.
        /// </summary>
        public Result InitView(bool allowSearch, bool allowNew)
        {
            return SetViewPage(PageUrl);
        }

        /// <summary>
        /// The key of the chosen contact when it exists, else null.
        /// </summary>
        public object PrimaryKey
        {
            get
            {
                Contact contact = (Contact)CompList.GetByID("Contact");
                return contact.ContactKey > 0 && !contact.LoadByKey().IsNoDataFound ? (object)contact.ContactKey : null;
            }
            set
            {
                ((Contact)CompList.GetByID("Contact")).ContactKey = (int)value;
            }
        }

        public override bool ValidatePageControls()
        {
            if (!base.ValidatePageControls())
            {
                return false;
            }
            if (PrimaryKey == null)
            {
                SetValidationMessage("ebContact", "No contact has this key.");
                return false;
            }
            return true;
        }
    }
}
