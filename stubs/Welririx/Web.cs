// Stand-in for the maker's Welririx framework (not the real one): applets, their windows, pages and controls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Compilation;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Page = Welririx.UI.Web.Controls.Page;

namespace Welririx.UI.Web.Events
{
    public delegate Result EventDelegate(params object[] p);
}

namespace Welririx.UI.Web
{
    public class ViewContext
    {
        public string SourceID;
    }

    public abstract class ChildVisualApplet
    {
        /// <summary>The open windows, newest last; the commands shown.</summary>
        public static readonly List<ChildVisualApplet> Windows = new List<ChildVisualApplet>();
        public static readonly List<object> Commands = new List<object>();
        private static EventDelegate m_eMessageBoxDelegate;
        private static Func<Result> m_fPendingCallback;
        private readonly Dictionary<string, object> m_dictState = new Dictionary<string, object>();
        private EventDelegate m_eCallback;

        public string Url, Title;
        public Page Page;
        public User CurrentUser;
        public readonly ComponentList CompList = new ComponentList();
        public readonly ViewContext VContext = new ViewContext();
        protected string PagePath => "~/AppletSource";
        protected abstract string PageUrl { get; }

        public static void Open(string p_sMoniker, User p_objUser, params object[] p_objParams) =>
            Report(Start(p_sMoniker, p_objUser, null, p_objParams));

        protected Result CallChildApplet(string p_sMoniker, EventDelegate p_eCallback, params object[] p_objParams) =>
            Start(p_sMoniker, this.CurrentUser, p_eCallback, p_objParams);

        private static Result Start(string p_sMoniker, User p_objUser, EventDelegate p_eCallback, object[] p_objParams)
        {
            ChildVisualApplet l_objApplet = (ChildVisualApplet)Create(p_sMoniker);
            l_objApplet.CurrentUser = p_objUser;
            l_objApplet.m_eCallback = p_eCallback;
            Result l_eResult = l_objApplet.SetDefaultValues();
            l_eResult += (Result)l_objApplet.GetType().GetMethod("InitView").Invoke(l_objApplet, new object[] { p_objParams });
            return l_eResult;
        }

        private static object Create(string p_sMoniker) => Activator.CreateInstance(BuildManager.GetType(p_sMoniker, true));

        protected object NewComponent(string p_sMoniker, User p_objUser) => Create(p_sMoniker);

        private static void Report(Result p_eResult)
        {
            if (p_eResult.Severity == ResultSeverity.Error)
            {
                Commands.Add(p_eResult);
            }
        }

        public static void CloseMessageBox()
        {
            EventDelegate l_eDelegate = m_eMessageBoxDelegate;
            m_eMessageBoxDelegate = null;
            if (l_eDelegate != null)
            {
                Report(l_eDelegate());
            }
        }

        internal void Load(bool p_bPostBack)
        {
            Func<Result> l_fCallback = m_fPendingCallback;
            m_fPendingCallback = null;
            Report(!p_bPostBack ? this.InitialLoad() : l_fCallback != null ? l_fCallback() : Result.Success);
        }

        /// <summary>Binds each box's text to its DataMember, then runs the handler.</summary>
        internal void RunEvent(string p_sName)
        {
            System.Reflection.MethodInfo l_objMethod = this.GetType().GetMethod(p_sName);
            if (l_objMethod != null)
            {
                foreach (EditBox l_objBox in this.Page.Form.Controls.OfType<EditBox>().Where(b => b.DataMember != null))
                {
                    string[] l_sMember = l_objBox.DataMember.Split('.');
                    object l_objComponent = this.CompList.GetByID(l_sMember[0]);
                    l_objComponent.GetType().GetProperty(l_sMember[1]).SetValue(l_objComponent, l_objBox.Text);
                }
                Report((Result)l_objMethod.Invoke(this, null));
            }
        }

        protected virtual Result SetDefaultValues() => Result.Success;

        protected virtual void CleanUpStateSettings() { }

        protected virtual Result InitialLoad() => Result.Success;

        protected void SaveStateValue(string p_sName, object p_objValue) => this.m_dictState[p_sName] = p_objValue;

        protected object GetStateValue(string p_sName) => this.m_dictState[p_sName];

        protected void ClearStateValue(string p_sName) => this.m_dictState.Remove(p_sName);

        protected Result OpenModalWindow(string p_sUrl, int p_nWidth, int p_nHeight, string p_sTitle)
        {
            this.Url = p_sUrl;
            this.Title = p_sTitle;
            Windows.Add(this);
            return Result.Success;
        }

        protected Result OpenMessageBox(string p_sText, CmdShowMessageBox.MessageBoxType p_eType) =>
            this.OpenMessageBox(p_sText, p_eType, null, null, null, CmdShowMessageBox.MessageBoxButton.Ok);

