<%@ Page Title="Bond Created" %>
<wx:TextTemplate id="ttTitle" runat="server">
  <wx:Label runat="server" Text="The new bond's key is" />
  <wx:Label runat="server" />
</wx:TextTemplate>
<wx:NavigationBar id="navBar" runat="server">
  <wx:Button id="btnNewBond" runat="server" ClickRuleId="OnNewBond" />
  <wx:Button id="btnNewBondSameInfo" runat="server" ClickRuleId="OnNewBondSameInfo" />
  <wx:Button id="btnView" runat="server" ClickRuleId="OnBondInfoViewer" />
  <wx:Button id="btnCancel" runat="server" PredefinedType="Cancel" />
</wx:NavigationBar>
