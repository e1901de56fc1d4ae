<%@ Page Title="Applications" %>
<wx:Grid id="gdApplications" runat="server" Bind="Applications" KeyBind="ApplicationNumber">
  <wx:GridColumn id="gcNumber" runat="server" Bind="ApplicationNumber" />
</wx:Grid>
<wx:NavigationBar id="navBar" runat="server">
  <wx:Button id="btnSelect" runat="server" PredefinedType="Select" ClickRuleId="OnSelect" />
  <wx:Button id="btnCancel" runat="server" PredefinedType="Cancel" />
</wx:NavigationBar>
