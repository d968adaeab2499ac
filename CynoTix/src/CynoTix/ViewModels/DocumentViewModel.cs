/*
 * Backs the page that creates or edits one DocumentsLog. Setting DocumentsLog selects the matching
 * entry of the fixed DocumentTypes list. A file is attached either from the device file picker or
 * from a new camera photo moved into a public pictures/documents folder. SaveCommand checks title,
 * type and file, stores the record locally, raises NavigateClosePopup and then syncs. Each Error
 * property holds "empty" after a failed check and null once the field is valid.
 */
#pragma warning disable CS1998

using CynoTix.assets.resources;
using BelriTro.Helpers;
using BelriTro.Models;
using BelriTro.ViewModels;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

using Acr.UserDialogs;

namespace CynoTix.ViewModels
{
    public class DocumentViewModel : BaseViewModel
    {
        #region Fields
        private DocumentsLog _documentsLog;
        private List<Documents> _documentTypes;
        private Documents _selectedDocumentType;

        public String _titleError;
        public String _documentTypeError;
        public String _fileError;
        #endregion

        #region Properties
        /// <summary>
        /// After storing the value, LoadDocumentsLog maps its DocumentsId onto DocumentTypes; a
        /// null value clears the selected type.
        /// </summary>
        public DocumentsLog DocumentsLog
        {
            get { return _documentsLog; }
            set
            {
                SetProperty(ref _documentsLog, value, nameof(DocumentsLog));
                LoadDocumentsLog();
            }
        }
        public List<Documents> DocumentTypes
        {
            get { return _documentTypes; }
            set { SetProperty(ref _documentTypes, value, nameof(DocumentTypes)); }

            
        }

        public Documents SelectedDocumentType
        {
            get { return _selectedDocumentType; }
            set { SetProperty(ref _selectedDocumentType, value, nameof(SelectedDocumentType)); }
        }


        public String TitleError { get => _titleError; set => SetProperty(ref _titleError, value, nameof(TitleError)); }
        public String DocumentTypeError { get => _documentTypeError; set => SetProperty(ref _documentTypeError, value, nameof(DocumentTypeError)); }
        public String FileError { get => _fileError; set => SetProperty(ref _fileError, value, nameof(FileError)); }
        #endregion
        #region Constructors

        /// <summary>
        /// Three fixed types with Ids 1, 2 and 3. LoadDocumentsLog can only select a type whose Id
        /// is in this list.
        /// </summary>
        public DocumentViewModel()
        {
             DocumentTypes = new List<Documents> {
                new Documents {Id=1,Description="Documento 1" },
                new Documents {Id=2,Description="Documento 2" },
                new Documents {Id=3,Description="Documento 3"}
            };

        }



        #endregion
        #region Methods

        /// <summary>
        /// Like ValidateFile, this reads DocumentsLog without a null check, so DocumentsLog must be
        /// set before saving.
        /// </summary>
        bool ValidateTitle()
        {
            if (string.IsNullOrEmpty(DocumentsLog.Name1))
            {
                TitleError = "empty";
                return false;
            }
            TitleError = null;
            return true;

        }

        bool ValidateDocumentType()
        {
            if (SelectedDocumentType==null)
            {
                DocumentTypeError = "empty";
                return false;
            }
            DocumentTypeError = null;
            return true;
        }

       

        bool ValidateFile()
        {
            if (string.IsNullOrEmpty(DocumentsLog.FilePath))
            {
                FileError = "empty";
                return false;
            }
            FileError = null;
            return true;
        }

        /// <summary>
        /// Clears both the chosen type and the file. DocumentsLog is changed in place, so its
        /// change is raised by hand for bindings to read FilePath again.
        /// </summary>
        void RemoveFile()
        {
            SelectedDocumentType = null;
            DocumentsLog.FilePath = null;
            OnPropertyChanged(nameof(DocumentsLog));
        }

        /// <summary>
        /// Selects the first type whose Id equals DocumentsId; for example, DocumentsId 2 selects
        /// "Documento 2". If no Id matches, the previous selection stays.
        /// </summary>
        public void LoadDocumentsLog()
        {
            if (_documentsLog == null)
            {
                SelectedDocumentType = null;
                return;
            }
            foreach (Documents userType in DocumentTypes)
            {
                if (_documentsLog.DocumentsId == userType.Id)
                {
                    SelectedDocumentType = userType;
                    break;
                }
            }
        }

        async private Task ShowRemoteFile()
        {
            await ExternalAppLink.OpenBrowserLink(Globals.ApiUrl + "Certificateslog/Doc?filename=" + DocumentsLog.FileName);
        }

