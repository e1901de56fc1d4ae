<%@ Control %>
<wx:EditBox id="ebPlanNo" runat="server" Bind="PlanningApplication.ApplicationNumber" PopupRuleId="OnPlanApNo" />
