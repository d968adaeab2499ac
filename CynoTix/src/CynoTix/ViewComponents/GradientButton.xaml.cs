/*
 * A button drawn over a gradient frame, with an overlaid spinner and progress bar. Each bindable
 * property's change callback forwards the new value to a CLR setter or to cmdButton, and that
 * updates the named XAML children. InitializeComponent must therefore run before any property is
 * set. The CLR properties are not backed by GetValue or SetValue, so setting them directly does
 * not change the bindable value.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.ViewComponents
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GradientButton : ContentView
	{
		private bool _loading;
		public double Progress
		{
			set
			{
				// Only values from 0 up to but not including 1 show the bar, so the default of -1
				// and a value of 1 both hide it.
				if(value >= 0 && value < 1)
				{
					bxvProgressBar.IsVisible = true;
					// The bar is anchored at x 1 with width 1 - value, so 0.25 gives width 0.75
					// and the bar shrinks as progress rises.
					AbsoluteLayout.SetLayoutBounds(bxvProgressBar, new Rectangle(1d, 0d, 1- value, 1d));
				}
				else
				{
					bxvProgressBar.IsVisible = false;
				}
			}
		}
		/// <summary>
		/// There is no bindable property here. The setter writes gradient stop 0 of the frame's
		/// brush, so the XAML brush must be a LinearGradientBrush with at least two stops.
		/// </summary>
		public Color Color1
		{
			set
			{
				(frmBackground.Background as LinearGradientBrush).GradientStops[0].Color = value;
			}
		}
		public Color Color2
		{
			set
			{
				(frmBackground.Background as LinearGradientBrush).GradientStops[1].Color = value;
			}
		}
		public string Text
		{
			get
			{
				return cmdButton.Text;
			}
			set
			{
				cmdButton.Text = value;
			}
		}
		public bool Loading
		{
			get
			{
				return _loading;
			}
			set
			{
				_loading = value;
				actLoading.IsVisible = value;
                actLoading.IsRunning = value;
				if (value)
				{
					// A left padding of 20 is kept while the spinner shows, and it is reset to 0
					// when loading ends.
					cmdButton.Padding = new Thickness(20, 0, 0, 0);
				}
				else
				{
					cmdButton.Padding = new Thickness(0);
				}
			}
		}
		/// <summary>
		/// These auto-properties are separate from the bound values, which reach cmdButton only
		/// through the callbacks below.
		/// </summary>
		public ICommand ButtonCommand { get; set; }
		public object ButtonCommandParameter { get; set; }

		public static BindableProperty LoadingProperty = BindableProperty.Create(nameof(Loading), typeof(bool), typeof(GradientButton), false, BindingMode.OneWay, null, LoadingPropertyChanged);
		public static BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(GradientButton), "", BindingMode.OneWay, null, TextPropertyChanged);
		public static BindableProperty ButtonCommandProperty = BindableProperty.Create(nameof(ButtonCommand), typeof(ICommand), typeof(GradientButton), null, BindingMode.TwoWay, null, ButtonCommandPropertyChanged);
		public static BindableProperty ButtonCommandParameterProperty = BindableProperty.Create(nameof(ButtonCommandParameter), typeof(object), typeof(GradientButton), null, BindingMode.TwoWay, null, ButtonCommandParameterPropertyChanged);
		/// <summary>
		/// Callbacks fire only on change, so the default never runs the setter, and the bar's
		/// initial visibility comes from the XAML.
		/// </summary>
		public static BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(double), typeof(GradientButton), -1.0, BindingMode.OneWay, null, ProgressPropertyChanged);
		static void LoadingPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((GradientButton)bindable).Loading = (bool)newValue;
		}
		static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((GradientButton)bindable).Text = (string)newValue;
		}
		static void ButtonCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((GradientButton)bindable).cmdButton.Command = (ICommand)newValue;
		}
		static void ButtonCommandParameterPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((GradientButton)bindable).cmdButton.CommandParameter = newValue;
		}
		static void ProgressPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((GradientButton)bindable).Progress = (double)newValue;
		}

		public GradientButton()
		{
			InitializeComponent ();
		}

		private void CmdButton_Pressed(object sender, System.EventArgs e)
		{
		}

		private void CmdButton_Released(object sender, System.EventArgs e)
		{
		}
	}
}
