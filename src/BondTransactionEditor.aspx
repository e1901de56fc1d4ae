<%@ Page Inherits="Welririx.CDR.BondTransactionEditor" Title="Bond Transaction" %>
<wx:GroupBox id="gcCDRAppl" runat="server">
  <wx:DropDownBox id="ddbCDRFam" runat="server" ChangeRuleId="OnTransactionCDRChange">
    <wx:DropDownItem runat="server" Value="None" Text="None" />
    <wx:DropDownItem runat="server" Value="Building" Text="Building" />
    <wx:DropDownItem runat="server" Value="Planning" Text="Planning" />
    <wx:DropDownItem runat="server" Value="Project" Text="Project" />
    <wx:DropDownItem runat="server" Value="Use" Text="Use" />
  </wx:DropDownBox>
  <wx:UserControlContainer id="uccTransAppl" runat="server" Src="BondBlank.ascx" />
</wx:GroupBox>
<wx:GroupBox id="gbTrans" runat="server">
  <wx:DropDownBox id="DropDownBox1" runat="server" Bind="BondTransaction.TransactionType.Code">
    <wx:DropDownItem runat="server" Value="Deposit" Text="Deposit" />
    <wx:DropDownItem runat="server" Value="Release" Text="Release" />
  </wx:DropDownBox>
  <wx:EditBox id="ebAmount" runat="server" Bind="BondTransaction.Amount" Required="true" />
  <wx:EditBox id="edTransType" runat="server" Bind="BondTransaction.ItemType" />
  <wx:EditBox id="EditBox1" runat="server" Bind="BondTransaction.CloseDate" />
</wx:GroupBox>
<wx:GroupBox id="gbComments" runat="server">
  <wx:HTMLComments id="HTMLComments1" runat="server" Bind="BondTransaction.Comments" />
</wx:GroupBox>
<wx:NavigationBar id="navBar" runat="server">
  <wx:Button id="btnSave" runat="server" PredefinedType="Save" ClickRuleId="OnSaveTransaction" />
  <wx:Button id="btnCancel" runat="server" PredefinedType="Cancel" />
</wx:NavigationBar>
