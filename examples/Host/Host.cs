// The start: does the host's part (parent screen, browser) for the Link Transferred Account screen; see README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using Welririx.Billing;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.Examples
{
    /// <summary>
    /// Runs inside the ASP.NET application domain made by Create and is reached through a remoting
    /// proxy, which MarshalByRefObject allows. Each Run is one user action followed by rendering
    /// the newest window as text.
    /// </summary>
    public class Host : MarshalByRefObject
    {
        /// <summary>
        /// The HTML last rendered for each open window, in the same order as
        /// ChildVisualApplet.Windows; Run keeps the two lists the same length.
        /// </summary>
        private readonly List<string> m_lstPages = new List<string>();
        /// <summary>
        /// Values given by "set", sent with the next postback; PostBack fills and then clears this
        /// same dictionary.
        /// </summary>
        private readonly Dictionary<string, string> m_dictSet = new Dictionary<string, string>();
        private User m_objUser = new User();

        public static void Main()
        {
            // The site is the parent of the base directory; each line read from standard input is
            // one command, until input ends.
            Host l_objHost = Host.Create(AppDomain.CurrentDomain.BaseDirectory + "..");
            string l_sLine;
            while ((l_sLine = Console.ReadLine()) != null)
            {
                Console.Write(l_objHost.Run(l_sLine));
            }
        }

        public static Host Create(string p_sSite) =>
            (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", Path.GetFullPath(p_sSite));

        /// <summary>
        /// A null lease keeps the proxy valid for the host's whole life, so it is not dropped
        /// between commands.
        /// </summary>
        public override object InitializeLifetimeService() => null;

        public string Run(string p_sLine)
        {
            // The appended space makes the split give at least two words, so a missing argument
            // reads as "": "click" gives ["click", ""], and "open 1001 to" gives ["open", "1001",
            // "to", ""].
            string[] l_sWords = (p_sLine + " ").Split(' ');
            switch (l_sWords[0])
            {
                case "login":
                    // Empty words are dropped, so "login 36325" gives a user with access id 36325
                    // and a bare "login" gives one with no ids; a word that is not a number makes
                    // int.Parse throw.
                    this.m_objUser = new User(l_sWords.Skip(1).Where(w => w != "").Select(int.Parse).ToArray());
                    break;
                case "open":
                    // The load result is not checked, so an unknown number leaves only Number set.
                    IAccount l_objAccount = new Account { Number = l_sWords[1] };
                    l_objAccount.LoadByID();
                    // "to" gives link type 1, "from" gives 2 and anything else gives 0.
                    ChildVisualApplet.Open("Welririx.Billing.LinkTransferredAccountApplet", this.m_objUser, l_objAccount,
                        l_sWords[2] == "to" ? 1 : l_sWords[2] == "from" ? 2 : 0);
                    break;
                case "set":
                    this.m_dictSet[l_sWords[1]] = l_sWords[2];
                    break;
                case "click":
                    this.PostBack(l_sWords[1]);
                    break;
                case "ok":
                    ChildVisualApplet.CloseMessageBox();
                    break;
            }

            List<ChildVisualApplet> l_lstWindows = ChildVisualApplet.Windows;
            if (this.m_lstPages.Count > l_lstWindows.Count)
            {
                // The closed window was the newest, so its page sits at the new window count. The
                // parent page is then posted back with no clicked control, so its applet's Load
                // runs any callback that the closed window left.
                this.m_lstPages.RemoveAt(l_lstWindows.Count);
                if (l_lstWindows.Count > 0)
                {
                    this.PostBack(null);
                }
            }
            else if (this.m_lstPages.Count < l_lstWindows.Count)
            {
                // The new window's page is requested with an empty query, which holds no
                // __VIEWSTATE, so the page does a first load.
                this.m_lstPages.Add(this.Request(l_lstWindows.Count - 1, ""));
            }

            // For example, a cancelled dialog gives "== no window ==\n> Close: Cancel\n"; commands
            // are cleared so that each one is shown once.
            string l_sOutput = l_lstWindows.Count > 0 ? "== " + l_lstWindows.Last().Title + " ==\n" + Host.PageText(this.m_lstPages.Last()) : "== no window ==";
            l_sOutput += string.Concat(ChildVisualApplet.Commands.Select(c => "\n> " + c)) + "\n";
            ChildVisualApplet.Commands.Clear();
            return l_sOutput;
        }

        private void PostBack(string p_sClicked)
        {
            int l_nIndex = this.m_lstPages.Count - 1;
            Dictionary<string, string> l_dictForm = this.m_dictSet;
            // Naming a control in __EVENTTARGET makes ASP.NET raise that control's postback event,
            // as with an edit box's find link.
            l_dictForm["__EVENTTARGET"] = p_sClicked;
            foreach (Match l_objInput in Regex.Matches(this.m_lstPages[l_nIndex], "<input[^>]*>"))
            {
                string l_sName = Host.Attribute(l_objInput.Value, "name"), l_sType = Host.Attribute(l_objInput.Value, "type");
                // A submit button's click comes instead from its name and value being sent, so
                // __EVENTTARGET is emptied.
                if (l_sType == "submit" && l_sName == p_sClicked)
                {
                    l_dictForm["__EVENTTARGET"] = "";
                }
                // Text and hidden inputs, such as __VIEWSTATE, keep their rendered value unless
                // "set" gave one. Submit buttons other than the clicked one are left out, so only
                // one click is raised.
                if ((l_sType != "submit" || l_sName == p_sClicked) && !l_dictForm.ContainsKey(l_sName))
                {
                    l_dictForm[l_sName] = Host.Attribute(l_objInput.Value, "value");
                }
            }
            // Selects are not read from the page, so a list value is sent only when "set" gave
            // one.
            string l_sPage = this.Request(l_nIndex, string.Join("&", l_dictForm.Select(f => f.Key + "=" + HttpUtility.UrlEncode(f.Value))));
            l_dictForm.Clear();
            // If the request closed the window, its page is not kept; Run then removes the page.
            if (l_nIndex < ChildVisualApplet.Windows.Count)
            {
                this.m_lstPages[l_nIndex] = l_sPage;
            }
        }

        /// <summary>A query that holds __VIEWSTATE is a postback.</summary>
        private string Request(int p_nWindow, string p_sQuery)
        {
            StringWriter l_objWriter = new StringWriter();
            // Substring(2) strips "~/" from the applet's Url, so
            // "~/AppletSource/AccountNumberPopup.aspx" becomes
            // "AppletSource/AccountNumberPopup.aspx".
            HttpRuntime.ProcessRequest(new PageRequest(ChildVisualApplet.Windows[p_nWindow].Url.Substring(2), p_sQuery, l_objWriter));
            return l_objWriter.ToString();
        }

        /// <summary>
        /// The leading space keeps the name from matching the end of a longer attribute name. A
        /// missing attribute gives the failed group's empty value, and entities such as &amp;amp;
        /// are decoded.
        /// </summary>
        private static string Attribute(string p_sTag, string p_sName) =>
            HttpUtility.HtmlDecode(Regex.Match(p_sTag, " " + p_sName + "=\"([^\"]*)\"").Groups[1].Value);

        /// <summary>The page as text: boxes as [name: value], buttons as [text].</summary>
        private static string PageText(string p_sHtml)
        {
            // Singleline lets a block span lines, and \1 makes the block end at the same tag it
            // opened with.
            string l_sText = Regex.Replace(p_sHtml, "<(head|script).*?</\\1>", "", RegexOptions.Singleline);
            l_sText = Regex.Replace(l_sText, "<input[^>]*>", m => Host.Attribute(m.Value, "type") == "submit" ? "[" + Host.Attribute(m.Value, "value") + "]"
                : Host.Attribute(m.Value, "type") == "text" ? "[" + Host.Attribute(m.Value, "name") + ": " + Host.Attribute(m.Value, "value") + "]" : "");
            l_sText = Regex.Replace(l_sText.Replace("</select>", "]"), "<select[^>]* name=\"([^\"]*)\"[^>]*>", "[$1:");
            // After the tags are removed, whitespace inside each bracket collapses to one space,
            // so options on separate lines read as "[lstAccounts: 1001 1002 1003 1004 ]".
            l_sText = Regex.Replace(HttpUtility.HtmlDecode(Regex.Replace(l_sText, "<[^>]*>", "")), "\\[[^\\]]*", m => Regex.Replace(m.Value, "\\s+", " "));
            return string.Join("\n", l_sText.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0));
        }

        private class PageRequest : SimpleWorkerRequest
        {
            private readonly string m_sPage;

            public PageRequest(string p_sPage, string p_sQuery, TextWriter p_objOutput) : base(p_sPage, p_sQuery, p_objOutput) { this.m_sPage = p_sPage; }

            /// <summary>
            /// The request path is the page under the application root "/", with no extra path
            /// info.
            /// </summary>
            public override string GetFilePath() => "/" + this.m_sPage;

            public override string GetPathInfo() => "";
        }
    }
}
