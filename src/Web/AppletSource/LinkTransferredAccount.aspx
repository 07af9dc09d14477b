<%@ Page Language="C#" Inherits="Welririx.Billing.LinkTransferredAccount" %>
<html>
<head id="Head1" runat="server"><title>Link Transferred Account</title></head>
<body>
  <form id="form1" runat="server">
    <w:NavigationBar ID="navLinkTransferredAccount" runat="server" />
    <w:Label ID="lblSourceAccountNumber" runat="server" Text="Account" />
    <w:EditBox ID="ebTargetAccountNumber" runat="server" CustomPopup="OnAccountNumberCustomPopupClick" DataMember="TargetAccount.Number" />
    <asp:RequiredFieldValidator ID="rfvTargetAccountNumber" runat="server" ControlToValidate="ebTargetAccountNumber"
      ErrorMessage="Enter the account number." Display="Dynamic" EnableClientScript="false" />
    <w:Button ID="btnSave" runat="server" Text="Save" />
    <w:Button ID="btnSpace" runat="server" Text=" " Enabled="false" />
    <w:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" />
  </form>
</body>
</html>
