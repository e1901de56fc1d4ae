<%@ Page Title="Bond Editor" %>
<wx:GroupBox id="gbInformation" runat="server">
  <wx:EditBox id="ebBondType" runat="server" Bind="Bond.BondType.Code" />
  <wx:EditBox id="ebBondClass" runat="server" Bind="Bond.BondClass.Code" />
  <wx:EditBox id="ebReceivedBy" runat="server" Bind="Bond.ReceivedBy.EmployeeID" />
  <wx:EditBox id="ebReceivedDateTime" runat="server" Bind="Bond.ReceivedDateTime" />
  <wx:EditBox id="ebExpireDate" runat="server" Bind="Bond.ExpireDate" />
  <wx:EditBox id="ebBondNumber" runat="server" Bind="Bond.BondNumber" />
  <wx:EditBox id="ebPolicyBond" runat="server" Bind="Bond.PolicyBond" />
</wx:GroupBox>
<wx:GroupBox id="gbComments" runat="server">
  <wx:HTMLComments id="Comments" runat="server" Bind="Bond.Comments" />
</wx:GroupBox>
<wx:Grid id="gdContacts" runat="server" Bind="Bond.BondContacts" OnDoubleClickRuleId="OnUpdateBondContact">
  <wx:GridColumn id="gcFirstName" runat="server" Bind="Contact.FirstName" />
  <wx:GridColumn id="gcMiddleName" runat="server" Bind="Contact.MiddleName" />
  <wx:GridColumn id="gcComments" runat="server" Bind="Comments" />
</wx:Grid>
<wx:Grid id="gdTransactions" runat="server" Bind="Bond.BondTransactions" OnDoubleClickRuleId="OnUpdateTransaction">
  <wx:GridColumn id="gcTranApNo" runat="server" Bind="Application.ApplicationKey" ClickRuleId="OnApNumberZoom" />
  <wx:GridColumn id="gcTransactionType" runat="server" Bind="TransactionType.Code" />
  <wx:GridColumn id="gcItemType" runat="server" Bind="ItemType" />
  <wx:GridColumn id="gcAmount" runat="server" Bind="Amount" />
</wx:Grid>
<wx:Grid id="gdApplications" runat="server" Bind="Bond.BondApplications" OnDoubleClickRuleId="OnUpdateApplication"
    OnDeleteRuleId="OnDeleteApplication" CanDelete="true">
  <wx:GridColumn id="gcApNo" runat="server" Bind="Application.ApplicationKey" ClickRuleId="OnApNumberZoom" />
  <wx:GridColumn id="gcApplComments" runat="server" Bind="Comments" />
</wx:Grid>
<wx:NavigationBar id="navBar" runat="server">
  <wx:Button id="btnSave" runat="server" PredefinedType="Save" />
  <wx:Button id="btnNewContact" runat="server" ClickRuleId="OnNewBondContact" />
  <wx:Button id="btnNewTransaction" runat="server" ClickRuleId="OnNewTransaction" />
  <wx:Button id="btnNewApplication" runat="server" ClickRuleId="OnNewApplication" />
  <wx:Button id="btnCancel" runat="server" PredefinedType="Cancel" />
</wx:NavigationBar>
