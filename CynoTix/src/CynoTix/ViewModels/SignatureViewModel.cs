/*
 * Collects one signature per entry of a SignatureRequest's Messages, showing each message as
 * ContractText while the pad is being signed. SaveSignature writes each pad image to a file under
 * pictures/signatures, records its path in SignaturePaths and moves on to the next message. After
 * the last message it uploads all signatures and raises NavigateBack. Any error while saving or
 * uploading is logged and reported, and also ends with NavigateBack.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

using Acr.UserDialogs;

using Xamarin.Essentials;
using Xamarin.Forms;

using CynoTix.assets.resources;
using BelriTro.Helpers;
using BelriTro.Services.Cloud;
using BelriTro.ViewModels;

using IxreLio.Models;

using Syncfusion.XForms.SignaturePad;
using System.Windows.Input;

namespace CynoTix.ViewModels
{
    internal class SignatureViewModel : BaseViewModel
    {
        /// <summary>
        /// Property name raised to ask the view to leave the page, both after a successful upload
        /// and after a failed save.
        /// </summary>
        public const string NavigateBack = nameof(NavigateBack);

        public SignatureViewModel(SfSignaturePad sfSignaturePad, SignatureRequest signatureRequest)
        {
            this._signaturePad = sfSignaturePad;
            this._signatureRequest = signatureRequest;
            // The path list is replaced, so only images saved through this instance are collected.
            // Messages must hold at least one entry, or the indexer at index 0 throws.
            this._signatureRequest.SignaturePaths = new List<string>();
            this.ContractText = this._signatureRequest.Messages[this._currentSignatureIndex];
        }

        public string ContractText
        {
            get
            {
                return this._contractText;
            }
            set
            {
                base.SetProperty<string>(ref this._contractText, value, "ContractText");
            }
        }

        private async Task SaveSignature()
        {
            try
            {
                UserDialogs.Instance.ShowLoading(null, null);
                this._signaturePad.Save();
                // When the pad yields no image, nothing is stored and the index does not advance.
                if (_signaturePad.ImageSource != null)
                {
                    StreamImageSource streamImageSource = (StreamImageSource)_signaturePad.ImageSource;
                    CancellationToken cancellationToken = CancellationToken.None;
                    // Blocks on the stream task, then fills a buffer sized to the stream length
                    // with a single Read call.
                    var stream = streamImageSource.Stream(cancellationToken).Result;
                    byte[] array = new byte[stream.Length];
                    stream.Read(array, 0, array.Length);
                    // The parent folder is created before its subfolder, and the path returned for
                    // the subfolder becomes the file's directory.
                    DirectoryHelper.CreateExternalDirectory("pictures");
                    string text = DirectoryHelper.CreateExternalDirectory("pictures/signatures");
                    // Names follow signature_<yyyyMMddHHmmss>_<index>.jpg, so the index keeps two
                    // saves made within the same second apart.
                    string text2 = string.Concat(new string[]
                    {
                    text,
                    "/signature_",
                    DateTime.Now.ToString("yyyyMMddHHmmss"),
                    "_",
                    this._currentSignatureIndex.ToString(),
                    ".jpg"
                    });
                    System.IO.File.WriteAllBytes(text2, array);
                    _signatureRequest.SignaturePaths.Add(text2);
                    // With three messages, saves at indices 0 and 1 clear the pad and show the
                    // next message, while the save at index 2 uploads.
                    if (this._currentSignatureIndex < this._signatureRequest.Messages.Count - 1)
                    {
                        this._signaturePad.Clear();
                        this.ContractText = this._signatureRequest.Messages[++_currentSignatureIndex];
                    }
                    else
                    {
                        // A false upload result becomes an exception, so it takes the same error
                        // path as any other failure.
                        if (!await _signatureRequest.UploadSignatures())
                        {
                            throw new Exception(Languages.upload_error);
                        }
                        base.OnPropertyChanged("NavigateBack");
                    }
                }
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                // After logging, the loading indicator is hidden, an alert is shown and the view
                // is sent back, whichever step failed.
                Globals.ManageException(ex, "");
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert(Languages.signature_could_not_be_saved, null, null);
                base.OnPropertyChanged("NavigateBack");
            }
        }

        private void ClearSignature()
        {
            try
            {
                this._signaturePad.Save();
                this._signaturePad.Clear();
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
            }
        }

        private async Task ViewDocument()
        {
            string reportsDir = DirectoryHelper.CreateExternalDirectory("reports");
            string localFilePath = reportsDir + "/" + _signatureRequest.ReportFilename;
            // The report is downloaded into the reports folder under its own filename and then
            // opened from that local path.
            await CloudController.DownloadFileAsync(Globals.ApiUrl + "Documentslog/DownloadReport?filename=" + _signatureRequest.ReportFilename, localFilePath);
            ExternalAppLink.OpenFileLink(localFilePath);
        }


        public static void SaveToDisk(string imageFileName, byte[] imageAsBase64String)
        {
            // Stores the given bytes under the key imageFileName in Xamarin.Essentials
            // Preferences; the bytes arrive raw and are Base64-encoded here.
            Preferences.Set(imageFileName, Convert.ToBase64String(imageAsBase64String));
        }

        public ICommand SaveSignatureCommand
        {
            get
            {
                return new Command(delegate (object item)
                {
                    // Started without awaiting; SaveSignature catches its own exceptions.
                    this.SaveSignature();
                });
            }
        }

        public ICommand ResetSignatureCommand
        {
            get
            {
                return new Command(delegate (object item)
                {
                    this.ClearSignature();
                });
            }
        }

        public ICommand OpenDocumentCommand
        {
            get
            {
                return new Command(delegate (object item)
                {
                    this.ViewDocument();
                });
            }
        }

        private SfSignaturePad _signaturePad;

        /// <summary>
        /// Position in Messages of the signature being collected; it only moves forward, from 0 up
        /// to Messages.Count - 1.
        /// </summary>
        private int _currentSignatureIndex = 0;

        private string _contractText;

        private SignatureRequest _signatureRequest;
    }
}
