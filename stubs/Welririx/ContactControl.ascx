<%@ Control Title="Contact" %>
<!-- Stand-in view of the platform's contact picker: one required box for the contact's key. -->
<wx:EditBox id="ebContact" runat="server" Bind="Contact.ContactKey" Required="true" />
