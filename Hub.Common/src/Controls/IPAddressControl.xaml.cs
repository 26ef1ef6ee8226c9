using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Console = System.Console;
using Convert = System.Convert;
using TextBox = System.Windows.Controls.TextBox;

namespace Hub.Common.Controls;

/// <summary>
/// Logica di interazione per IPAddressControl.xaml
/// </summary>
public partial class IPAddressControl : UserControl {
    public delegate void TextChanged();

    /// <summary>
    /// Registered without metadata, so it has no default value and no change callback; the Loaded
    /// handler watches it instead.
    /// </summary>
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
        nameof(Text), typeof(string), typeof(IPAddressControl));

    private string? _text;

    public IPAddressControl() {
        this.InitializeComponent();
        this.Loaded += this.IPAddressControl_Loaded;
        this.Unloaded += this.IPAddressControl_Unloaded;
    }


    private void IPAddressControl_Loaded(object sender, RoutedEventArgs e) {
        this.txtboxFirstPart.Focus();

        // The listener is added on every Loaded and removed on Unloaded, so a control loaded
        // again holds one listener.
        var textProperty = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(TextProperty, typeof(Control));
        textProperty.AddValueChanged(this, this.TextProperty_ValueChanged);

        // Pulls in any value bound before load, because the text boxes only exist after
        // InitializeComponent.
        this.Text = this.GetValue(TextProperty) as string;
    }

    private void IPAddressControl_Unloaded(object sender, RoutedEventArgs e) {
        var textProperty = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(TextProperty, typeof(Control));
        textProperty.RemoveValueChanged(this, this.TextProperty_ValueChanged);
    }

    private void TextProperty_ValueChanged(object? sender, EventArgs e) {
        this.Text = this.GetValue(TextProperty) as string;
    }

    public event TextChanged? TextChangedEvent;

    [System.ComponentModel.Bindable(true)]
    public string? Text {
        // Always rebuilt from the four boxes, so empty parts give "..." rather than null.
        get {
            this._text = this.txtboxFirstPart.Text + "." + this.txtboxSecondPart.Text + "." +
                        this.txtboxThirdPart.Text + "." + this.txtboxFourthPart.Text;


            return this._text;
        }

        set {
            try {
                // A null value throws here and the empty catch drops it silently, and so does a
                // comma-separated value.
                if (value!.Contains(",")) {
                    return;
                }

                string[] splittedValue = value.Split('.');

                // Only exactly four dot-separated parts are copied into the boxes; any other count
                // clears all four.
                if (splittedValue.Length == 4) {
                    // Each box assignment below raises TextChanged, which strips and clamps the
                    // part, so a part like "300" ends as "255".
                    this.SetValue(TextProperty, value);
                    this.txtboxFirstPart.Text = splittedValue[0];
                    this.txtboxSecondPart.Text = splittedValue[1];
                    this.txtboxThirdPart.Text = splittedValue[2];
                    this.txtboxFourthPart.Text = splittedValue[3];
                }
                else {
                    this.txtboxFirstPart.Text = this.txtboxSecondPart.Text = this.txtboxThirdPart.Text = this.txtboxFourthPart.Text = "";
                }

                this._text = value;


                if (this.TextChangedEvent != null) this.TextChangedEvent();
            }
            catch {
            }
        }
    }

    private void txtbox_TextChanged(object sender, TextChangedEventArgs e) {
        try {
            this.TextboxTextCheck(sender);
        }
        catch {
        }
    }

    private void TextboxTextCheck(object sender) {
        TextBox control = (TextBox)sender;

        // Keeps only numeric characters, e.g. "1a2" becomes "12"; setting Text again re-enters
        // this handler once with clean text.
        string formattedValue = GetNumberFromString(control.Text);

        if (control.Text != formattedValue) {
            control.Text = formattedValue;
        }

        //Nel caso in cui la stringa sia piena allora formatto
        //il valore compreso tra 0 e 255
        if (!string.IsNullOrWhiteSpace(formattedValue)) {
            // Stripped text has no minus sign, so only the upper clamp can apply. More than three
            // digits after leading zeros is over 255, and is clamped before Convert.ToInt32 could
            // overflow.
            if (formattedValue.TrimStart('0').Length > 3 || Convert.ToInt32(formattedValue) > 255) {
                control.Text = "255";
            }
            else if (Convert.ToInt32(formattedValue) < 0) {
                control.Text = "0";
            }
        }

        if (this.TextChangedEvent != null) this.TextChangedEvent();
    }

    /// <summary>
    ///     Questa funzione restituisce solo i numeri che sono contenuti in questa stringa,
    ///     oppure una stringa vuota nel caso in cui non ce ne siano
    /// </summary>
    private static string GetNumberFromString(string str) {
        System.Text.StringBuilder returnString = new System.Text.StringBuilder();
        foreach (char c in str) {
            if (char.IsNumber(c)) {
                returnString.Append(c);
            }
        }

        return returnString.ToString();
    }

    /// <summary>
    /// The fourth box maps to itself, so moving forward stops there. An unknown box gives null.
    /// </summary>
    public TextBox? GetNextTextbox(TextBox? current) {
        if (current == this.txtboxFirstPart) return this.txtboxSecondPart;

        if (current == this.txtboxSecondPart) return this.txtboxThirdPart;

        if (current == this.txtboxThirdPart) return this.txtboxFourthPart;

        if (current == this.txtboxFourthPart) return this.txtboxFourthPart;

        return null;
    }

    /// <summary>
    /// The first box maps to itself, so moving back stops there. An unknown box gives null.
    /// </summary>
    public TextBox? GetPreviousTextBox(TextBox? current) {
        if (current == this.txtboxFirstPart) return this.txtboxFirstPart;

        if (current == this.txtboxSecondPart) return this.txtboxFirstPart;

        if (current == this.txtboxThirdPart) return this.txtboxSecondPart;

        if (current == this.txtboxFourthPart) return this.txtboxThirdPart;

        return null;
    }

    private void txtbox_PreviewKeyDown(object sender, KeyEventArgs e) {
        TextBox sendertxtbox = (TextBox)sender;

        //Selezionando tab faccio in modo che il focus vada 
        if (e.Key == Key.Tab) {
            // Tab jumps to the first or fourth box without marking the key handled, so focus then
            // leaves the control from that end.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                //Tenendo premuto shift
                this.txtboxFirstPart.Focus();
            else
                //Se si tiene il tasto shift inattivo
                this.txtboxFourthPart.Focus();
        }
        //I seguenti comandi sono mappati come se fossero un TAB NEXT TEXTBOX
        else if (e.Key == Key.OemPeriod || e.Key == Key.OemComma || e.Key == Key.Decimal || e.Key == Key.Space || e.Key == Key.Add) {
            TextBox? nextTxtbox = this.GetNextTextbox(sendertxtbox);
            nextTxtbox.Focus();
            nextTxtbox.SelectAll();
            e.Handled = true;
        }
        //I seguenti comandi sono mappati come se fossero un SHIFT+TAB PREVIOUS TEXTBOX
        else if (e.Key == Key.Multiply || e.Key == Key.Divide || e.Key == Key.Subtract) {
            TextBox? previousTxtbox = this.GetPreviousTextBox(sendertxtbox);
            previousTxtbox.Focus();
            previousTxtbox.SelectAll();
            e.Handled = true;
        }
        //Attivando il comando RIGHT nel momento in cui si deve 
        //spostare la selezione da una textBox all'altra
        else if (e.Key == Key.Right) {
            // With the whole part selected, Right only collapses the selection to the end; a
            // second press moves on.
            if (sendertxtbox.SelectionLength > 0 && sendertxtbox.SelectionLength == sendertxtbox.Text.Length) {
                //Se è selezionato tutto il testo 
                sendertxtbox.CaretIndex = sendertxtbox.Text.Length;
                e.Handled = true;
            }
            else if (sendertxtbox.CaretIndex == sendertxtbox.Text.Length
            ) {
                //Se il cursore è alla fine del testo (dello string ip) e sono alla fine di una textbox
                TextBox? nextTxtbox = this.GetNextTextbox(sendertxtbox);
                nextTxtbox.Focus();
                nextTxtbox.SelectAll();
                e.Handled = true;
            }
            //Metto la gestione dello spostamento normale
            else {
            }
        }
        //Attivando il comando LEFT nel momento in cui si deve 
        //spostare la selezione da una textBox all'altra
        else if (e.Key == Key.Left) {
            if (sendertxtbox.SelectionLength > 0 && sendertxtbox.SelectionLength == sendertxtbox.Text.Length) {
                //Se è selezionato tutto il testo 
                sendertxtbox.CaretIndex = 0;
                e.Handled = true;
            }
            else if (sendertxtbox.CaretIndex == 0
            ) {
                //Se il cursore è all'inizio di una textbox
                TextBox? previousTxtbox = this.GetPreviousTextBox(sendertxtbox);
                previousTxtbox.Focus();
                previousTxtbox.SelectAll();
                e.Handled = true;
            }
            //Metto la gestione dello spostamento normale
            else {
            }
        }
        //Attivando il comando BACKSPACE nel momento in cui avviene il cancellamento
        //e si deve andare nella textbox precendente
        else if (e.Key == Key.Back) {
            // Backspace is not marked handled here, so a selection made in the target box could be
            // deleted. The code sets only the caret to avoid that.
            if (sendertxtbox.SelectionLength == 0 && sendertxtbox.CaretIndex == 0) {
                TextBox? previousTxtbox = this.GetPreviousTextBox(sendertxtbox);
                previousTxtbox.Focus();
                previousTxtbox.CaretIndex = previousTxtbox.Text.Length;
            }
            //Metto la gestione dello spostamento normale
            else {
            }
        }
        //Attivando il comando DELETE nel momento in cui avviene il cancellamento
        //e si deve andare nella textbox successiva
        else if (e.Key == Key.Delete) {
            // Delete moves to the next box with the caret at the start; the key still goes through
            // to the box.
            if (sendertxtbox.SelectionLength == 0 && sendertxtbox.CaretIndex == sendertxtbox.Text.Length) {
                TextBox? nextTxtbox = this.GetNextTextbox(sendertxtbox);
                nextTxtbox.Focus();
                nextTxtbox.CaretIndex = 0;
            }
            //Metto la gestione dello spostamento normale
            else {
            }
        }
        //Attivando il comando HOME nel momento in cui si deve '
        //portare la selezione sulla prima textbox
        else if (e.Key == Key.Home) {
            this.txtboxFirstPart.Focus();
            this.txtboxFirstPart.CaretIndex = 0;
            this.txtboxFirstPart.SelectAll();
            e.Handled = true;
        }
        //Attivando il comando END nel momento in cui si deve '
        //portare la selezione sulla quarta
        else if (e.Key == Key.End) {
            this.txtboxFourthPart.Focus();
            // The caret index comes from the first box's length, but SelectAll on the next line
            // replaces it anyway.
            this.txtboxFourthPart.CaretIndex = this.txtboxFirstPart.Text.Length;
            this.txtboxFourthPart.SelectAll();
            e.Handled = true;
        }
    }


    private void txtbox_KeyUp(object sender, KeyEventArgs e) {
        TextBox? sendertxtbox = (TextBox)sender;
        // Auto-advances after a third digit; KeyUp runs after TextChanged has clamped the part.
        if (IsDigit(e.Key) && sendertxtbox.Text.Length >= 3) {
            TextBox? nextTxtbox = this.GetNextTextbox(sendertxtbox);
            nextTxtbox.Focus();
            nextTxtbox.SelectAll();
            e.Handled = true;
        }

        // Pushes the combined address back to the dependency property so bindings see every
        // keystroke.
        this.SetValue(TextProperty, this.Text);
    }


    public static bool IsDigit(Key k) {
        if (k >= Key.D0 && k <= Key.D9) {
            return true;
        }

        if (k >= Key.NumPad0 && k <= Key.NumPad9) {
            return true;
        }

        return false;
    }

    private void txtbox_PreviewMouseUp(object sender, MouseButtonEventArgs e) {
        TextBox? sendertxtbox = (TextBox)sender;

        this.PrintNumberOfTextbox(sendertxtbox, "Sender");
        this.PrintNumberOfTextbox(this.GetFocussedTextbox(), "FOCUS");


        // Clicking into a part without dragging selects all of it, so typing replaces the part.
        if (sendertxtbox.SelectionLength == 0) {
            Point pos = e.GetPosition(this);
            if (pos.X >= 0 && pos.X <= this.ActualWidth && pos.Y >= 0 && pos.Y <= this.ActualHeight) {
                if (sendertxtbox.Text.Length > 0) {
                    sendertxtbox.SelectAll();
                }
            }
        }
    }

    public void PrintNumberOfTextbox(TextBox txt, string additional = "") {
        if (txt == this.txtboxFirstPart) Console.WriteLine("1: Selected " + additional);
        if (txt == this.txtboxSecondPart) Console.WriteLine("2: Selected" + additional);
        if (txt == this.txtboxThirdPart) Console.WriteLine("3: Selected" + additional);
        if (txt == this.txtboxFourthPart) Console.WriteLine("4: Selected" + additional);
    }

    public TextBox? GetFocussedTextbox() {
        if (this.txtboxFirstPart.IsFocused) return this.txtboxFirstPart;

        if (this.txtboxSecondPart.IsFocused) return this.txtboxSecondPart;

        if (this.txtboxThirdPart.IsFocused) return this.txtboxThirdPart;

        if (this.txtboxFourthPart.IsFocused) return this.txtboxFourthPart;

        return null;
    }
}
