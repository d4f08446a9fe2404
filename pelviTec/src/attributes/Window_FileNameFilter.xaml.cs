/*
 * Dialog for editing a file name pattern. The stored pattern uses tokens such as %filename(),
 * which Refresh shows in the text box as bracket placeholders. The buttons insert placeholders at
 * the caret. Update converts the placeholders back to tokens, stores the result in Filter and
 * closes. Cancel or Escape closes without touching the stored pattern.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace pelviTec.controls.attributes
{
    /// <summary>
    /// Interaction logic for Window_FileNameFilter.xaml
    /// </summary>
    public partial class Window_FileNameFilter : Window
    {
        private string _itsFilter;
        

        /// <summary>
        /// Setting this does not update the text box; call Refresh afterwards to show the new
        /// value.
        /// </summary>
        public string Filter
        {
            get { return _itsFilter; }
            set { _itsFilter = value; }
        }

        public Window_FileNameFilter(Window aOwnerWindow, string aFilter)
        {
            InitializeComponent();
            Owner = aOwnerWindow;
            // A null pattern becomes empty so that Refresh can work on it without failing.
            _itsFilter = aFilter == null ? "" : aFilter;
            KeyDown += Window_KeyDown;
            // Must follow InitializeComponent, because Refresh writes to TextBox_Filter.
            Initialize();
        }

        public void Initialize()
        {
            Refresh();
        }

        public void Refresh()
        {
            // The tokens are swapped for brackets without changing the case of any literal text.
            // Token matching is case-insensitive only on this path.
            TextBox_Filter.Text = _itsFilter;
            TextBox_Filter.Text = Regex.Replace(TextBox_Filter.Text, Regex.Escape("%filename()"), "[name]", RegexOptions.IgnoreCase);
            TextBox_Filter.Text = Regex.Replace(TextBox_Filter.Text, Regex.Escape("%fileextension()"), "[extension]", RegexOptions.IgnoreCase);
            TextBox_Filter.Text = Regex.Replace(TextBox_Filter.Text, Regex.Escape("%fileindex()"), "[index]", RegexOptions.IgnoreCase);
            TextBox_Filter.Text = Regex.Replace(TextBox_Filter.Text, Regex.Escape("%timestamp()"), "[timestamp]", RegexOptions.IgnoreCase);
            TextBox_Filter.Focus();
        }

        void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Escape)
                return;

            Close();
        }
        /// <summary>
        /// Inserts at the caret without replacing any selection. For example, with text "ab" and
        /// caret 1, Add("[name]") gives "a[name]b" with caret 1+6=7, just after the placeholder.
        /// </summary>
        private void Add(string aText)
        {
            string filter = TextBox_Filter.Text;
            int ix = TextBox_Filter.CaretIndex;
            string prefix = "";
            if (ix > 0)
                prefix = filter.Substring(0, ix);
            prefix += aText;

            if (ix < filter.Length)
                prefix += filter.Substring(ix);

            TextBox_Filter.Text = prefix;
            TextBox_Filter.CaretIndex = ix + aText.Length;
            TextBox_Filter.Focus();
        }

        private void Button_Name_Click(object sender, RoutedEventArgs e)
        {
            Add("[name]");
        }

        private void Button_Extension_Click(object sender, RoutedEventArgs e)
        {
            Add("[extension]");
        }

        private void Button_Index_Click(object sender, RoutedEventArgs e)
        {
            Add("[index]");
        }

        private void Button_TimeStamp_Click(object sender, RoutedEventArgs e)
        {
            Add("[timestamp]");
        }

        private void Button_Cancel(object sender, RoutedEventArgs e)
        {
            // _itsFilter keeps the constructor's value, so Filter still returns the original
            // pattern.
            Close();
        }

        private void Button_Update(object sender, RoutedEventArgs e)
        {
            // Unlike Refresh, these replacements are case-sensitive, so a typed "[NAME]" stays
            // literal text. For example, "img_[index].[extension]" becomes
            // "img_%fileindex().%fileextension()".
            _itsFilter = TextBox_Filter.Text;
            _itsFilter = _itsFilter.Replace("[name]", "%filename()");
            _itsFilter = _itsFilter.Replace("[extension]", "%fileextension()");
            _itsFilter = _itsFilter.Replace("[index]", "%fileindex()");
            _itsFilter = _itsFilter.Replace("[timestamp]", "%timestamp()");
            Close();
        }
    }
}
