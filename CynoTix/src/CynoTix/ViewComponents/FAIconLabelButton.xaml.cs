/*
 * Builds a tappable frame that shows an icon label beside a text label. The child views
 * fontAwsomeIcon, buttonLabel and TapGestureRecognizer come from the XAML half of this partial
 * class. Each bindable property registers a static change callback that casts the owner and pushes
 * the new value either into a CLR property or straight onto the tap recognizer. The text, color
 * and size CLR properties hold no state of their own: they read and write the child views, so
 * their getters report what the labels currently show rather than the bindable store.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.ViewComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FAIconLabelButton : Frame
    {
        /// <summary>
        /// Changes reach buttonLabel.Text through LabelTextPropertyChanged. The callback runs only
        /// when the stored value changes, so the empty default itself is never pushed to the label.
        /// </summary>
        public static BindableProperty LabelTextProperty = BindableProperty.Create(
            propertyName: "LabelText",
            returnType: typeof(string),
            declaringType: typeof(FAIconLabelButton),
            defaultValue: "",
            propertyChanged: LabelTextPropertyChanged);

        public static BindableProperty FontAwsomeIconProperty = BindableProperty.Create(
            propertyName: "FontAwsomeIcon",
            returnType: typeof(string),
            declaringType: typeof(FAIconLabelButton),
            defaultValue: "",
            propertyChanged: FontAwsomeIconPropertyChanged);

        /// <summary>
        /// Unlike the label properties, the command's value lives in the bindable store.
        /// ButtonCommand reads it with GetValue, and ButtonCommandPropertyChanged copies each new
        /// value onto TapGestureRecognizer.Command, which is what runs on a tap.
        /// </summary>
        public static BindableProperty ButtonCommandProperty = BindableProperty.Create(
            propertyName: "ButtonCommand",
            returnType: typeof(ICommand),
            declaringType: typeof(FAIconLabelButton),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: ButtonCommandPropertyChanged);

        /// <summary>
        /// Copied onto TapGestureRecognizer.CommandParameter the same way, so a tap hands it to
        /// whatever command is set at that moment.
        /// </summary>
        public static BindableProperty ButtonCommandParameterProperty = BindableProperty.Create(
                    propertyName: "ButtonCommandParameter",
            returnType: typeof(object),
            declaringType: typeof(FAIconLabelButton),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: ButtonCommandParameterPropertyChanged
        );

        public static BindableProperty IconColorProperty = BindableProperty.Create(
            propertyName: "IconColor",
            returnType: typeof(Color),
            declaringType: typeof(FAIconLabelButton),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: IconColorPropertyChanged);

        public static BindableProperty LabelTextColorProperty = BindableProperty.Create(
            propertyName: "LabelTextColor",
            returnType: typeof(Color),
            declaringType: typeof(FAIconLabelButton),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: LabelTextColorPropertyChanged);

        /// <summary>
        /// Drives buttonLabel.FontSize through LabelFontSizePropertyChanged and LabelFontSize.
        /// IconFontSizeProperty below does the same for the icon.
        /// </summary>
        public static BindableProperty LabelFontSizeProperty = BindableProperty.Create(
            propertyName: "FontSize",
            returnType: typeof(double),
            declaringType: typeof(FAIconLabelButton),
            defaultValue: null,
            propertyChanged: LabelFontSizePropertyChanged);

        public static BindableProperty IconFontSizeProperty = BindableProperty.Create(
            propertyName: "FontSize",
            returnType: typeof(double),
            declaringType: typeof(FAIconLabelButton),
            defaultValue: null,
            propertyChanged: IconFontSizePropertyChanged);

        /// <summary>
        /// Wraps fontAwsomeIcon.Text directly. Assigning here in code updates the icon but leaves
        /// FontAwsomeIconProperty's stored value unchanged, so bindings on that property get no
        /// notification.
        /// </summary>
        public string FontAwsomeIcon
        {
            get
            {
                return this.fontAwsomeIcon.Text;
            }
            set
            {
                this.fontAwsomeIcon.Text = value;
            }
        }

        public string LabelText
        {
            get
            {
                return this.buttonLabel.Text;
            }
            set
            {
                this.buttonLabel.Text = value;
            }
        }

        /// <summary>
        /// Backed by the bindable store, so setting it from code also reaches the tap recognizer
        /// via ButtonCommandPropertyChanged.
        /// </summary>
        public ICommand ButtonCommand { get { return (ICommand)GetValue(ButtonCommandProperty); } set { SetValue(ButtonCommandProperty, value); } }

        public object ButtonCommandParameter { get { return GetValue(ButtonCommandParameterProperty); } set { SetValue(ButtonCommandParameterProperty, value); } }

        public Color IconColor
        {
            get
            {
                return this.fontAwsomeIcon.TextColor;
            }
            set
            {
                this.fontAwsomeIcon.TextColor = value;
            }
        }

        public Color LabelTextColor
        {
            get
            {
                return this.buttonLabel.TextColor;
            }
            set
            {
                this.buttonLabel.TextColor = value;
            }
        }

        /// <summary>
        /// FontSizeConverter lets XAML give this a named size such as Large as well as a number.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double LabelFontSize
        {
            get
            {
                return this.buttonLabel.FontSize;
            }
            set
            {
                this.buttonLabel.FontSize = value;
            }
        }

        [TypeConverter(typeof(FontSizeConverter))]
        public double IconFontSize
        {
            get
            {
                return this.fontAwsomeIcon.FontSize;
            }
            set
            {
                this.fontAwsomeIcon.FontSize = value;
            }
        }

        /// <summary>
        /// Called by the binding system after LabelTextProperty changes. newValue is the new stored
        /// string, and a null is passed on to the label as is.
        /// </summary>
        private static void LabelTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (FAIconLabelButton)bindable;
            control.LabelText = (string)newValue;
        }

        private static void FontAwsomeIconPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (FAIconLabelButton)bindable;
            control.FontAwsomeIcon = (string)newValue;
        }

        private static void ButtonCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (FAIconLabelButton)bindable;
            // Assigning null here clears the recognizer's command, so taps then run no command.
            control.TapGestureRecognizer.Command = (ICommand)newValue;
        }

        private static void ButtonCommandParameterPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (FAIconLabelButton)bindable;
            control.TapGestureRecognizer.CommandParameter = newValue;
        }

        private static void IconColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (FAIconLabelButton)bindable;
            // Unboxes newValue as a Color; IconColor then writes it to fontAwsomeIcon.TextColor.
            control.IconColor = (Color)newValue;
        }

        private static void LabelTextColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (FAIconLabelButton)bindable;
            control.LabelTextColor = (Color)newValue;
        }

        private static void LabelFontSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (FAIconLabelButton)bindable;
            // The unboxing cast needs newValue to be a boxed double, matching the property's
            // declared returnType.
            control.LabelFontSize = (double)newValue;
        }

        private static void IconFontSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (FAIconLabelButton)bindable;
            control.IconFontSize = (double)newValue;
        }

        public FAIconLabelButton()
        {
            // Creates fontAwsomeIcon, buttonLabel and TapGestureRecognizer from the XAML. Every
            // CLR property and change callback dereferences these fields, so they depend on this
            // call having run.
            InitializeComponent();
        }
    }
}
