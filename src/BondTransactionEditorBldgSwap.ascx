<%@ Control %>
<wx:EditBox id="ebBldgNo" runat="server" Bind="BuildingApplication.ApplicationNumber" PopupRuleId="OnBldgApNo" />
