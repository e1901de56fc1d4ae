<%@ Page Inherits="Welririx.CDR.AssociatedBonds" %>
<wx:Grid id="grBonds" runat="server" Bind="Application.BondApplications" OnDeleteRuleId="OnRemoveBond"
    AddComponent="BondApplication">
  <wx:GridColumn id="gcKey" runat="server" Bind="Bond.BondKey" />
  <wx:GridColumn id="gcBalance" runat="server" Bind="Bond.Balance" />
  <wx:EditBox id="ebBond" runat="server" Bind="BondApplication.Bond.BondKey" PopupRuleId="OnBondPopup" Required="true" />
</wx:Grid>
<wx:NavigationBar id="navBar" runat="server">
  <wx:Button id="btnCancel" runat="server" PredefinedType="Cancel" />
</wx:NavigationBar>
