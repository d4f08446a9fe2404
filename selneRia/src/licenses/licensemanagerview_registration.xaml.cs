/*
 * Backs a registration window that collects an e-mail and a serial code split across four boxes.
 * It checks that none is empty, joins the parts with hyphens and hands them to the license
 * manager, closing only when that yields no task errors. Key and text handlers move focus forward
 * when a box is full or a hyphen is typed, and backward on Backspace or Delete at the start of a
 * box. They also spread pasted text across the boxes. The window closes on Escape or a close menu
 * item and can be dragged by its body.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace selneRia.classes.licenses
{
  /// <summary>
  /// Interaction logic for licensemanagerview_registration.xaml
  /// </summary>
  public partial class LicenseManager_Registration : Window
  {
    /// <summary>
    /// Manager given at construction and used for registering, for the purchase link and for the
    /// product name in the title.
    /// </summary>
    LicenseManager licenseManager;

    public LicenseManager_Registration( LicenseManager aLicenseManager )
    {
      InitializeComponent();

      this.licenseManager = aLicenseManager;

      // A null manager is accepted here; the title then keeps whatever the markup sets.
      if ( aLicenseManager == null )
        return;

      this.TextBlock_Title.Text = string.Format( "Register {0}", aLicenseManager.ProductInformation.Name );
    }

    private void button_Register_Click( object sender, RoutedEventArgs e )
    {
      // Both checks run even after the first fails, so when both fail the serial message replaces
      // the name message in the single error block.
      bool hasError = false;

      this.textBlock_Error.Visibility = Visibility.Collapsed;

      if ( string.IsNullOrEmpty( this.textBox_Email.Text ) )
      {
        this.textBlock_Error.Text = " Name empty. ";
        this.textBlock_Error.Visibility = Visibility.Visible;
        hasError = true;
      }

      if ( string.IsNullOrEmpty( this.textBox_SerialPart1.Text ) | string.IsNullOrEmpty( this.textBox_SerialPart2.Text ) | string.IsNullOrEmpty( this.textBox_SerialPart3.Text ) | string.IsNullOrEmpty( this.textBox_SerialPart4.Text ) )
      {
        this.textBlock_Error.Text = " Serial code not complete. ";
        this.textBlock_Error.Visibility = Visibility.Visible;
        hasError = true;
      }

      if ( hasError )
        return;

      // Rebuilds the code with hyphens between parts; for example, AB12, CD34, EF56 and GH78 give
      // AB12-CD34-EF56-GH78.
      string serialCode = this.textBox_SerialPart1.Text + "-" + this.textBox_SerialPart2.Text + "-" + this.textBox_SerialPart3.Text + "-" + this.textBox_SerialPart4.Text;
      var taskLog = licenseManager.AddLicense( this.textBox_Email.Text, serialCode);
      // Any error or exception in the returned log counts as a rejected code, and the window stays
      // open so the entry can be corrected.
      if ( taskLog.HasTaskErrorsOrExceptions() )
      {
        this.textBlock_Error.Text = " Bad serial code.";
        this.textBlock_Error.Visibility = Visibility.Visible;
        return;
      }

      // Close window
      this.Close();
    }

    private void button_Purchase_Click( object sender, RoutedEventArgs e )
    {
      licenseManager.OpenProductPurchaseUrl( "en" );
    }

    /// <summary>
    /// Advances focus once the caret reaches the box's MaxLength, meaning the box is full after
    /// typing; the fourth box has no successor, so it is not handled.
    /// </summary>
    private void textBox_SerialPart_TextChanged( object sender, TextChangedEventArgs e )
    {
      if ( sender == textBox_SerialPart1 )
      {
        if ( textBox_SerialPart1.CaretIndex == textBox_SerialPart1.MaxLength )
          textBox_SerialPart2.Focus();

        return;
      }

      if ( sender == textBox_SerialPart2 )
      {
        if ( textBox_SerialPart2.CaretIndex == textBox_SerialPart2.MaxLength )
          textBox_SerialPart3.Focus();

        return;
      }

      if ( sender == textBox_SerialPart3 )
      {
        if ( textBox_SerialPart3.CaretIndex == textBox_SerialPart3.MaxLength )
          textBox_SerialPart4.Focus();

        return;
      }
    }

    private void textBoxParts_KeyDown( object sender, KeyEventArgs e )
    {
      // A hyphen typed into a full box moves on to the next box.
      if ( e.Key == Key.OemMinus )
      {
        if ( sender == textBox_SerialPart1 )
        {
          if ( textBox_SerialPart1.CaretIndex == textBox_SerialPart1.MaxLength )
            textBox_SerialPart2.Focus();
        }
        else if ( sender == textBox_SerialPart2 )
        {
          if ( textBox_SerialPart2.CaretIndex == textBox_SerialPart2.MaxLength )
            textBox_SerialPart3.Focus();
        }
        else if ( sender == textBox_SerialPart3 )
        {
          if ( textBox_SerialPart3.CaretIndex == textBox_SerialPart3.MaxLength )
            textBox_SerialPart4.Focus();
        }
      }

      // Backspace or Delete with the caret at the start of boxes two to four steps back to the
      // previous box.
      if ( e.Key == Key.Back || e.Key == Key.Delete )
      {
        if ( sender == textBox_SerialPart2 )
        {
          if ( textBox_SerialPart2.CaretIndex == 0 )
            textBox_SerialPart1.Focus();
        }
        else if ( sender == textBox_SerialPart3 )
        {
          if ( textBox_SerialPart3.CaretIndex == 0 )
            textBox_SerialPart2.Focus();
        }
        else if ( sender == textBox_SerialPart4 )
        {
          if ( textBox_SerialPart4.CaretIndex == 0 )
            textBox_SerialPart3.Focus();
        }
      }

      // Strg+V
      if ( e.Key != Key.V || ( Keyboard.Modifiers & ModifierKeys.Control ) != ModifierKeys.Control )
        return;

      // Only Ctrl+V with text on the clipboard goes further; other keys keep the box's default
      // handling.
      if ( !Clipboard.ContainsText() )
        return;

      // Hyphens are stripped so a code pasted in its printed form fills the parts by character
      // count alone.
      string s = Clipboard.GetText().Replace( "-", "" );

      string s2 = "";

      // Room left is MaxLength minus the caret index; if the paste fills it, that many characters
      // are appended and the rest stays in s. With MaxLength 4, caret 1 and s "BCDEFGH", "BCD"
      // goes in and "EFGH" remains. Focus then moves on, so the next block's IsFocused test passes
      // and the remainder flows into the following box.
      if ( textBox_SerialPart1.IsFocused )
      {
        if ( s.Length >= textBox_SerialPart1.MaxLength - textBox_SerialPart1.CaretIndex )
        {
          s2 = s.Substring( 0, textBox_SerialPart1.MaxLength - textBox_SerialPart1.CaretIndex );
          s = s.Substring( textBox_SerialPart1.MaxLength - textBox_SerialPart1.CaretIndex );
          textBox_SerialPart1.Text += s2;
          textBox_SerialPart1.CaretIndex = textBox_SerialPart1.MaxLength;
          textBox_SerialPart2.Focus();
        }
        else
        {
          s2 = s;
          textBox_SerialPart1.Text += s;
          textBox_SerialPart1.CaretIndex = textBox_SerialPart1.Text.Length;
        }
      }

      if ( textBox_SerialPart2.IsFocused )
      {
        if ( s.Length >= textBox_SerialPart2.MaxLength - textBox_SerialPart2.CaretIndex )
        {
          s2 = s.Substring( 0, textBox_SerialPart2.MaxLength - textBox_SerialPart2.CaretIndex );
          s = s.Substring( textBox_SerialPart2.MaxLength - textBox_SerialPart2.CaretIndex );
          textBox_SerialPart2.Text += s2;
          textBox_SerialPart2.CaretIndex = textBox_SerialPart2.MaxLength;
          textBox_SerialPart3.Focus();
        }
        else
        {
          s2 = s;
          textBox_SerialPart2.Text += s;
          textBox_SerialPart2.CaretIndex = textBox_SerialPart2.Text.Length;
        }
      }

      if ( textBox_SerialPart3.IsFocused )
      {
        if ( s.Length >= textBox_SerialPart3.MaxLength - textBox_SerialPart3.CaretIndex )
        {
          s2 = s.Substring( 0, textBox_SerialPart3.MaxLength - textBox_SerialPart3.CaretIndex );
          s = s.Substring( textBox_SerialPart3.MaxLength - textBox_SerialPart3.CaretIndex );
          textBox_SerialPart3.Text += s2;
          textBox_SerialPart3.CaretIndex = textBox_SerialPart3.MaxLength;
          textBox_SerialPart4.Focus();
        }
        else
        {
          s2 = s;
          textBox_SerialPart3.Text += s;
          textBox_SerialPart3.CaretIndex = textBox_SerialPart3.Text.Length;
        }
      }

      // The last box has nowhere to pass focus, so characters beyond its room are not placed
      // anywhere.
      if ( textBox_SerialPart4.IsFocused )
      {
        if ( s.Length >= textBox_SerialPart4.MaxLength - textBox_SerialPart4.CaretIndex )
        {
          s2 = s.Substring( 0, textBox_SerialPart4.MaxLength - textBox_SerialPart4.CaretIndex );
          s = s.Substring( textBox_SerialPart4.MaxLength - textBox_SerialPart4.CaretIndex );
          textBox_SerialPart4.Text += s2;
          textBox_SerialPart4.CaretIndex = textBox_SerialPart4.MaxLength;
        }
        else
        {
          s2 = s;
          textBox_SerialPart4.Text += s;
          textBox_SerialPart4.CaretIndex = textBox_SerialPart4.Text.Length;
        }
      }

      // Marks the paste handled so the box does not also insert the clipboard text itself.
      e.Handled = true;
    }

    private void menuItem_Close_Click( object sender, RoutedEventArgs e )
    {
      this.Close();
    }

    private void window_KeyDown( object sender, KeyEventArgs e )
    {
      if ( e.Key != Key.Escape )
        return;

      this.Close();
    }

    /// <summary>
    /// DragMove needs the left button held down, hence the check before moving the window.
    /// </summary>
    private void window_MouseDown( object sender, MouseButtonEventArgs e )
    {
      if ( e.LeftButton != MouseButtonState.Pressed )
        return;

      this.DragMove();
    }
  }
}
