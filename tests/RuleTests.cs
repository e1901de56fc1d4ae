/*
 * Checks the validation rules of the bond create and editor applets through the scripted host from
 * HostTest. Each test drives a page with Run command strings, then asserts on the rendered text
 * Run returns or on database rows fetched by Rows. Within a test each Run continues from the state
 * the previous one left, so the order of the calls matters.
 */
using Xunit;

namespace Bonds.Tests
{
    /// <summary>
    /// The rules the jobs rest on: what the editors refuse and keep.
    /// </summary>
    public class RuleTests : HostTest
    {
        [Fact]
        public void CreatePageRefusesUnknownDuplicateAndFamilylessApplications()
        {
            Run("open Welririx.CDR.BondCreateApplet", "press btnNewTransaction", "type ddbCDRFam Building", "type ebAmount 10");
            // The unknown number B-9 is refused, with the message shown beside the field; retyping
            // B-1001 on the next line lets the save go through.
            Assert.Contains("ebBldgNo: B-9  ! No application has this number.", Run("type ebBldgNo B-9", "press btnSave"));
            Run("type ebBldgNo B-1001", "press btnSave");

            // A new application with no product family chosen is refused on the family field.
            Assert.Contains("ddbCDRFam: None  ! Select the product family of the application.", Run("press btnNewApplication", "press btnSave"));
            string duplicate = Run("type ddbCDRFam Building", "type ebBldgNo B-1001", "press btnSave");
            Assert.Contains("ebBldgNo: B-1001  ! The bond is already linked to this application.", duplicate);
            string linked = Run("type ebBldgNo B-1002", "press btnSave");
            // Rows 2 and 3 follow the grid header, so the refused duplicate added no link and
            // B-1002 was linked.
            Assert.Contains("gdApplications:\n    2 | 2 | \n    3 | 3 | \n", linked);
        }

        [Fact]
        public void CreatePageKeepsLinksInUseAndRemovesOthers()
        {
            Run("open Welririx.CDR.BondCreateApplet", "press btnNewTransaction", "type ddbCDRFam Building",
                "type ebBldgNo B-1001", "type ebAmount 10", "press btnSave",
                "press btnNewApplication", "type ddbCDRFam Use", "type ebUseNo U-4001", "press btnSave");

            // Row 2 holds the application used by the saved transaction, so deleting it is refused
            // and the row stays.
            string inUse = Run("delete gdApplications 2");
            Assert.Contains("message: A transaction of the bond uses this application, so the link stays.", inUse);
            Assert.Contains("    2 | 2 | \n", inUse);
            // The message is dismissed with answer OK before the next command; the unused Use link
            // at row 3 is then removed.
            Assert.DoesNotContain("    3 | 6 |", Run("answer OK", "delete gdApplications 3"));
        }

        [Fact]
        public void ReopenedRowsShowTheirApplication()
        {
            Run("open Welririx.CDR.BondCreateApplet", "press btnNewTransaction", "type ddbCDRFam Project",
                "type ebProjNo J-3001", "type ebAmount 10", "press btnSave");

            // Reopening the transaction shows the family and project number it was saved with.
            string transaction = Run("dblclick gdTransactions 2");
            Assert.Contains("ddbCDRFam: Project\n  ebProjNo: J-3001\n", transaction);
            Assert.Contains("gdTransactions:\n    2 |  | 25\n", Run("type ebAmount 25", "press btnSave"));
            string link = Run("dblclick gdApplications 2");
            // Opened from the applications grid, the same link shows its family and number as
            // disabled fields.
            Assert.Contains("ddbCDRFam (disabled): Project\n  ebProjNo (disabled): J-3001\n", link);
        }

        [Fact]
        public void ContactEditorRefusesAnEmptyContact()
        {
            Run("open Welririx.CDR.BondCreateApplet", "press btnNewContact");

            Assert.Contains("ebContact:   ! A value is required.", Run("press btnSave"));
            // Once a value is typed, the contact saves and shows as row 2.
            Assert.Contains("gdContacts:\n    2 | Ben | J | \n", Run("type ebContact 3", "press btnSave"));
        }

        [Fact]
        public void EditorRefusesAReleaseAboveTheBalance()
        {
            CreateExampleBond();
            Run("open Welririx.CDR.BondEditorApplet 1", "press btnNewTransaction", "type DropDownBox1 Release");

            // The release of 600 is refused and the page stays on the transaction, with no new row
            // written.
            string refused = Run("type ebAmount 600", "press btnSave");
            Assert.Contains("message: The release is greater than the bond's balance.", refused);
            Assert.Contains("== Bond Transaction", refused);
            Assert.Equal(1, Rows("select * from BondTransaction").Count);
            // After the message is dismissed, 500 passes and is stored as a Release row.
            Run("answer OK", "type ebAmount 500", "press btnSave");
            Assert.Equal(1, Rows("select * from BondTransaction where TransactionType = @p0 and Amount = @p1", "Release", 500m).Count);
        }

        [Fact]
        public void EditorKeepsStoredLinksInUse()
        {
            CreateExampleBond();
            Run("open Welririx.CDR.BondEditorApplet 1", "press btnNewApplication");
            Assert.Contains("ddbCDRFam: None  ! Select the product family of the application.", Run("press btnSave"));
            Run("type ddbCDRFam Planning", "type ebPlanNo P-2001", "press btnSave");

            // The stored link at row 1 is in use, so it is kept and its ApKey 2 row remains.
            Assert.Contains("message: A transaction of the bond uses this application", Run("delete gdApplications 1"));
            Assert.Equal(1, Rows("select * from BondApplication where ApKey = @p0", 2).Count);
            Run("answer OK", "delete gdApplications 2");
            // The new Planning link at row 2 is unused, so deleting it leaves no row with ApKey 4.
            Assert.Equal(0, Rows("select * from BondApplication where ApKey = @p0", 4).Count);
        }
    }
}
