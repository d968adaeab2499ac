/*
 * Shows the debug error log page, letting its view model load on appearing, then hiding the
 * loading dialog, and pops itself when a "NavigateBack" property change reaches the handler.
 */
using System.ComponentModel;
using CynoTix.ViewModels;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class SettingsAppDebugErrorLogPage : ContentPage {
		public SettingsAppDebugErrorLogPage ()
		{
			InitializeComponent ();
		}
		
		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			((SettingsAppDebugErrorLogViewModel)BindingContext).OnAppearing ();
			UserDialogs.Instance.HideLoading ();
		}
		
		private async void OnPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			// Other property names are ignored.
			if (e.PropertyName == "NavigateBack") {
				await Navigation.PopAsync ();
			}
		}
	}
}
