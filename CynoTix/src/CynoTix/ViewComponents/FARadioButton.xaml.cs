/*
 * Draws a radio-style option: a text label and a larger icon label whose glyph and color switch
 * between two states. SetChecked holds the state. A tap only moves it from unchecked to checked
 * and announces this as a "checked" property notification for outside code to act on; unchecking
 * happens only through a SetChecked(false) call.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.ViewComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FARadioButton : Frame
    {
        bool Checked;

        Color _uncheckedColor;
        Color _checkedColor;

        public string Group;

        public FARadioButton(string text, int textSize, Color textColor, Color uncheckedColor, Color checkedColor, string rdbGroup)
        {
            InitializeComponent();

            Group = rdbGroup;

            lblText.Text = text;
            lblText.FontSize = textSize;
            lblText.TextColor = textColor;
            // The icon is sized 4 above the text; for example, textSize 14 gives an icon size of
            // 18.
            lblIcon.FontSize = textSize + 4;
            _uncheckedColor = uncheckedColor;
            _checkedColor = checkedColor;
            SetChecked(false);
        }

        public void SetChecked(bool checkedState)
        {
            Checked = checkedState;

            if (checkedState)
            {
                lblIcon.Text = "\uf192";
                lblIcon.TextColor = _checkedColor;

            }
            else
            {
                lblIcon.Text = "\uf111";
                lblIcon.TextColor = _uncheckedColor;
            }
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Tapping an already checked button does nothing, so a tap cannot toggle it off.
            if (!Checked)
            {
                SetChecked(true);
                OnPropertyChanged("checked");
            }
        }
    }
}
