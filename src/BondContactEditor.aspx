<%@ Page Title="Bond Contact" %>
<wx:UserControlContainer id="uccContact" runat="server" />
<wx:EditBox id="ebCapacity" runat="server" Bind="BondContact.Capacity.Code" />
<wx:HTMLComments id="HTMLComments1" runat="server" Bind="BondContact.Comments" />
<wx:NavigationBar id="navBar" runat="server">
  <wx:Button id="btnSave" runat="server" PredefinedType="Save" ClickRuleId="OnSaveBondContact" />
  <wx:Button id="btnOK" runat="server" PredefinedType="OK" />
  <wx:Button id="btnCancel" runat="server" PredefinedType="Cancel" />
</wx:NavigationBar>
