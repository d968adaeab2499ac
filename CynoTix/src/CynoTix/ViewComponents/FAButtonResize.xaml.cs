/*
 * Wraps an inner button named FAButton in a reusable view and exposes its text, colours, font
 * size, command and click handling as bindable properties. Text, TextColor, ButtonBackgroundColor
 * and FontSize use change callbacks that call the matching property, which writes straight to
 * FAButton. Command and CommandParameter are kept in the bindable store, and their callbacks copy
 * each new value onto FAButton. InitializeComponent must run first, because every forwarding path
 * dereferences FAButton.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.ViewComponents
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class FAButtonResize : ContentView
    {
        /// <summary>
        /// A change to a bound Text value runs TextPropertyChanged, which sets the Text property.
        /// For example, binding "Save" ends with FAButton.Text = "Save".
        /// </summary>
        public static BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(FAButtonResize),
                         "", BindingMode.OneWay, null, TextPropertyChanged);

        public static BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(FAButtonResize),
                         Color.White, BindingMode.OneWay, null, TextColorPropertyChanged);

        public static BindableProperty ButtonBackgroundColorProperty = BindableProperty.Create("ButtonBackgroundColorColor", typeof(Color), typeof(FAButtonResize),
                         Color.Transparent, BindingMode.OneWay, null, ButtonBackgroundColorPropertyChanged);

        public static BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(FAButtonResize),
                         null, BindingMode.OneWay, null, FontSizePropertyChanged);

        /// <summary>
        /// Reads and writes go to the inner button, not GetValue/SetValue. So a value set from code
        /// reaches the button but does not change the bindable property's stored value.
        /// </summary>
        public string Text
        {
            get
            {
                return FAButton.Text;
            }
            set
            {
                FAButton.Text = value;
            }
        }

        public Color TextColor
        {
            get
            {
                return FAButton.TextColor;
            }
            set
            {
                FAButton.TextColor = value;
            }
        }

        public Color ButtonBackgroundColor
        {
            get
            {
                return FAButton.BackgroundColor;
            }
            set
            {
                FAButton.BackgroundColor = value;
            }
        }

        /// <summary>
        /// FontSizeConverter lets XAML give a named size as well as a plain number.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get
            {
                return FAButton.FontSize;
            }
            set
            {
                FAButton.FontSize = value;
            }
        }

        private static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            FAButtonResize control = (FAButtonResize)bindable;

            control.Text = (string)newValue;
        }

        private static void TextColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            FAButtonResize control = (FAButtonResize)bindable;

            control.TextColor = (Color)newValue;
        }

        private static void ButtonBackgroundColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            FAButtonResize control = (FAButtonResize)bindable;

            control.ButtonBackgroundColor = (Color)newValue;
        }

        private static void FontSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            FAButtonResize control = (FAButtonResize)bindable;

            // The unboxing cast needs a boxed double. Any other type throws InvalidCastException.
            control.FontSize = (double)newValue;
        }

        #region ICommand Impl.
        /// <summary>
        /// The command is stored on this view. The callback below hands each new value to the inner
        /// button, which runs it when tapped.
        /// </summary>
        public static BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(System.Windows.Input.ICommand), typeof(FAButtonResize),
                 null, BindingMode.TwoWay, null, CommandPropertyChanged);

        private static void CommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            FAButtonResize control = (FAButtonResize)bindable;

            // A null command leaves the inner button with no command to run.
            control.FAButton.Command = (System.Windows.Input.ICommand)newValue;
        }

        public System.Windows.Input.ICommand Command
        {
            get
            {
                return (System.Windows.Input.ICommand)GetValue(CommandProperty);
            }
            set
            {
                SetValue(CommandProperty, value);
            }
        }

        public static BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(FAButtonResize),
                 null, BindingMode.TwoWay, null, CommandParameterPropertyChanged);

        private static void CommandParameterPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            FAButtonResize control = (FAButtonResize)bindable;

            // Whatever object is bound is passed on unchanged as the parameter for the inner
            // button's command.
            control.FAButton.CommandParameter = newValue;
        }

        public object CommandParameter
        {
            get
            {
                return GetValue(CommandParameterProperty);
            }
            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }
        #endregion

        #region Clicked event

        /// <summary>
        /// A handler assigned through this property is attached to the inner button's Clicked event
        /// by the callback below, rather than being raised by this view.
        /// </summary>
        public static BindableProperty ClickedProperty =
                        BindableProperty.Create("Clicked", typeof(EventHandler), typeof(FAButtonResize),
                        null, BindingMode.TwoWay, null, ClickedPropertyChanged);

        private static void ClickedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            FAButtonResize control = (FAButtonResize)bindable;

            // Each new value is added as one more handler on the inner button. A null value adds
            // nothing, because combining with a null delegate changes nothing.
            control.FAButton.Clicked += (EventHandler)newValue;
        }

        public event EventHandler Clicked;

        /// <summary>
        /// Passes the sender and arguments through unchanged, so subscribers see the original
        /// sender. The null check skips raising the event when nobody has subscribed.
        /// </summary>
        private void ButtonEvent_Clicked(object sender, EventArgs e)
        {
            Clicked?.Invoke(sender, e);
        }
        #endregion

        public FAButtonResize()
        {
            // Builds the XAML tree and assigns FAButton, which all the property forwarding above
            // relies on.
            InitializeComponent();
        }
    }
}