        protected Result OpenMessageBox(string p_sText, CmdShowMessageBox.MessageBoxType p_eType, string p_sTitle,
            string p_sIcon, EventDelegate p_eDelegate, CmdShowMessageBox.MessageBoxButton p_eButton)
        {
            m_eMessageBoxDelegate = p_eDelegate;
            Commands.Add(new CmdShowMessageBox(p_sText));
            return Result.Success;
        }

        protected Result CloseModalView(bool p_bRefresh, params object[] p_objValues)
        {
            Windows.Remove(this);
            this.CleanUpStateSettings();
            Commands.Add("Close: " + string.Join(", ", p_objValues));
            if (this.m_eCallback != null)
            {
                m_fPendingCallback = () => this.m_eCallback(p_objValues);
            }
            return Result.Success;
        }

        public Result OnCancelClick() => this.CloseModalView(true, "Cancel");

        protected Control FindControl(string p_sName) => this.Page.FindControl(p_sName);

        protected string GetDecoratedName(string p_sName) => p_sName;

        protected object GetControlValue(string p_sName) => ((ITextControl)this.FindControl(p_sName)).Text;

        protected Result SetControlValue(string p_sName, string p_sValue)
        {
            ((ITextControl)this.FindControl(p_sName)).Text = p_sValue;
            return Result.Success;
        }

        protected Result SetControlValueContaining(string p_sPart, string p_sValue)
        {
            foreach (ITextControl l_objControl in this.Page.Form.Controls.OfType<Control>().Where(c => c.ID?.Contains(p_sPart) == true))
            {
                l_objControl.Text = p_sValue;
            }
            return Result.Success;
        }

        protected bool ValidatePageControls()
        {
            this.Page.Validate();
            return this.Page.IsValid;
        }
    }
}

namespace Welririx.UI.Web.Controls
{
    public class Page : System.Web.UI.Page
    {
        public ChildVisualApplet Applet;

        protected override void OnLoad(EventArgs e)
        {
            this.Applet = ChildVisualApplet.Windows[ChildVisualApplet.Windows.Count - 1];
            this.Applet.Page = this;
            this.Applet.Load(this.IsPostBack);
            base.OnLoad(e);
        }

        public Result AddCommand(object p_objCommand)
        {
            ChildVisualApplet.Commands.Add(p_objCommand);
            return Result.Success;
        }
    }

    public class Label : System.Web.UI.WebControls.Label { }

    public class NavigationBar : System.Web.UI.WebControls.Label
    {
        protected override void OnPreRender(EventArgs e)
        {
            this.Text = ((Page)this.Page).Applet.Title;
            base.OnPreRender(e);
        }
    }

    /// <summary>A click runs the applet's "On" + ID less its "btn" + "Click".</summary>
    public class Button : System.Web.UI.WebControls.Button
    {
        protected override void OnClick(EventArgs e) => ((Page)this.Page).Applet.RunEvent("On" + this.ID.Substring(3) + "Click");
    }

    /// <summary>A text box bound to DataMember, with a magnifier link that raises CustomPopup.</summary>
    public class EditBox : TextBox, IPostBackEventHandler
    {
        public string CustomPopup { get; set; }
        public string DataMember { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            if (this.CustomPopup != null)
            {
                writer.Write("<a href=\"" + this.Page.ClientScript.GetPostBackClientHyperlink(this, "") + "\">find</a>");
            }
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            ChildVisualApplet l_objApplet = ((Page)this.Page).Applet;
            l_objApplet.VContext.SourceID = this.ID;
            l_objApplet.RunEvent(this.CustomPopup);
        }
    }

    public class GridState
    {
        public readonly List<GridRow> SelectedRows = new List<GridRow>();

        public class GridRow
        {
            public readonly CellList Cells = new CellList();
        }

        public class CellList : List<Cell>
        {
            public Cell this[string p_sName] => this.Find(c => c.Name == p_sName);
        }

        public class Cell
        {
            public string Name;
            public object Value;
        }
    }

    public class CmdShowMessageBox
    {
        public enum MessageBoxType { Cancel }
        public enum MessageBoxButton { Ok }

        private readonly string m_sText;

        public CmdShowMessageBox(string p_sText) { this.m_sText = p_sText; }

        public override string ToString() => "MessageBox: " + this.m_sText;
    }

    public class CmdSetValidationMsg
    {
        private readonly string m_sText;

        public CmdSetValidationMsg(string p_sControlId, string p_sMessage) { this.m_sText = p_sControlId + ": " + p_sMessage; }

        public override string ToString() => "ValidationMsg " + this.m_sText;
    }
}
