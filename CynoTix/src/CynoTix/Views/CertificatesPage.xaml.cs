/*
 * Code-behind for a certificate list page that hands user actions to its CertificatesViewModel and
 * reacts to that view model's property names. Tapping a row asks the view model to edit that
 * certificate, and property changes either navigate back, pass the chosen certificate to the
 * embedded form, or clear it and refresh the list.
 */
using System.ComponentModel;
using Acr.UserDialogs;
using CynoTix.ViewModels;
using IxreLio.Models;
using Xamarin.Forms;

namespace CynoTix.Views
{
	public partial class CertificatesPage : ContentPage
	{
		public CertificatesPage()
		{
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			UserDialogs.Instance.HideLoading();

			((CertificatesViewModel) BindingContext).OnAppearing();
		}

		void LstCertificates_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			var lstCertificates = (ListView) sender;

			// Clearing the selection lets the same row be chosen again later.
			lstCertificates.SelectedItem = null;
		}

		void LstCertificates_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			((CertificatesViewModel) BindingContext).EditCertificate((Certificateslog) e.Item);
		}

		void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Names are matched exactly, and any other property name is ignored.
			if (e.PropertyName.Equals("NavigateBack"))
			{
				Navigation.PopAsync();
			}
			else if (e.PropertyName.Equals("Certificateslog"))
			{
				// Copies the current certificate into the form's own view model, which must be a
				// CertificateViewModel or the cast throws.
				var certificate = ((CertificatesViewModel) BindingContext).Certificateslog;

				((CertificateViewModel) FrmCertificate.Content.BindingContext).Certificateslog = certificate;
			}
			else if (e.PropertyName.Equals("NavigateClosePopup"))
			{
				((CertificatesViewModel) BindingContext).Certificateslog = null;
				((CertificatesViewModel) BindingContext).UpdateCertificates();
			}
		}
	}
}
