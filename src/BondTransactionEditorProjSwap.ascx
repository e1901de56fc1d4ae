<%@ Control %>
<wx:EditBox id="ebProjNo" runat="server" Bind="ProjectApplication.ApplicationNumber" PopupRuleId="OnProjApNo" />
