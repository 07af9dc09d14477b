<%@ Page Language="C#" Inherits="Welririx.Billing.AccountNumberPopup" %>
<html>
<head id="Head1" runat="server"><title>Account Number</title></head>
<body>
  <form id="form1" runat="server">
    <w:NavigationBar ID="navAccountNumberPopup" runat="server" />
    <asp:ListBox ID="lstAccounts" runat="server" />
    <w:Button ID="btnOK" runat="server" Text="OK" />
    <w:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" />
  </form>
</body>
</html>
