/*
 * Edits a single certificate record bound to a form, fills in its attached file from the file
 * picker or the camera, and saves it remotely. Assigning Certificateslog resets every error field
 * and derives SelectedCertificateslogType from the record's Ontologiesid. Picking, photographing
 * or removing a file changes fields inside the record and then raises a change notice for the
 * whole Certificateslog property so bindings refresh. Saving validates date, type, file and
 * compliance, creates or updates the record remotely, and then raises NavigateClosePopup as a
 * signal for the view to close.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using IxreLio.Models;
using BelriTro.Models;
using BelriTro.ViewModels;
using Xamarin.Forms;
using Xamarin.Essentials;
using Plugin.Media;
using Plugin.Media.Abstractions;
using BelriTro.Helpers;
using System.IO;
using CynoTix.Models;
using Acr.UserDialogs;
using CynoTix.assets.resources;

namespace CynoTix.ViewModels
{
    public class CertificateViewModel : BaseViewModel
    {
        /// <summary>
        /// Never holds data; it is raised through OnPropertyChanged after a save attempt as a
        /// signal to the view.
        /// </summary>
        public const string NavigateClosePopup = nameof(NavigateClosePopup);

        Certificateslog _certificateslog;
        public Certificateslog Certificateslog
        {
            get => _certificateslog;
            set
            {
                // Storing the value before InitCertificateslog matters, because that method reads
                // the _certificateslog field.
                SetProperty(ref _certificateslog, value);
                InitCertificateslog();
            }
        }

        Subjectslog _subjectslog;

        List<Ontologies> _certificateslogTypes;
        public List<Ontologies> CertificateslogTypes
        {
            get => _certificateslogTypes;
            set => SetProperty(ref _certificateslogTypes, value);
        }

        Ontologies _selectedCertificateslogType;
        public Ontologies SelectedCertificateslogType
        {
            get => _selectedCertificateslogType;
            set => SetProperty(ref _selectedCertificateslogType, value);
        }

        public string _dateError;
        public string DateError
        {
            get => _dateError;
            set => SetProperty(ref _dateError, value);
        }
        public string _complianceError;
        public string ComplianceError
        {
            get => _complianceError;
            set => SetProperty(ref _complianceError, value);
        }

        public string _documentTypeError;
        public string DocumentTypeError
        {
            get => _documentTypeError;
            set => SetProperty(ref _documentTypeError, value);
        }

        public string _fileError;
        public string FileError
        {
            get => _fileError;
            set => SetProperty(ref _fileError, value);
        }

        public CertificateViewModel()
        {
            // Fixed list of selectable types, which InitCertificateslog matches against the
            // record's Ontologiesid.
            CertificateslogTypes = new List<Ontologies>
            {
                new Ontologies { Id = 2301, Name1 = "NON AGONISTICO" },
                new Ontologies { Id = 2302, Name1 = "AGONISTICO" },
            };
        }

        bool ValidateDate()
        {
            if (Certificateslog.StartDate == null)
            {
                DateError = "invalid";
                return false;
            }
            DateError = null;
            return true;
        }

        bool ValidateDocumentType()
        {
            if (SelectedCertificateslogType == null)
            {
                DocumentTypeError = "empty";
                return false;
            }
            DocumentTypeError = null;
            return true;
        }

        bool ValidateFile()
        {
            if (string.IsNullOrEmpty(Certificateslog.FilePath))
            {
                FileError = "empty";
                return false;
            }
            FileError = null;
            return true;
        }

        bool ValidateCompliance()
        {
            if (Certificateslog.Compliance == false)
            {
                ComplianceError = "empty";
                return false;
            }
            ComplianceError = null;
            return true;
        }


        /// <summary>
        /// Compliance is cleared together with the file, so after removing a file the user must
        /// confirm compliance again before ValidateCompliance passes.
        /// </summary>
        void RemoveFile()
        {
            Certificateslog.FilePath = null;
            Certificateslog.FileName = null;
            Certificateslog.RemoteImage = null;
            Certificateslog.LocalImage = null;
            Certificateslog.Compliance = false;
            // The setters above change fields inside the record, which raise no notice from this
            // view model, so the whole property is announced to refresh bindings.
            OnPropertyChanged(nameof(Certificateslog));
        }

        void ResetValidation()
        {
            FileError = null;
            ComplianceError = null;
            DateError = null;
            DocumentTypeError = null;
        }

        /// <summary>
        /// On a null record the type selection is cleared; if no entry in CertificateslogTypes has
        /// a matching Id, the previous selection is left unchanged.
        /// </summary>
        public void InitCertificateslog()
        {
            ResetValidation();

            if (_certificateslog == null)
            {
                SelectedCertificateslogType = null;
                return;
            }

            foreach (var item in CertificateslogTypes)
            {
                if (_certificateslog.Ontologiesid == item.Id)
                {
                    SelectedCertificateslogType = item;
                    return;
                }
            }
        }


        async Task PickDeviceFile()
        {
            try
            {
                var result = await FilePicker.PickAsync();
                if (result != null)
                {
                    Certificateslog.FilePath = result.FullPath;
                    // Keeps the text after the last slash, so a picked path such as a/b/c.pdf
                    // gives the name c.pdf; a path with no slash gives -1 + 1 = 0 and keeps the
                    // whole path.
                    Certificateslog.FileName = result.FullPath.Substring(result.FullPath.LastIndexOf("/") + 1);
                    // A newly picked device file replaces any remote or local image preview, so
                    // both are cleared.
                    Certificateslog.RemoteImage = null;
                    Certificateslog.LocalImage = null;
                    FileError = null;
                    OnPropertyChanged(nameof(Certificateslog));
                }
            }
            catch (Exception )
            {
            }
        }


        async Task TakePicture()
        {
            Random generator = new Random();
            int r = generator.Next(100000, 999999);

            // The six-digit number comes from Next(100000, 999999), whose upper bound is
            // exclusive, giving values from 100000 to 999998.
            string pictureName = $"picture_{generator.Next(100000, 999999)}" + ".jpg";

            var status = await Globals.CheckAndRequestCameraPermission();

            if (status != PermissionStatus.Granted)
            {
                await UserDialogs.Instance.AlertAsync(
                    Languages.in_order_to_be_able_to_take_photos_you_must_provide_permissions_to_use_the_camera);
                return;
            }


            IMedia mediaInstance = CrossMedia.Current;

              MediaFile photo = await mediaInstance.TakePhotoAsync(new StoreCameraMediaOptions
            {
                PhotoSize = PhotoSize.Medium,
                RotateImage = true,
                AllowCropping = true,
                Name = pictureName,
                SaveToAlbum = false,
                DefaultCamera = CameraDevice.Rear
            });

            if (photo != null)
            {
                // The parent folder is created first, and then the nested folder whose path is
                // used as the destination.
                DirectoryHelper.CreatePublicDirectory("pictures");
                var path = DirectoryHelper.CreatePublicDirectory("pictures/certtificates");

                string sourcePath = photo.Path;
                var destinationPath = path + "/" + pictureName;
                // The photo is moved, not copied, so photo.Path no longer exists afterwards;
                // LocalImage points at the moved file.
                File.Move(sourcePath, destinationPath);

                Certificateslog.FilePath = destinationPath;
                Certificateslog.FileName = pictureName;
                Certificateslog.RemoteImage = null;
                Certificateslog.LocalImage = destinationPath;
                FileError = null;
                OnPropertyChanged(nameof(Certificateslog));
            }

        }

        async Task SaveCertificateslog()
        {
            // The non-short-circuit | runs all four validators, so every error field is updated at
            // once rather than stopping at the first failure.
            if (!ValidateDate() | !ValidateDocumentType() | !ValidateFile() | !ValidateCompliance())
            {
                return;
            }

            UserDialogs.Instance.ShowLoading("Salvataggio");
            try
            {
                // The chosen type is copied into the record here because the form binds the
                // selection separately from the record.
                Certificateslog.Ontologiesid = SelectedCertificateslogType.Id;

                // An empty Documentslogid marks a record never saved: it gets a new id, the logged
                // user as owner and a derived stop date, and is created remotely; otherwise it is
                // updated.
                if (Certificateslog.Documentslogid == Guid.Empty)
                {
                    var loggedUser = await Subjectslog.FindLoggedUser();

                    Certificateslog.Documentslogid = Guid.NewGuid();
                    Certificateslog.Subjectslogid = loggedUser.Id;
                    // The stop date is one year after the start minus one day, so a start on the
                    // 1st of a month ends on the last day of the previous month in the following
                    // year.
                    Certificateslog.StopDate = Certificateslog.StartDate.Date.AddYears(1).AddDays(-1);

                    await Certificateslog.CreateRemote();
                }
                else
                {
                    await Certificateslog.UpdateRemote();
                }

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert(Languages.unable_to_save_document);
            }

            // Reached after both success and a caught failure, so the close signal is raised in
            // either case.
            OnPropertyChanged(nameof(NavigateClosePopup));
        }

        async Task ShowRemoteFile()
        {
            await ExternalAppLink.OpenBrowserLink(Globals.ApiUrl + "Certificateslog/Doc?filename=" + Certificateslog.FileName);
        }


        /// <summary>
        /// Each getter returns a new Command, and the lambdas start the async methods without
        /// awaiting their tasks.
        /// </summary>
        public ICommand RemoteImageTappedCommand => new Command(() => ShowRemoteFile());
        public ICommand TakePictureCommand => new Command(() => TakePicture());
        public ICommand DeviceBrowserCommand => new Command(() => PickDeviceFile());
        public ICommand RemoveFileCommand => new Command(() => RemoveFile());
        public ICommand OpenFileCommand => new Command(() => ShowRemoteFile());
        public ICommand SaveCommand => new Command(() => SaveCertificateslog());

    }
}
