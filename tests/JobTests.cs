/*
 * Each test starts from the new database that HostTest's constructor opens, signed in as employee
 * 1 with the bond add and delete rights. Most tests first save example bond 1 with
 * CreateExampleBond. They then feed command lines through Run, which returns only the screen the
 * last command printed, and check that text along with rows read directly through Rows. Commands
 * depend on the state earlier ones leave, so their order matters. All tests share the static
 * DataProvider.Current, and HostTest's assembly attribute turns off parallel test runs.
 */
using System.Linq;
using System.Reflection;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Bonds.Tests
{
    /// <summary>
    /// One test a job of shared/DESIGN.md, run through the host as a user would.
    /// </summary>
    public class JobTests : HostTest
    {
        [Fact]
        public void CreateBondStoresTheBondWithItsRows()
        {
            string screen = CreateExampleBond();

            // The screen is the one printed by the last line of create-bond.txt, the final save.
            Assert.Contains("The new bond's key is 1", screen);
            Assert.Equal("PB-77", Rows("select BondNumber from Bond where BondKey = @p0", 1)[0][0]);
            // Rows passes its values in order, and DataProvider names them @p0, @p1, @p2, so each
            // value must line up with its placeholder.
            Assert.Equal(1, Rows("select * from BondContact where Bond = @p0 and Contact = @p1 and Capacity = @p2", 1, 2, "Owner").Count);
            Assert.Equal(1, Rows("select * from BondTransaction where Bond = @p0 and Application = @p1 and Amount = @p2", 1, 2, 500m).Count);
            Assert.Equal(1, Rows("select * from BondApplication where Bond = @p0 and ApKey = @p1", 1, 2).Count);
        }

        [Fact]
        public void SuccessPageCopiesViewsAndStartsBonds()
        {
            CreateExampleBond();

            // The copy shows bond 1's fields and its transaction but saves nothing until btnSave,
            // so the Bond table still holds one row before the save and two after.
            string copy = Run("press btnNewBondSameInfo");
            Assert.Contains("ebBondNumber: PB-77", copy);
            Assert.Contains("gdTransactions:\n    2 |  | 500\n", copy);
            Assert.Equal(1, Rows("select * from Bond").Count);
            Assert.Contains("The new bond's key is 2", Run("press btnSave"));
            Assert.Equal(1, Rows("select * from BondTransaction where Bond = @p0 and Application = @p1", 2, 2).Count);
            Assert.Equal(1, Rows("select * from BondContact where Bond = @p0 and Contact = @p1", 2, 2).Count);

            // btnView opens the editor on the new bond; Cancel goes back so that btnNewBond can
            // start a create view with an empty ebBondNumber.
            Assert.Contains("== Bond Editor", Run("press btnView"));
            Run("press Cancel");
            Assert.Contains("ebBondNumber: \n", Run("press btnNewBond"));
        }

        [Fact]
        public void EditorSavesFieldsAndStoresRowsAtOnce()
        {
            CreateExampleBond();

            // Each step below is checked in the database right after its save, with no further
            // Save on the editor.
            Run("open Welririx.CDR.BondEditorApplet 1", "type ebBondNumber PB-78", "press Save");
            Assert.Equal("PB-78", Rows("select BondNumber from Bond where BondKey = @p0", 1)[0][0]);
            Run("press btnNewContact", "type ebContact 3", "press btnSave");
            Assert.Equal(1, Rows("select * from BondContact where Bond = @p0 and Contact = @p1", 1, 3).Count);
            Run("dblclick gdContacts 1", "type ebCapacity Agent", "press btnSave");
            Assert.Equal(1, Rows("select * from BondContact where Contact = @p0 and Capacity = @p1", 2, "Agent").Count);
            Run("dblclick gdApplications 1", "type HTMLComments1 Phase one", "press btnSave");
            Assert.Equal("Phase one", Rows("select Comments from BondApplication where BondApplicationKey = @p0", 1)[0][0]);
            // The application row opened for editing is deleted underneath the view, so the save
            // finds no row; adding results keeps the no-data flag, which ToString prints as
            // "Success 0 (no data)".
            Run("dblclick gdApplications 1", "type HTMLComments1 Phase two");
            Rows("delete from BondApplication where BondApplicationKey = @p0", 1);
            Assert.Contains("result: Success 0 (no data)", Run("press btnSave"));
            Run("press btnNewTransaction", "type DropDownBox1 Release", "type ebAmount 200", "press btnSave");
            Assert.Equal(1, Rows("select * from BondTransaction where Bond = @p0 and TransactionType = @p1 and Application = @p2", 1, "Release", 1).Count);
            // The release saved above is row 2 of gdTransactions; the grid and the stored Amount
            // must both show the edited 150.
            string screen = Run("dblclick gdTransactions 2", "type ebAmount 150", "press btnSave");
            Assert.Contains("    2 | 1 | Release |  | 150\n", screen);
            Assert.Equal(150m, Rows("select Amount from BondTransaction where BondTransactionKey = @p0", 2)[0][0]);
        }

        [Fact]
        public void ApplicationNumbersSwapPopupAndZoom()
        {
            CreateExampleBond();
            Run("open Welririx.CDR.BondEditorApplet 1", "press btnNewApplication");

            // Choosing the Planning family clears the number typed for the previous family.
            Assert.Contains("ebPlanNo: \n", Run("type ddbCDRFam Planning"));
            // The popup lists only numbers that start with P-20 in the chosen family, so the
            // Building number B-1001 must not appear.
            string popup = Run("type ebPlanNo P-20", "popup ebPlanNo");
            Assert.Contains("    P-2001 | P-2001\n", popup);
            Assert.DoesNotContain("B-1001", popup);
            Assert.Contains("ebPlanNo: P-2001\n", Run("select gdApplications P-2001", "press Select"));

            // Pressing the gcApNo cell of row 1 opens a viewer where the application number shows
            // but cannot be edited.
            string viewer = Run("press Cancel", "press gdApplications gcApNo 1");
            Assert.Contains("ebApplicationNumber (disabled): B-1001", viewer);
        }

        [Fact]
        public void LookupFindsBondsByFieldsAndApplications()
        {
            CreateExampleBond();
            // The second bond, Other, has no contact and no application, so every search below
            // must leave it out.
            Run("open Welririx.CDR.BondCreateApplet", "type ebBondNumber Other", "press btnSave");
            Run("open Welririx.CDR.BondLookupApplet");

            string byContact = Run("type ebLastName Moss", "press QuickSearch");
            Assert.Contains("    1 | 1 | PB-77", byContact);
            Assert.DoesNotContain("Other", byContact);
            // ClearForm empties the criteria first. The one-day range matches because SearchApplet
            // turns a midnight To end into "less than the next day".
            string byDate = Run("press ClearForm", "type srRecievedDate 2026-12-01..2026-12-01", "press QuickSearch");
            Assert.Contains("    1 | 1 | PB-77", byDate);
            Assert.DoesNotContain("Other", byDate);
            // A number without a product family fails validation on ddCDRType and runs no search;
            // once the family is chosen, the same number finds bond 1.
            string noFamily = Run("press ClearForm", "type ebCDRNumber B-1001", "press QuickSearch");
            Assert.Contains("ddCDRType: None  ! Select the product family of the application.", noFamily);
            string byNumber = Run("type ddCDRType Building", "press QuickSearch");
            Assert.Contains("    1 | 1 | PB-77", byNumber);
            Assert.DoesNotContain("Other", byNumber);
            Assert.DoesNotContain("PB-77", Run("type ebCDRNumber B-1002", "press QuickSearch"));
        }

        [Fact]
        public void DeleteFromLookupRemovesBondWithItsRows()
        {
            CreateExampleBond();
            // QuickSearch fills gdSearch, so a row can be selected for Delete.
            Run("open Welririx.CDR.BondLookupApplet", "press QuickSearch");

            Assert.Contains("message: Select the bond to delete.", Run("press Delete"));
            // "answer OK" closes the select-a-bond message before the row is selected; the
            // confirmation then waits for "answer Yes".
            Assert.Contains("message: Delete bond 1 with", Run("answer OK", "select gdSearch 1", "press Delete"));
            string screen = Run("answer Yes");
            Assert.Contains("message: Bond 1 was deleted.", screen);
            // After the delete, the refreshed grid has no rows, so its buttons line follows the
            // header directly.
            Assert.Contains("gdSearch:\n  buttons", screen);
            Assert.Contains("message: Select the bond to delete.", Run("answer OK", "press Delete"));
            foreach (string table in new[] { "BondContact", "BondTransaction", "BondApplication" })
            {
                Assert.Equal(0, Rows("select * from " + table).Count);
            }
            Assert.Equal(0, Rows("select * from Bond").Count);
        }

        [Fact]
        public void AssociatedBondsListAddAndRemoveLinks()
        {
            CreateExampleBond();
            // The release of 200 against the deposit of 500 gives the 300 that bond 1's row shows
            // below.
            Run("open Welririx.CDR.BondEditorApplet 1", "press btnNewTransaction", "type DropDownBox1 Release",
                "type ebAmount 200", "press btnSave");
            Run("open Welririx.CDR.BondCreateApplet", "type ebBondNumber Other", "press btnSave");

            // The arguments are application 2 and the path prefix that HostTest's granted rights
            // begin with.
            Assert.Contains("grBonds:\n    1 | 1 | 300\n", Run("open Welririx.CDR.AssociatedBondsApplet 2 CDR/Building/"));
            // The popup's search narrows the tracking numbers to 2..2, and Select copies bond 2
            // into ebBond.
            Assert.Contains("ebBond: 2\n", Run("popup ebBond", "type srBondTrackingNumber 2..2", "press QuickSearch",
                "select gdSearch 2", "press Select"));
            Assert.Contains("    2 | 2 | 0\n", Run("accept grBonds"));
            Assert.Equal(1, Rows("select * from BondApplication where Bond = @p0 and ApKey = @p1", 2, 2).Count);
            // Bond 999 does not exist, so accept shows a validation message on ebBond and stores
            // no link.
            Assert.Contains("ebBond: 999  ! The value is not valid.", Run("type ebBond 999", "accept grBonds"));
            Assert.Equal(0, Rows("select * from BondApplication where Bond = @p0", 999).Count);

            Assert.DoesNotContain("    2 | 2 |", Run("delete grBonds 2"));
            Assert.Equal(0, Rows("select * from BondApplication where Bond = @p0", 2).Count);
            // Bond 1's link is refused because its transactions use the application, and the row
            // stays in the grid.
            string inUse = Run("delete grBonds 1");
            Assert.Contains("message: A transaction of the bond uses this application", inUse);
            Assert.Contains("    1 | 1 | 300\n", inUse);
            Run("type ebBond 2", "accept grBonds");
            // The new link for bond 2 is removed from the database before the grid deletes it, so
            // the result carries the no-data flag.
            Rows("delete from BondApplication where BondApplicationKey = @p0", 3);
            Assert.Contains("result: Success 0 (no data)", Run("delete grBonds 3 1"));
        }

        [Fact]
        public void AssociatedBondsFollowTheUsersRights()
        {
            CreateExampleBond();
            // SignIn with no path rights replaces the session, so the grid hides ebBond and
            // refuses both adding and deleting.
            SignIn();

            string screen = Run("open Welririx.CDR.AssociatedBondsApplet 2 CDR/Building/");
            Assert.DoesNotContain("ebBond", screen);
            Assert.Contains("error: grBonds does not allow deleting", Run("delete grBonds 1"));
            Assert.Contains("error: grBonds does not allow adding", Run("accept grBonds"));
        }

        [Fact]
        public void PageClassesLoadWithTheirControlsAndTitles()
        {
            // Each page title is printed with its page path, and AssertFieldsSet checks the page
            // just shown.
            Assert.Contains("== Create Bond [CDR/BondCreate.aspx]", Run("open Welririx.CDR.BondCreateApplet"));
            AssertFieldsSet();
            Assert.Contains("== Bond Transaction [CDR/BondTransactionEditor.aspx]", Run("press btnNewTransaction"));
            AssertFieldsSet();
            Assert.Contains("== Bond Lookup [CDR/BondLookup.ascx]", Run("open Welririx.CDR.BondLookupApplet"));
            AssertFieldsSet();
            Assert.Contains("== Associated Bonds [CDR/AssociatedBonds.aspx]", Run("open Welririx.CDR.AssociatedBondsApplet 2 CDR/Building/"));
            AssertFieldsSet();
        }

        /// <summary>
        /// Every control field of the top view's code-behind holds the control of the same ID.
        /// </summary>
        private void AssertFieldsSet()
        {
            // Top is the session's current applet, and its last view is the page just opened.
            object page = Reader.Session.Top.Views.Last().CodeBehind;
            // DeclaredOnly limits the check to the fields of the code-behind class itself, and
            // only fields whose type derives from WebControl are tested.
            foreach (FieldInfo field in page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(f => typeof(WebControl).IsAssignableFrom(f.FieldType)))
            {
                Assert.True(field.GetValue(page) != null, field.Name + " is not set");
            }
        }
    }
}
