/*
 * Keeps accounts in one XML file as a list of Account elements whose properties are attributes,
 * and links an old account to the new one it was transferred to. Every load reads the whole file
 * afresh, finds the first matching record and copies it into the calling instance, so nothing is
 * cached between calls. A link first checks both accounts. It then sets the keys on the two
 * instances passed in, reads the file again, replaces the two matching records and writes the
 * whole list back. Rule failures come back as error Results, and the file is written only when a
 * link succeeds.
 */
using Welririx.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;


namespace Welririx.Billing
{
    /// <summary>
    /// IAccount
    /// </summary>
    public interface IAccount
    {
        int AccountKey { get; set; }
        string Number { get; set; }
        Result LoadByID();
        Result LoadByKey();
        void CopyPropertiesFrom(IAccount p_objAccount);
        Result LinkTransferredToAccount(IAccount p_objNewAccount);
        Result LinkTransferredFromAccount(IAccount p_objOldAccount);
    }

    /// <summary>
    /// Account, kept in App_Data/Accounts.xml under the application's base directory.
    /// </summary>
    public class Account : IAccount
    {
        /// <summary>
        /// Fixed from the base directory when the type is first used, so Accounts.xml must be in
        /// place there before any load; AccountTests copies it in.
        /// </summary>
        private static readonly string m_DATAFILE = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "Accounts.xml");
        private static readonly XmlSerializer m_SERIALIZER = new XmlSerializer(typeof(List<Account>));

        #region Properties
        /// <summary>
        /// Account properties; a transferred key is 0 for none.
        /// </summary>
        [XmlAttribute] public int AccountKey { get; set; }
        [XmlAttribute] public string Number { get; set; }
        [XmlAttribute] public int TransferredToKey { get; set; }
        [XmlAttribute] public int TransferredFromKey { get; set; }
        #endregion

        #region Load
        /// <summary>
        /// LoadByID loads the account by its Number.
        /// </summary>
        public Result LoadByID()
        {
            // Matches on Number; when nothing matches, this instance is left unchanged and a
            // NoDataFound result is returned.
            return this.Load(a => a.Number == this.Number);
        }

        /// <summary>
        /// LoadByKey loads the account by its AccountKey.
        /// </summary>
        public Result LoadByKey()
        {
            return this.Load(a => a.AccountKey == this.AccountKey);
        }

        /// <summary>
        /// LoadByNumberStart lists the accounts whose number starts with the text.
        /// </summary>
        public static List<Account> LoadByNumberStart(string p_sText)
        {
            // Uses the culture-sensitive StartsWith and keeps the file's order; an empty text
            // matches every account.
            return Account.ReadAll().FindAll(a => a.Number.StartsWith(p_sText));
        }

        /// <summary>
        /// CopyPropertiesFrom copies every property of the account.
        /// </summary>
        public void CopyPropertiesFrom(IAccount p_objAccount)
        {
            // The cast means only Account instances can be copied from; any other IAccount throws
            // InvalidCastException.
            Account l_objAccount = (Account)p_objAccount;
            this.AccountKey = l_objAccount.AccountKey;
            this.Number = l_objAccount.Number;
            this.TransferredToKey = l_objAccount.TransferredToKey;
            this.TransferredFromKey = l_objAccount.TransferredFromKey;
        }
        #endregion

        #region Link
        /// <summary>
        /// LinkTransferredToAccount links this (old) account to the new one.
        /// </summary>
        public Result LinkTransferredToAccount(IAccount p_objNewAccount)
        {
            // Both link methods hand Link the old account first, so the rules below hold whichever
            // side starts.
            return Account.Link(this, (Account)p_objNewAccount);
        }

        /// <summary>
        /// LinkTransferredFromAccount links the old account to this (new) one.
        /// </summary>
        public Result LinkTransferredFromAccount(IAccount p_objOldAccount)
        {
            return Account.Link((Account)p_objOldAccount, this);
        }
        #endregion

        #region Private Methods
        private static Result Link(Account p_objOld, Account p_objNew)
        {
            Result l_eResult = Result.Success;
            // An account linked to itself, or an old account that already has a target, fails with
            // 2432975 against the old one. This check wins over the next one, which fails with
            // 2432974 when the new account already has a source.
            if (p_objOld.AccountKey == p_objNew.AccountKey || p_objOld.TransferredToKey != 0)
            {
                l_eResult += new Result(p_objOld, 2432975L, ResultSeverity.Error, "Account is not eligible for transfer.");
            }
            else if (p_objNew.TransferredFromKey != 0)
            {
                l_eResult += new Result(p_objNew, 2432974L, ResultSeverity.Error, "Account is already transferred from an account.");
            }
            else
            {
                // For example, take old 1001 with key 1 and new 2001 with key 5. Then
                // old.TransferredToKey becomes 5 and new.TransferredFromKey becomes 1, both on
                // these instances and in the file.
                p_objOld.TransferredToKey = p_objNew.AccountKey;
                p_objNew.TransferredFromKey = p_objOld.AccountKey;
                // The file is read again so that every other record is written back as stored; the
                // two records are found by key, not by number.
                List<Account> l_lstAccounts = Account.ReadAll();
                l_lstAccounts.Find(a => a.AccountKey == p_objOld.AccountKey).CopyPropertiesFrom(p_objOld);
                l_lstAccounts.Find(a => a.AccountKey == p_objNew.AccountKey).CopyPropertiesFrom(p_objNew);
                // File.Create truncates an existing file, so the whole list is rewritten.
                using (Stream l_objStream = File.Create(m_DATAFILE))
                {
                    m_SERIALIZER.Serialize(l_objStream, l_lstAccounts);
                }
            }

            return l_eResult;
        }

        private Result Load(Predicate<Account> p_fMatch)
        {
            Result l_eResult = Result.Success;
            Account l_objAccount = Account.ReadAll().Find(p_fMatch);
            if (l_objAccount != null)
            {
                this.CopyPropertiesFrom(l_objAccount);
            }
            else
            {
                // A missing account is NoDataFound with code 1, not an error, so callers can test
                // it with IsNoDataFound.
                l_eResult += new Result(this, 1, ResultSeverity.NoDataFound, "Account is not found.");
            }

            return l_eResult;
        }

        private static List<Account> ReadAll()
        {
            // Each call opens the file, so a missing file throws FileNotFoundException; the list
            // holds new objects unrelated to any instance a caller holds.
            using (Stream l_objStream = File.OpenRead(m_DATAFILE))
            {
                return (List<Account>)m_SERIALIZER.Deserialize(l_objStream);
            }
        }
        #endregion
    }
}
