<%@ Control %>
<wx:EditBox id="ebUseNo" runat="server" Bind="UseApplication.ApplicationNumber" PopupRuleId="OnUseApNo" />
