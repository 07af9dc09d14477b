/*
 * Drives the account link screen end to end by feeding command lines to a Host and checking the
 * text it renders and the accounts file it writes. The constructor copies the site to a new
 * temporary folder with the cp command and starts a host there, so saves never touch the source
 * data. xUnit makes a new instance for each test, so every test starts from the same accounts.
 */
using System;
using System.Diagnostics;
using System.IO;
using Welririx.Examples;
using Xunit;

namespace Welririx.Billing.Tests
{
    /// <summary>
    /// The jobs of the screen, through the start's host on a temporary copy of the site.
    /// </summary>
    public class ScreenTests
    {
        /// <summary>
        /// Four folders up from the test binaries to src/Web; AccountTests also copies its accounts
        /// file from here.
        /// </summary>
        public static readonly string Site = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src/Web"));
        private readonly string m_sCopy = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly Host m_objHost;

        public ScreenTests()
        {
            // Waiting for cp lets the copy finish before the host is created on it.
            Process.Start("cp", "-r " + ScreenTests.Site + " " + this.m_sCopy).WaitForExit();
            this.m_objHost = Host.Create(this.m_sCopy);
        }

        /// <summary>
        /// Runs the lines in order and returns only the output of the last one.
        /// </summary>
        private string Run(params string[] p_sLines)
        {
            string l_sOutput = null;
            foreach (string l_sLine in p_sLines)
            {
                l_sOutput = this.m_objHost.Run(l_sLine);
            }
            return l_sOutput;
        }

        private string Accounts() => File.ReadAllText(this.m_sCopy + "/App_Data/Accounts.xml");

        [Fact]
        public void OpenTransferredTo()
        {
            string l_sPage = this.Run("login 36325", "open 1001 to");
            Assert.StartsWith("== Link Transferred To Account ==", l_sPage);
            Assert.Contains("Account 1001 is transferred to\n[ebTargetAccountNumber: ]", l_sPage);
        }

        [Fact]
        public void OpenIsRefusedWithoutAccessOrLinkType()
        {
            // Without a login the user has no access ids, so no window opens and only a message
            // box command is shown. "up" is neither "to" nor "from", so link type 0 is expected to
            // be reported as an error.
            Assert.Equal("== no window ==\n> MessageBox: You have no access to link transferred accounts.\n", this.Run("open 1001 to"));
            Assert.Contains("> Error: Wrong value for LinkTypeValue", this.Run("login 36325", "open 1001 up"));
        }

        [Fact]
        public void SaveTransferredFrom()
        {
            Assert.Contains("Account 1001 is transferred from", this.Run("login 36325", "open 1001 from"));
            // A rejected save shows a message box, and "ok" closes it while the dialog stays open.
            Assert.Contains("Account 1003 is not eligible", this.Run("set ebTargetAccountNumber 1003", "click btnSave"));
            Assert.StartsWith("== Link Transferred From Account ==", this.Run("ok"));
            Assert.EndsWith("> Close: Refresh\n", this.Run("set ebTargetAccountNumber 2001", "click btnSave"));
            Assert.Contains("Number=\"1001\" TransferredToKey=\"0\" TransferredFromKey=\"5\"", this.Accounts());
        }

        [Fact]
        public void SaveTransferredTo()
        {
            string l_sAccounts = this.Accounts();
            Assert.Contains("Enter the account number.", this.Run("login 36325", "open 1001 to", "click btnSave"));
            Assert.Contains("Account 9999 does not exist.", this.Run("set ebTargetAccountNumber 9999", "click btnSave"));
            Assert.Contains("Account 1004 is already transferred from", this.Run("set ebTargetAccountNumber 1004", "click btnSave"));
            Assert.Contains("Account 1001 is not eligible", this.Run("set ebTargetAccountNumber 1001", "click btnSave"));
            // Rejected saves must leave the accounts file exactly as it was.
            Assert.Equal(l_sAccounts, this.Accounts());
            Assert.Equal("== no window ==\n> Close: Cancel\n", this.Run("ok"));
            Assert.Equal("== no window ==\n> Close: Refresh\n", this.Run("open 1001 to", "set ebTargetAccountNumber 1002", "click btnSave"));
            Assert.Contains("Number=\"1002\" TransferredToKey=\"0\" TransferredFromKey=\"1\"", this.Accounts());
        }

        [Fact]
        public void PopupChoosesTheTargetAccount()
        {
            // Clicking the edit box posts it as __EVENTTARGET, which opens its popup listing the
            // accounts whose number starts with "100".
            Assert.Contains("[lstAccounts: 1001 1002 1003 1004 ]", this.Run("login 36325", "open 1001 to", "set ebTargetAccountNumber 100", "click ebTargetAccountNumber"));
            Assert.Contains("[ebTargetAccountNumber: 100]", this.Run("click btnCancel"));
            // Choosing 1002 and clicking OK closes the popup, and the dialog's box then shows the
            // chosen number.
            Assert.Contains("[ebTargetAccountNumber: 1002]", this.Run("click ebTargetAccountNumber", "set lstAccounts 1002", "click btnOK"));
            Assert.EndsWith("> Close: Refresh\n", this.Run("click btnSave"));
        }

        [Fact]
        public void CancelClosesTheDialog()
        {
            Assert.Equal("== no window ==\n> Close: Cancel\n", this.Run("login 36325", "open 1001 to", "click btnCancel"));
        }
    }
}
