// Stand-in for the DevExpress WinForms controls, built on System.Windows.Forms.
// Tab control and pages: a TabControl that reports page changes with the previous and new page.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraTab
{
    public class XtraTabPage : TabPage
    {
        public XtraTabPage() { UseVisualStyleBackColor = true; }
    }

    public class TabPageChangedEventArgs : EventArgs
    {
        public TabPageChangedEventArgs(XtraTabPage page) { Page = page; }
        public XtraTabPage Page { get; }
    }

    public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);

    public class XtraTabControl : TabControl, ISupportInitialize
    {
        private XtraTabPage _wanted;   // a page chosen before it was added
        private XtraTabPage _shown;

        public event TabPageChangedEventHandler SelectedPageChanged;

        /// <summary>The page on show. A page set before it is added is selected once it is added.</summary>
        public XtraTabPage SelectedTabPage
        {
            get => SelectedTab as XtraTabPage;
            set
            {
                if (value != null && !TabPages.Contains(value)) { _wanted = value; return; }
                _wanted = null;
                if (value != null) SelectedTab = value;
                Report();
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control == _wanted) SelectedTabPage = _wanted;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            Report();
        }

        private void Report()
        {
            var page = SelectedTabPage;
            if (page == _shown) return;
            _shown = page;
            SelectedPageChanged?.Invoke(this, new TabPageChangedEventArgs(page));
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