        /// <summary>
        /// A null result means nothing was picked and changes nothing. Exceptions are swallowed, so
        /// a failed pick leaves the current file in place.
        /// </summary>
        private async Task PickDeviceFile()
        {

            try
            {
                var file = await FilePicker.PickAsync();
                if (file != null)
                {
                    DocumentsLog.FilePath=file.FullPath;
                    FileError = null;
                    OnPropertyChanged(nameof(DocumentsLog));
                }
            }
            catch (Exception)
            {
                // The user canceled or something went wrong
            }
        }

        /// <summary>
        /// Names the photo picture_ plus a random number from 100000 to 999998, since Next excludes
        /// its upper bound. Without camera permission, it shows an alert and stops.
        /// </summary>
        private async Task TakePicture()
        {

            Random rnd = new Random();

            string pictureName = "picture_"+rnd.Next(100000, 999999) + ".jpg";


            var result = await Globals.CheckAndRequestCameraPermission();
            if (result != PermissionStatus.Granted)
            {
                await UserDialogs.Instance.AlertAsync(Languages.in_order_to_be_able_to_take_photos_you_must_provide_permissions_to_use_the_camera);
                return;
            }

            var media = CrossMedia.Current;


            StoreCameraMediaOptions sample = new StoreCameraMediaOptions
            {
                PhotoSize = PhotoSize.Medium,
                RotateImage = true,
                AllowCropping = true,
                Name = pictureName,
                SaveToAlbum = false,
                DefaultCamera = CameraDevice.Rear

            };

            var file = await media.TakePhotoAsync(sample);

            if (file != null)
            {

                // Creates pictures, then pictures/documents, and moves the photo from the camera's
                // temporary path into the second folder under the chosen name.
                DirectoryHelper.CreatePublicDirectory("pictures");
                var directory = DirectoryHelper.CreatePublicDirectory("pictures/documents");

                string _tempFileName = file.Path;
                var _newFilePath = directory+ "/" + pictureName;

                File.Move(_tempFileName, _newFilePath);

                DocumentsLog.FilePath = _newFilePath;
                FileError = null;
                OnPropertyChanged(nameof(DocumentsLog));
            }

        }
        /// <summary>
        /// Does nothing but show field errors when any check fails. NavigateClosePopup is raised
        /// after both a successful save and a failed one, and SyncRemote runs in both cases too.
        /// </summary>
        private async Task SaveDocumentsLog()
        {
            // The non-short-circuit | runs all three checks, so every invalid field shows its error.
            if (!ValidateTitle() | !ValidateDocumentType() | !ValidateFile())
            {
                return;
            }

            UserDialogs.Instance.ShowLoading("Salvataggio");
            try
            {
                // Copies the selected type's Id into the record before it is created or updated,
                // so the stored record matches the picker.
                DocumentsLog.DocumentsId = SelectedDocumentType.Id;
                DocumentsLog.NeedSync = true;

                // An empty Id marks a new document, which is created; any other is updated.
                if (DocumentsLog.Id == Guid.Empty)
                {
                    DocumentsLog.Id = Guid.NewGuid();
                    // A new record is tied to the logged-in user and stamped with the current UTC
                    // time.
                    DocumentsLog.SubjectsLogId = (await IxreLio.Models.Subjectslog.FindLoggedUser()).Id;
                    DocumentsLog.CreationDate = DateTime.UtcNow;
                    await DocumentsLog.Create();
                }
                else
                {
                    await DocumentsLog.Update();
                }

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception)
            {
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert(Languages.unable_to_save_document);
            }

            OnPropertyChanged("NavigateClosePopup");

            // Sends every document still marked NeedSync, this one included.
            await DocumentsLog.SyncRemote();
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each command starts its async method without awaiting it, so exceptions not caught
        /// inside those methods are not seen here.
        /// </summary>
        public ICommand TakePictureCommand => new Command(() => {
            TakePicture();
        });
        public ICommand DeviceBrowserCommand => new Command(() => {
            PickDeviceFile();
        });
        public ICommand RemoteImageTappedCommand => new Command(() => {
            ShowRemoteFile();
        });

        public ICommand OpenFileCommand => new Command(() => {
            ShowRemoteFile();
        });
        public ICommand RemoveFileCommand => new Command(() => {
            RemoveFile();
        });


        public ICommand SaveCommand => new Command(() => {
            SaveDocumentsLog();
        });
        #endregion
    }
}
