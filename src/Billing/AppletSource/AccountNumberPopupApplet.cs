using Welririx.Core;
using Welririx.UI.DataUtility;
using Welririx.UI.Web.Controls;
using System.Web.UI.WebControls;


namespace Welririx.Billing
{
    /// <summary>
    /// AccountNumberPopupApplet lists the accounts whose number starts with the given text.
    /// </summary>
    public class AccountNumberPopupApplet : Welririx.UI.Web.ChildVisualApplet
    {
        // State Variable
        private const string SV_NumberStart = "NumberStart";

        // Applet page
        private const string m_PAGE = @"/AccountNumberPopup.aspx";

        #region Properties
        /// <summary>
        /// Applet properties.
        /// </summary>
        protected override string PageUrl
        {
            get
            {
                return base.PagePath + AccountNumberPopupApplet.m_PAGE;
            }
        }
        #endregion

        #region Initialization
        /// <summary>
        /// InitView keeps the start of the account number and opens the window.
        /// </summary>
        /// <param name="parameters">object params[0] - the start of the account number.</param>
        public Result InitView(params object[] parameters)
        {
            Result l_eResult = Result.Success;
            // parameters[0] must be present, or indexing throws. It is kept in state so
            // InitialLoad can read it.
            this.SaveStateValue(SV_NumberStart, Converter.CastToString(parameters[0]));
            l_eResult += base.OpenModalWindow(PageUrl, 300, 300, "Account Number");
            return l_eResult;
        }

        /// <summary>
        /// InitialLoad lists the accounts whose number starts with the kept text.
        /// </summary>
        protected override Result InitialLoad()
        {
            ListBox lstAccounts = base.FindControl("lstAccounts") as ListBox;
            // An empty start matches every account, so the list shows all of them.
            foreach (Account objAccount in Account.LoadByNumberStart((string)this.GetStateValue(SV_NumberStart)))
            {
                lstAccounts.Items.Add(objAccount.Number);
            }

            return base.InitialLoad();
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// OnOKClick closes the window with the chosen account's row: its key in cell 0, its number in "Account.Number".
        /// </summary>
        public Result OnOKClick()
        {
            Result l_eResult = Result.Success;
            string sNumber = Converter.CastToString(this.GetControlValue("lstAccounts"));
            // With nothing chosen, the window stays open and the caller's close handler is not
            // called.
            if (sNumber.Length > 0)
            {
                IAccount objAccount = new Account();
                objAccount.Number = sNumber;
                // If the number matches no account, AccountKey stays 0, and the window still
                // closes with that key.
                l_eResult += objAccount.LoadByID();
                GridState.GridRow row = new GridState.GridRow();
                // Order matters: the caller reads the key from cell 0 and the number by its cell
                // name.
                row.Cells.Add(new GridState.Cell { Name = "Account.AccountKey", Value = objAccount.AccountKey });
                row.Cells.Add(new GridState.Cell { Name = "Account.Number", Value = sNumber });
                GridState objGridState = new GridState();
                objGridState.SelectedRows.Add(row);
                l_eResult += CloseModalView(true, objGridState);
            }

            return l_eResult;
        }
        #endregion
    }
}
