using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Billing
{
    /// <summary>
    /// Page for LinkTransferredAccountApplet
    /// </summary>
    public class LinkTransferredAccount : Welririx.UI.Web.Controls.Page
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected Welririx.UI.Web.Controls.NavigationBar navLinkTransferredAccount;
        protected Welririx.UI.Web.Controls.Button btnSave;
        protected Welririx.UI.Web.Controls.Button btnSpace;
        protected Welririx.UI.Web.Controls.Button btnCancel;

        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }
}
