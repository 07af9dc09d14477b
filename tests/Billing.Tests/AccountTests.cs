/*
 * Checks that a link is saved. Accounts.xml is copied into App_Data under the test's base
 * directory, where Account reads and writes; 1001 (key 1) is linked to 2001 (key 5), and a fresh
 * load by key must see the link.
 */
using System;
using System.IO;
using Xunit;

namespace Welririx.Billing.Tests
{
    /// <summary>
    /// Account's link, on a copy of the data file.
    /// </summary>
    public class AccountTests
    {
        [Fact]
        public void LinkIsReadBackByALaterLoad()
        {
            string l_sData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data");
            Directory.CreateDirectory(l_sData);
            File.Copy(ScreenTests.Site + "/App_Data/Accounts.xml", l_sData + "/Accounts.xml", true);
            Account l_objOld = new Account { Number = "1001" }, l_objNew = new Account { Number = "2001" };
            l_objOld.LoadByID();
            l_objNew.LoadByID();
            Assert.True(l_objNew.LinkTransferredFromAccount(l_objOld).IsSuccess);

            Account l_objLoaded = new Account { AccountKey = 1 };
            Assert.True(l_objLoaded.LoadByKey().IsSuccess);
            Assert.Equal(5, l_objLoaded.TransferredToKey);
            // Account 1 now has a target, so linking it again fails with 2432975 whatever the
            // target is.
            Assert.Equal(2432975L, l_objLoaded.LinkTransferredToAccount(new Account()).Code);
        }
    }
}
