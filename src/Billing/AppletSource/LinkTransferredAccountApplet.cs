/*
 * Shows a modal window that links a source account to a target account, either as "transferred to"
 * or as "transferred from". SetDefaultValues registers two Account components in CompList under
 * the SourceAccount and TargetAccount keys. InitView copies the caller's account into the source
 * component, saves the link type in state and opens the window. InitialLoad then renders the
 * label, and the account popup fills in the target. OnSaveClick loads the target, calls the link
 * method that matches the stored type, and then either closes the window with "Refresh" or shows a
 * message. InitView must run before InitialLoad and OnSaveClick, because both read the link type
 * it saves.
 */
using Welririx;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Metadata;
using Welririx.UI.DataUtility;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System;


namespace Welririx.Billing
{
    /// <summary>
    /// LinkTransferredAccountApplet
    /// </summary>
    public class LinkTransferredAccountApplet : Welririx.UI.Web.ChildVisualApplet
    {
        /// <summary>
        /// Link type values passed as InitView's second parameter and kept in state under
        /// SV_LinkType; any other value makes InitView return an error instead of opening the
        /// window.
        /// </summary>
        private const int Link_TransferredToAccount = 1;
        private const int Link_TransferredFromAccount = 2;

        // Child Applet Moniker List
        private const string m_ACCOUNTNUMBERPOPUPAPPLETMoniker = "Welririx.Billing.AccountNumberPopupApplet";

        // Window size
        private const int m_WIDTH = 500;
        /// <summary>
        /// Height of the modal window; together with m_WIDTH it is passed to both OpenModalWindow
        /// calls in InitView, so both link types get the same window size.
        /// </summary>
        private const int m_HEIGHT = 250;

        // AccessIds
        private const int accessId_Link = 36325;

        // State Variable
        private const string SV_LinkType = "LinkType";

        // Applet page
        private const string m_PAGE = @"/LinkTransferredAccount.aspx";
        /// <summary>
        /// Keys under which SetDefaultValues stores the two Account components in CompList; every
        /// handler looks them up by these same keys.
        /// </summary>
        private const string m_SOURCEACCOUNT = "SourceAccount";
        private const string m_TARGETACCOUNT = "TargetAccount";
        /// <summary>
        /// Moniker used for both NewComponent calls, so the source and target are created as the
        /// same component type.
        /// </summary>
        private const string m_ACCOUNTMoniker = "Welririx.Billing.Account";

        #region Properties
        /// <summary>
        /// Applet properties.
        /// </summary>
        protected override string PageUrl
        {
            get
            {
                // Appends the page file name, which begins with a slash, to the base page path;
                // InitView passes this URL to OpenModalWindow.
                return base.PagePath + LinkTransferredAccountApplet.m_PAGE;
            }
        }
        #endregion

        #region Error Code
        /// <summary>
        /// Codes for the error Results this applet creates: NULLComponent when a CompList lookup
        /// returns nothing, FAILEDOperation for a bad link type, a failed message box or a
        /// rendering exception.
        /// </summary>
        private struct AppletResultCodes
        {
            public const long NULLComponent = 0;
            public const long NOTFOUNDControl = 1;
            public const long FAILEDOperation = 2;
        }
        #endregion
        #region Initialization
        /// <summary>
        /// SetDefaultValues creates the source and target Account components.
        /// </summary>
        protected override Welririx.Core.Result SetDefaultValues()
        {
            Result l_eResult = Result.Success;
            // The base defaults run first, and the account components are created only if they
            // succeed.
            l_eResult += base.SetDefaultValues();
            if (l_eResult.IsSuccess)
            {
                // An account is added only when NewComponent yields an IAccount; a null is skipped
                // without changing the Result, and the later handlers then report NULLComponent
                // when their lookup fails.
                IAccount objSourceAccount = this.NewComponent(LinkTransferredAccountApplet.m_ACCOUNTMoniker, this.CurrentUser) as IAccount;
                if (objSourceAccount != null)
                {
                    this.CompList.Add(objSourceAccount, LinkTransferredAccountApplet.m_SOURCEACCOUNT);
                }

                IAccount objTargetAccount = this.NewComponent(LinkTransferredAccountApplet.m_ACCOUNTMoniker, this.CurrentUser) as IAccount;
                if (objTargetAccount != null)
                {
                    this.CompList.Add(objTargetAccount, LinkTransferredAccountApplet.m_TARGETACCOUNT);
                }
            }

            return l_eResult;
        }

