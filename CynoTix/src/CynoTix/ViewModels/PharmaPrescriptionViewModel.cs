/*
 * Lets the user search saved prescriptions by description or add a new one with a photo. When the
 * page appears, the search text is cleared and the list reloaded. AddPrescription opens an empty
 * form, TakePicture moves a camera photo into the private pictures/prescriptions folder and keeps
 * its relative path in ImageName, and SavePrescription checks both fields, creates the
 * prescription remotely and reloads the list. Sending and save failures are reported by raising
 * PropertyChanged with the names "SendEmail" and "SavePrescriptionError".
 */
using CynoTix.Models;
using BelriTro.Helpers;
using BelriTro.ViewModels;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Xamarin.Forms;

namespace CynoTix.ViewModels
{
    // nuovo viewmodel per fare l'inserimento o selezionare una prescrizione dal server
    internal class PharmaPrescriptionViewModel : BaseViewModel
    {
        #region Properties
 
        ObservableCollection<Prescription> _prescriptions; 
        Pharmacy _pharmacySelected;
        Prescription _prescriptionSelected;

        string _searchText;
        string _imageName;
        string _description;
        bool _isNewPrescriptionVisible;
        bool _descriptionError;
        bool _imageError;


        /// <summary>
        /// Propietà per l'elenco delle prescrizioni cercate
        /// </summary>
        public ObservableCollection<Prescription> Prescriptions
        {
            get { return _prescriptions; }
            set { SetProperty(ref _prescriptions, value); }
        }

        public Pharmacy PharmacySelected
        {
            get { return _pharmacySelected; }
            set { SetProperty(ref _pharmacySelected, value); }
        }

        public Prescription PrescriptionSelected
        {
            get { return _prescriptionSelected; }
            set { SetProperty(ref _prescriptionSelected, value); }
        }

        public bool IsSendButtonEnabled
        {
            get { return (PharmacySelected != null && PrescriptionSelected != null); }
        }

        /// <summary>
        /// Proprietà per ricerca con map e prescrizioni
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set { SetProperty(ref _searchText, value); }
        }


        public string ImageName
        {
            get { return _imageName; }
            set { SetProperty(ref _imageName, value); }
        }

        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        public bool IsNewPrescriptionVisible
        {
            get { return _isNewPrescriptionVisible; }
            set { SetProperty(ref _isNewPrescriptionVisible, value); }
        }

        public bool DescriptionError
        {
            get { return _descriptionError; }
            set { SetProperty(ref _descriptionError, value); }
        }

        public bool ImageError
        {
            get { return _imageError; }
            set { SetProperty(ref _imageError, value); }
        }



        #endregion

        #region Methods
        public override void OnAppearing()
        {
            base.OnAppearing();

            // The reload is not awaited, so it finishes after OnAppearing returns.
            ClearPrescriptions();
        }
  

        private async Task ClearPrescriptions()
        {
            SearchText = "";
            await FindPrescriptions();
        }

        private async Task FindPrescriptions()
        {
            try
            { 
                // The current search text is passed as it is, including "" after
                // ClearPrescriptions. After every successful search, PrescriptionSelected is null.
                List<Prescription> prescriptions = await Prescription.FindByDescription(_searchText);

                Prescriptions = new ObservableCollection<Prescription>(prescriptions);

                PrescriptionSelected = null;

            }
            catch (Exception ex)
            {
                // On error the list and the selection keep their previous values.
                Globals.ManageException(ex);
            }
        }

        /// <summary>
        /// Resets the form fields and both error flags before showing the form, so values from a
        /// previous entry do not carry over.
        /// </summary>
        private void AddPrescription()
        {
            ImageName = null;
            Description = "";
            ImageError = DescriptionError = false;
            IsNewPrescriptionVisible = true;
        }

        private async Task SavePrescription()
        {
            // Both fields are required. An empty description or a missing photo sets its error
            // flag and returns before the try block, so the form stays visible for correction.
            DescriptionError = string.IsNullOrEmpty(Description);
            ImageError = string.IsNullOrEmpty( ImageName);
            if (DescriptionError || ImageError) return;

            // The new prescription is selected before Create runs. ClearPrescriptions then reloads
            // the list, which sets PrescriptionSelected back to null.
            PrescriptionSelected = new Prescription() { PhotoDate = DateTime.Now, PrescriptionImageName = ImageName, Description = Description };

            try
            {
                await PrescriptionSelected.Create();

                await ClearPrescriptions();
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex);
                // Raises "SavePrescriptionError" as a signal to listeners. The finally block hides
                // the form after a failure just as after a success.
                OnPropertyChanged("SavePrescriptionError");
            }
            finally
            {
                IsNewPrescriptionVisible = false;
            }
        }


        public async Task TakePicture()
        {
            // The file name is the current local time to the second, in the pattern
            // yyyy_MM_dd_HH_mm_ss, followed by .jpg.
            string imageName = DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".jpg";
            var tempMedia = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                PhotoSize = PhotoSize.Medium,
                RotateImage = false,
                AllowCropping = true,
                Name = imageName,
                SaveToAlbum = false,
                DefaultCamera = CameraDevice.Rear,

            });

            // A null result means no photo was taken, and ImageName keeps its previous value.
            if (tempMedia != null)
            {

                // The parent folder is created before the nested one. The photo is moved into the
                // nested folder whose path is returned.
                DirectoryHelper.CreatePrivateDirectory("pictures");
                string destinationDirectory = DirectoryHelper.CreatePrivateDirectory("pictures/prescriptions");
                string personalSignaturePath = tempMedia.Path;
                string destinationPath = destinationDirectory + "/" + imageName;

                File.Move(personalSignaturePath, destinationPath);

                // ImageName holds a path relative to the private directory, not the full
                // destination path.
                ImageName = "pictures/prescriptions/" + imageName;
            }

        }
        #endregion

        #region Commands

        public ICommand SendEmailButtonCommand => new Command((item) => { if (IsSendButtonEnabled) OnPropertyChanged("SendEmail"); });
        public ICommand SearchCommand => new Command(() => FindPrescriptions());
        public ICommand ClearSearchCommand => new Command(() => ClearPrescriptions());

        public ICommand TakePictureCommand => new Command(() => TakePicture());
        public ICommand AddPrescriptionCommand => new Command(() => AddPrescription());
        public ICommand SavePrescriptionCommand => new Command(()=>SavePrescription());


        #endregion
    }

}
