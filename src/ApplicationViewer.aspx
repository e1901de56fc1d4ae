<%@ Page Title="Application" %>
<wx:EditBox id="ebApplicationNumber" runat="server" Bind="Component.ApplicationNumber" Enabled="false" />
<wx:NavigationBar id="navBar" runat="server">
  <wx:Button id="btnCancel" runat="server" PredefinedType="Cancel" />
</wx:NavigationBar>
