<%@ Control Title="Contact" %>
<wx:EditBox id="ebContact" runat="server" Bind="Contact.ContactKey" Required="true" />
<wx:EditBox id="ebContactName" runat="server" Bind="Contact.LastName" Enabled="false" />
