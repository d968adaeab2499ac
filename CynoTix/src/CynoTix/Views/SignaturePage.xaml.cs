/*
 * Shows a signature pad for a signature request. The constructor wraps the pad control and the
 * request in a view model, binds the page to it and listens for its property changes. When the
 * view model raises NavigateBack, the page pops itself off the navigation stack.
 */
using CynoTix.ViewModels;
using IxreLio.Models;
using Syncfusion.XForms.SignaturePad;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignaturePage : ContentPage
    {
        public SignaturePage(SignatureRequest signatureRequest)
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the sgpSignature control that the
            // view model receives.
            SignatureViewModel signatureViewModel = new SignatureViewModel(sgpSignature, signatureRequest);
            signatureViewModel.PropertyChanged += OnPropertyChanged;
            BindingContext = signatureViewModel;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            int Margin = 10;
            // Offsets are computed from the page size, so they are recomputed on each size change.
            stkButtons.TranslationX = width - stkButtons.Height - Margin;
            stkButtons.TranslationY = -height + stkButtons.Width + 106 - Margin + stkButtons.Height;
            AbsoluteLayout.SetLayoutBounds(lblContract, new Rectangle(0, 1, height - 106, 80));
        }

        private async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes are ignored.
            if (e.PropertyName == nameof(SignatureViewModel.NavigateBack))
                await Navigation.PopAsync();
        }
    }
}