        /// <summary>
        /// Cleanup state variables and state values
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            // Base cleanup runs first, then the stored link type is removed so that it is not left
            // in state after the applet is cleaned up.
            this.ClearStateValue(SV_LinkType);
        }
        #endregion

        #region View Initialization
        /// <summary>
        /// InitView is called before the applet page is loaded/reloaded to initialize the views.
        /// </summary>
        /// <param name="parameters">object params[0] - the Source Account object; object params[1] - LinkTransferType.</param>
        public Result InitView(params object[] parameters)
        {
            Result l_eResult = Result.Success;
            // Without this access right no window opens; the user instead gets a Cancel-type
            // message box built from the "NoLinkAccess" resource.
            if (this.CurrentUser.HasAccess(LinkTransferredAccountApplet.accessId_Link))
            {
                IAccount objSourceAccount = this.CompList.GetByID(LinkTransferredAccountApplet.m_SOURCEACCOUNT) as IAccount;
                if (objSourceAccount != null)
                {
                    // parameters[0] must be an IAccount; its properties go into the component
                    // registered under SourceAccount, which is what InitialLoad and OnSaveClick
                    // read.
                    objSourceAccount.CopyPropertiesFrom((IAccount)parameters[0]);
                    int nLinkType = Converter.CastToInt(parameters[1]);
                    // The type is saved before the window opens because RenderTransferAccountPage
                    // and OnSaveClick read it back from state rather than from the parameters.
                    this.SaveStateValue(SV_LinkType, nLinkType);

                    // Only the window title differs between the two types: type 1 loads the
                    // "LinkToTitle" string and type 2 loads "LinkFromTitle".
                    if (nLinkType == Link_TransferredToAccount)
                    {
                        l_eResult += base.OpenModalWindow(PageUrl, m_WIDTH, m_HEIGHT,
                            Welririx.Core.ServerApplication.Strings.LoadLocalString("LinkToTitle", this));
                    }
                    else if (nLinkType == Link_TransferredFromAccount)
                    {
                        l_eResult += base.OpenModalWindow(PageUrl, m_WIDTH, m_HEIGHT,
                            Welririx.Core.ServerApplication.Strings.LoadLocalString("LinkFromTitle", this));
                    }
                    else
                    {
                        // Any other type, for example 0, returns this error and opens no window,
                        // although the value has already been saved in state.
                        l_eResult += new Result(this, AppletResultCodes.FAILEDOperation,
                            ResultSeverity.Error, "Wrong value for LinkTypeValue in the InitView().");
                    }
                }
                else
                {
                    l_eResult += new Result(this, AppletResultCodes.NULLComponent,
                        ResultSeverity.Error, "NULL Account object in the InitView().");
                }
            }
            else
            {
                l_eResult += DisplayMessage("NoLinkAccess", CmdShowMessageBox.MessageBoxType.Cancel);
            }

            return l_eResult;
        }
        #endregion

        #region InitialLoad
        /// <summary>
        /// InitialLoad is called right before the applet page is loaded.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result l_eResult = Result.Success;
            IAccount objSourceAccount = this.CompList.GetByID(LinkTransferredAccountApplet.m_SOURCEACCOUNT) as IAccount;
            if (objSourceAccount != null)
            {
                if (l_eResult.IsSuccess)
                {
                    // The label is rendered before base.InitialLoad runs.
                    l_eResult += RenderTransferAccountPage(objSourceAccount);
                }
            }
            else
            {
                l_eResult += new Result(this, AppletResultCodes.NULLComponent,
                    ResultSeverity.Error, "NULL Account object in the InitialLoad().");
            }

            // base.InitialLoad runs only if rendering succeeded, so a missing source account or a
            // rendering exception stops the base load.
            if (l_eResult.IsSuccess)
            {
                l_eResult += base.InitialLoad();
            }

