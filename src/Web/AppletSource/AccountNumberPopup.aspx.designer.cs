namespace Welririx.Billing
{
    /// <summary>
    /// Page for AccountNumberPopupApplet
    /// </summary>
    public class AccountNumberPopup : Welririx.UI.Web.Controls.Page
    {
    }
}
