<%@ Page Title="Associate Application" %>
<wx:DropDownBox id="ddbCDRFam" runat="server" ChangeRuleId="OnApplicationCDRChange">
  <wx:DropDownItem runat="server" Value="None" Text="None" />
  <wx:DropDownItem runat="server" Value="Building" Text="Building" />
  <wx:DropDownItem runat="server" Value="Planning" Text="Planning" />
  <wx:DropDownItem runat="server" Value="Project" Text="Project" />
  <wx:DropDownItem runat="server" Value="Use" Text="Use" />
</wx:DropDownBox>
<wx:UserControlContainer id="uccApplications" runat="server" Src="BondBlank.ascx" />
<wx:HTMLComments id="HTMLComments1" runat="server" Bind="BondApplication.Comments" />
<wx:NavigationBar id="navBar" runat="server">
  <wx:Button id="btnSave" runat="server" PredefinedType="Save" ClickRuleId="OnSaveApplication" />
  <wx:Button id="btnCancel" runat="server" PredefinedType="Cancel" />
</wx:NavigationBar>