            return l_eResult;
        }
        #endregion
        #region Event Handlers
        /// <summary>
        /// OnSaveClick is called when the Save Button is clicked on the Screen.
        /// </summary>
        public Result OnSaveClick()
        {
            Result l_eResult = Result.Success;
            IAccount objSourceAccount = this.CompList.GetByID(LinkTransferredAccountApplet.m_SOURCEACCOUNT) as IAccount;
            IAccount objTargetAccount = this.CompList.GetByID(LinkTransferredAccountApplet.m_TARGETACCOUNT) as IAccount;
            if (objSourceAccount != null && objTargetAccount != null)
            {
                // When validation fails, nothing is loaded or linked and the untouched success
                // Result is returned.
                if (this.ValidatePageControls())
                {
                    // The load must both succeed and find data; a no-data result or any failure
                    // leads to the InvalidAccountNumber message, which shows the target's Number.
                    l_eResult += objTargetAccount.LoadByID();
                    if (l_eResult.IsNoDataFound == false && l_eResult.IsSuccess)
                    {
                        // Reads the type InitView saved; a value other than 1 or 2 calls neither
                        // link method, so the Result stays successful and the window closes with
                        // "Refresh".
                        int LinkType = (int)this.GetStateValue(SV_LinkType);
                        if (LinkType == Link_TransferredToAccount)
                        {
                            l_eResult += objSourceAccount.LinkTransferredToAccount(objTargetAccount);
                        }
                        else if (LinkType == Link_TransferredFromAccount)
                        {
                            l_eResult += objSourceAccount.LinkTransferredFromAccount(objTargetAccount);
                        }

                        if (l_eResult.IsSuccess)
                        {
                            // A successful link closes the modal with "Refresh".
                            l_eResult += CloseModalView(true, "Refresh");
                        }
                        else
                        {
                            // Two specific link failure codes are handled here. Each shows a
                            // message and then resets the Result to Success, so the caller sees no
                            // error. Any other failure code is returned as it is, with no message
                            // and the window still open.
                            if (l_eResult.Code == 2432975L)
                            {
                                if (LinkType == Link_TransferredToAccount)
                                {
                                    // For a "to" link the message names the source number and
                                    // passes OnCloseMessageBox, so dismissing it also closes the
                                    // modal. For a "from" link it names the target number, passes
                                    // no handler, and the modal stays open.
                                    l_eResult += DisplayMessage("NotEligibleForTransfer", NullDefault.StringDefault, this.OnCloseMessageBox, objSourceAccount.Number);
                                }
                                else if (LinkType == Link_TransferredFromAccount)
                                {
                                    l_eResult += DisplayMessage("NotEligibleForTransfer", NullDefault.StringDefault, null, objTargetAccount.Number);
                                }
                                // The reset discards both the link failure and any failure from
                                // DisplayMessage.
                                l_eResult = Result.Success;
                            }
                            else if (l_eResult.Code == 2432974L)
                            {
                                // Shows the target number; the modal stays open because no close
                                // handler is passed.
                                l_eResult += DisplayMessage("UnmatchedTransferredAccount", NullDefault.StringDefault, null, objTargetAccount.Number);
                                l_eResult = Result.Success;
                            }
                        }
                    }
                    else
                    {
                        l_eResult += DisplayMessage("InvalidAccountNumber", NullDefault.StringDefault, null, objTargetAccount.Number);
                    }
                }
            }
            else
            {
                l_eResult += new Result(this, AppletResultCodes.NULLComponent,
                    ResultSeverity.Error, "Source Account or Target Account object is NULL in the OnSaveClick().");
            }

            return l_eResult;
        }

        /// <summary>
        /// OnAccountNumberCustomPopupClick is called when the magnifying glass for Account Number control is clicked.
        /// This event handler brings up the AccountNumberPopupApplet for the Target Account.
        /// </summary>
        public Result OnAccountNumberCustomPopupClick()
        {
            Result l_eResult = Result.Success;
            // The current text of the target number edit box is passed as the popup's argument.
            string sTargetAccountNumber = Converter.CastToString(this.GetControlValue(this.GetDecoratedName("ebTargetAccountNumber")));
            // OnAccountNumberPopupClosed is registered as the callback that receives the popup's
            // selection.
            l_eResult += CallChildApplet(LinkTransferredAccountApplet.m_ACCOUNTNUMBERPOPUPAPPLETMoniker,
                this.OnAccountNumberPopupClosed, sTargetAccountNumber);

            return l_eResult;
        }

        /// <summary>
        /// OnAccountNumberPopupClosed is called when the AccountNumberPopup is closed.
        /// </summary>
        /// <param name="p_SelectedAccountInfo">object params[0]: Account Grid selected Row</param>
        public Result OnAccountNumberPopupClosed(params object[] p_SelectedAccountInfo)
        {
            Result l_eResult = Result.Success;
            // An empty argument list, or a first argument that is not a GridState, leaves
            // everything unchanged and returns success.
            if (p_SelectedAccountInfo.Length > 0)
            {
                GridState objGridState = p_SelectedAccountInfo[0] as GridState;
                if (objGridState != null)
                {
                    // Only the first selected row is used: its "Account.Number" cell supplies the
                    // number and its first cell supplies the key.
                    GridState.GridRow row = objGridState.SelectedRows[0];
                    string number = Converter.CastToString(row.Cells["Account.Number"].Value);

                    IAccount objTargetAccount = this.CompList.GetByID(LinkTransferredAccountApplet.m_TARGETACCOUNT) as IAccount;
                    if (objTargetAccount != null)
                    {
                        objTargetAccount.AccountKey = Converter.CastToInt(row.Cells[0].Value);
                        objTargetAccount.Number = number;
                        // Key and number are set before LoadByKey, so the target component holds
                        // the chosen account when OnSaveClick later runs.
                        l_eResult += objTargetAccount.LoadByKey();
                    }
                    else
                    {
                        l_eResult += new Result(this, AppletResultCodes.NULLComponent,
                            ResultSeverity.Error, "NULL Account object in the OnAccountNumberPopupClosed().");
                    }

                    // The selected number is written into the control identified by
                    // VContext.SourceID even when the target component was missing or its load
                    // failed.
                    l_eResult += SetControlValue(VContext.SourceID, number);
                }
            }
            return l_eResult;
        }

        /// <summary>
        /// Close handler for the "NotEligibleForTransfer" box shown after a failed "to" link; it
        /// closes the modal with "Cancel" instead of the "Refresh" used after a successful save.
        /// </summary>
        public Result OnCloseMessageBox(params object[] objParams)
        {
            Result l_eResult = Result.Success;
            l_eResult += CloseModalView(true, "Cancel");
            return l_eResult;
        }
        #endregion Event Handlers

        #region Private Methods
        /// <summary>
        /// Private method to display Message Box.
        /// </summary>
        /// <param name="p_sMsgID">id of the resource text</param>
        /// <param name="p_msgType">CmdShowMessageBox.MessageBoxType</param>
        /// <param name="stringParams">parameters of the resource text</param>
        private Result DisplayMessage(string p_sMsgID, CmdShowMessageBox.MessageBoxType p_msgType, params string[] stringParams)
        {
            Result l_eResult = Result.Success;
            string l_sResourceText = NullDefault.StringDefault;

            // The resource is loaded only when the Strings service exists; without it the text
            // stays at its default and no box opens.
            if (Welririx.Core.ServerApplication.Strings != null)
            {
                l_eResult += Welririx.Core.ServerApplication.Strings.LoadLocalString(ref l_sResourceText, this, p_sMsgID, stringParams);
            }

            // The box opens only when loading succeeded and produced non-empty text, so a missing
            // resource shows nothing.
            if (l_eResult.IsSuccess && l_sResourceText != null && l_sResourceText.Length > 0)
            {
                l_eResult += base.OpenMessageBox(l_sResourceText, p_msgType);
            }
            return l_eResult;
        }

        /// <summary>
        /// Private method to display Message Box.
        /// </summary>
        /// <param name="p_sMessageID">id of the resource text</param>
        /// <param name="p_sControlId">id of the control that gets the validation message</param>
        /// <param name="p_eDelegate">handler called when the message box is closed</param>
        /// <param name="stringParams">parameters of the resource text</param>
        private Result DisplayMessage(string p_sMessageID,
             string p_sControlId,
            Welririx.UI.Web.Events.EventDelegate p_eDelegate,
            params string[] stringParams)
        {
            Result l_eResult = Result.Success;
            // Every message from this overload uses this fixed title, whatever its resource ID.
            string l_sTitle = "Transfer Balance";
            string l_sMessage = NullDefault.StringDefault;

            // stringParams fill the resource text; for example, "NotEligibleForTransfer" receives
            // one account number.
            l_eResult += Welririx.Core.ServerApplication.Strings.LoadLocalString(ref l_sMessage, this, p_sMessageID, stringParams);

            if (l_eResult.IsSuccess)
            {
                // Every call in this file passes NullDefault.StringDefault as the control ID, so
                // only the message box opens; any other ID would also attach the text to that
                // control as a validation message.
                if (p_sControlId == NullDefault.StringDefault)
                {
                    if (p_eDelegate != null)
                    {
                        l_eResult += base.OpenMessageBox(l_sMessage, CmdShowMessageBox.MessageBoxType.Cancel, l_sTitle,
                                    NullDefault.StringDefault,
                                    p_eDelegate, CmdShowMessageBox.MessageBoxButton.Ok);
                    }
                    else
                    {
                        l_eResult += base.OpenMessageBox(l_sMessage, CmdShowMessageBox.MessageBoxType.Cancel, l_sTitle,
                                     NullDefault.StringDefault,
                                     p_eDelegate, CmdShowMessageBox.MessageBoxButton.Ok);
                    }

                }
                else
                {
                    l_eResult += base.OpenMessageBox(l_sMessage, CmdShowMessageBox.MessageBoxType.Cancel, l_sTitle,
                                    NullDefault.StringDefault,
                                    p_eDelegate, CmdShowMessageBox.MessageBoxButton.Ok);
                    if (l_eResult.IsSuccess)
                    {
                        // The validation message is added only after the message box opened
                        // successfully.
                        l_eResult += base.Page.AddCommand(new CmdSetValidationMsg(p_sControlId, l_sMessage));
                    }
                }



                // A failed box or command adds a generic FAILEDOperation error on top of the
                // failing Result.
                if (!l_eResult.IsSuccess)
                {
                    l_eResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error,
                        "Display Message failed in DisplayMessage().");
                }
            }
            else
            {
                // A failed resource load opens nothing and returns FAILEDOperation.
                l_eResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error,
                    "Unable to read resource file in DisplayMessage().");
            }

            return l_eResult;
        }

        /// <summary>
        /// Private method to set field values on the screen by reading values from the Account object.
        /// </summary>
        /// <param name="p_objSourceAccount">Account object</param>
        private Result RenderTransferAccountPage(IAccount p_objSourceAccount)
        {
            Result l_eResult = Result.Success;

            try
            {
                if (p_objSourceAccount != null)
                {
                    Label lblSourceAccountNumber = base.FindControl(GetDecoratedName("lblSourceAccountNumber")) as Label;
                    if (lblSourceAccountNumber != null)
                    {
                        // The number is appended to the label's existing text, followed by a
                        // direction phrase. For example, existing text "Account", number "1001"
                        // and type 1 give "Account 1001 is transferred to ".
                        lblSourceAccountNumber.Text += " " + p_objSourceAccount.Number;
                        if ((int)this.GetStateValue(SV_LinkType) == Link_TransferredToAccount)
                        {
                            lblSourceAccountNumber.Text += " is transferred to ";
                        }
                        else if ((int)this.GetStateValue(SV_LinkType) == Link_TransferredFromAccount)
                        {
                            lblSourceAccountNumber.Text += " is transferred from ";
                        }
                    }

                    EditBox ebTargetAccountNumber = base.FindControl("ebTargetAccountNumber") as EditBox;
                    if (ebTargetAccountNumber != null) // The control could be hidden on the applet page
                    {
                        // Resets the target number box to the default string, so the user picks or
                        // types the target afresh.
                        l_eResult += this.SetControlValueContaining("ebTargetAccountNumber", NullDefault.StringDefault);
                    }
                }
                else
                {
                    l_eResult += new Result(this, AppletResultCodes.NULLComponent,
                        ResultSeverity.Error, "NULL Account object in the RenderTransferBalancePage().");
                }
            }
            catch (Exception ex)
            {
                // Any exception during rendering becomes a FAILEDOperation Result carrying the
                // message and the exception, so InitialLoad then skips the base load.
                l_eResult += new Result(this, AppletResultCodes.FAILEDOperation,
                    ResultSeverity.Error, "Error in the RenderTransferBalancePage(): " + ex.Message, ex);
            }

            return l_eResult;
        }
        #endregion
    }
}
