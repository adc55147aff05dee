// Stand-in for the DevExpress WinForms controls, built on System.Windows.Forms.
// Editor settings ("repository items"): shared by a standalone editor (its Properties) and by grid
// columns (ColumnEdit). An editor listens to Changed and applies what it shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Glyph, Combo, Close, Right, Left, Up, Down, Ellipsis, Plus, Minus, Delete, OK, Search, Clear }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }

    public class EditorButton
    {
        public EditorButton() { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; set; }
    }

    public class EditorButtonCollection : List<EditorButton> { }

    public class LookUpColumnInfo
    {
        public LookUpColumnInfo() { }
        public LookUpColumnInfo(string fieldName, string caption) { FieldName = fieldName; Caption = caption; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
    }

    public class LookUpColumnInfoCollection : List<LookUpColumnInfo> { }

    /// <summary>A combo box's items; every change is reported so the editor can refill its list.</summary>
    public class ComboBoxItemCollection : Collection<object>
    {
        internal event EventHandler Changed;

        public void AddRange(object[] items)
        {
            foreach (var item in items) Items.Add(item);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        protected override void InsertItem(int index, object item) { base.InsertItem(index, item); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void SetItem(int index, object item) { base.SetItem(index, item); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(this, EventArgs.Empty); }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : Component, ISupportInitialize
    {
        private bool _readOnly;
        public string Name { get; set; }
        public bool AutoHeight { get; set; } = true;
        public DefaultBoolean AllowNullInput { get; set; }
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo EditFormat { get; } = new FormatInfo();
        public bool ReadOnly { get => _readOnly; set { _readOnly = value; OnChanged(); } }

        /// <summary>Raised when a setting that an editor shows has changed.</summary>
        public event EventHandler Changed;
        protected void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// BeginInit does nothing in this stub, so every setter called before EndInit still raises
        /// Changed at once, and EndInit raises it once more; DevExpress holds change notices back
        /// until EndInit.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() => OnChanged();
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private int _maxLength;
        public int MaxLength { get => _maxLength; set { _maxLength = value; OnChanged(); } }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit { }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        private TextEditStyles _style;
        /// <summary>
        /// Buttons starts empty here, and adding or removing a button does not raise Changed; a new
        /// DevExpress button editor already holds one default button.
        /// </summary>
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get => _style; set { _style = value; OnChanged(); } }
    }

    public class RepositoryItemMemoExEdit : RepositoryItemButtonEdit
    {
        public bool ShowIcon { get; set; } = true;
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        /// <summary>
        /// MinValue, MaxValue and IsFloatValue do not raise Changed in this stub, unlike
        /// DevExpress, where changing an editor setting notifies the editors that use it.
        /// </summary>
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        public bool IsFloatValue { get; set; } = true;

        /// <summary>Keeps a value within MinValue..MaxValue, unless both are 0 (no limits).</summary>
        internal decimal Limit(decimal value)
        {
            if (!IsFloatValue) value = Math.Round(value);
            if (MinValue == 0m && MaxValue == 0m) return value;
            return Math.Max(MinValue, Math.Min(MaxValue, value));
        }
    }

    public class RepositoryItemDateEdit : RepositoryItemButtonEdit
    {
        public DefaultBoolean CalendarTimeEditing { get; set; }
        public RepositoryItemButtonEdit CalendarTimeProperties { get; } = new RepositoryItemButtonEdit();

        /// <summary>The format shown: the display format set, else the date and, when the time is edited, the time.</summary>
        internal string ShownFormat => !DisplayFormat.IsEmpty ? DisplayFormat.FormatString
            : CalendarTimeEditing == DefaultBoolean.True ? "g" : "d";
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private string _caption = "";
        public string Caption { get => _caption; set { _caption = value ?? ""; OnChanged(); } }
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        public RepositoryItemComboBox() { Items.Changed += (s, e) => OnChanged(); }
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
    }

    /// <summary>A picker over a list: it stores the ValueMember of the chosen row and shows its DisplayMember.</summary>
    public class RepositoryItemLookUpEditBase : RepositoryItemButtonEdit
    {
        private object _dataSource;
        private string _displayMember = "", _valueMember = "", _nullText = "";

        public object DataSource { get => _dataSource; set { _dataSource = value; OnChanged(); } }
        public string DisplayMember { get => _displayMember; set { _displayMember = value ?? ""; OnChanged(); } }
        public string ValueMember { get => _valueMember; set { _valueMember = value ?? ""; OnChanged(); } }
        public string NullText { get => _nullText; set { _nullText = value ?? ""; OnChanged(); } }

        /// <summary>The rows of the data source.</summary>
        internal IEnumerable<object> Rows()
        {
            object source = _dataSource is IListSource ls ? ls.GetList() : _dataSource;
            return source is IEnumerable e ? e.Cast<object>() : Enumerable.Empty<object>();
        }

        internal static object Member(object row, string member)
        {
            if (row == null || string.IsNullOrEmpty(member)) return row;
            var prop = TypeDescriptor.GetProperties(row)[member];
            return prop == null ? null : prop.GetValue(row);
        }

        internal object ValueOf(object row) => Member(row, ValueMember);
        internal string TextOf(object row) => Convert.ToString(Member(row, DisplayMember)) ?? "";

        /// <summary>The text for a stored value: NullText for none, the display member of its row, else the value itself.</summary>
        internal string DisplayText(object value)
        {
            if (value == null || value is DBNull) return NullText;
            foreach (var row in Rows())
                if (Equals(ValueOf(row), value)) return TextOf(row);
            return Convert.ToString(value);
        }
    }

    public class RepositoryItemLookUpEdit : RepositoryItemLookUpEditBase
    {
        public LookUpColumnInfoCollection Columns { get; } = new LookUpColumnInfoCollection();
    }

    public class RepositoryItemSearchLookUpEdit : RepositoryItemLookUpEditBase
    {
        public DevExpress.XtraGrid.Views.Grid.GridView PopupView { get; set; }
    }

    public class RepositoryItemCollection : List<RepositoryItem> { }
}
