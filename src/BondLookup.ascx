<%@ Control Inherits="Welririx.CDR.BondLookup" Title="Bond Lookup" %>
<wx:SearchGridLayout id="cvDiv" runat="server">
  <wx:SearchRange id="srBondTrackingNumber" runat="server" Column="Bond.BondKey" />
  <wx:EditBox id="ebBondType" runat="server" Column="Bond.BondType" />
  <wx:EditBox id="ebBondClass" runat="server" Column="Bond.BondClass" />
  <wx:SearchRange id="srRecievedDate" runat="server" Column="Bond.ReceivedDateTime" />
  <wx:EditBox id="ebReceivedBy" runat="server" Column="Bond.ReceivedBy" />
  <wx:EditBox id="ebContCapacity" runat="server" Column="BondCont.Capacity" />
  <wx:EditBox id="ebLastName" runat="server" Column="Contact.LastName" />
  <wx:EditBox id="ebFirstName" runat="server" Column="Contact.FirstName" />
  <wx:GroupBox id="GroupBox1" runat="server">
    <wx:DropDownBox id="ddCDRType" runat="server">
      <wx:DropDownItem runat="server" Value="0" Text="None" />
      <wx:DropDownItem runat="server" Value="7" Text="Building" />
      <wx:DropDownItem runat="server" Value="3" Text="Planning" />
      <wx:DropDownItem runat="server" Value="8" Text="Project" />
      <wx:DropDownItem id="Use" runat="server" Value="2" Text="Use" />
    </wx:DropDownBox>
    <wx:EditBox id="ebCDRNumber" runat="server" />
  </wx:GroupBox>
</wx:SearchGridLayout>
<wx:Grid id="gdSearch" runat="server" OnDoubleClickRuleId="SelectBond" Query="select Bond.BondKey, Bond.BondNumber,
    Bond.BondType, Bond.BondClass, Bond.ReceivedDateTime, Bond.ExpireDate from Bond
    left join BondApplication BondAppl on BondAppl.Bond = Bond.BondKey
    left join BondContact BondCont on BondCont.Bond = Bond.BondKey
    left join Contact on Contact.ContactKey = BondCont.Contact where 1 = 1" />
<wx:NavigationBar id="navBar" runat="server">
  <wx:Button id="btnSearch" runat="server" PredefinedType="QuickSearch" />
  <wx:Button id="btnClear" runat="server" PredefinedType="ClearForm" />
  <wx:MenuCommand id="menuCommand1" runat="server" Text="Delete" ClickRuleId="OnConfirmDeleteBond" />
</wx:NavigationBar>
