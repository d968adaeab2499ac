/*
 * Lists documents on a page. Each time the page appears, the list is reloaded through
 * DocumentsLog.GetAll(20) and the loading dialog is hidden. NewDocumentCommand puts a fresh
 * DocumentsLog into DocumentLog for the page to open.
 */
#pragma warning disable CS1998

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Acr.UserDialogs;

using BelriTro.ViewModels;
using BelriTro.Models;

namespace CynoTix.ViewModels
{
    public class DocumentsViewModel : BaseViewModel
    {
        #region Fields
        private List<DocumentsLog> _documentsLogs;
        private DocumentsLog _documentLog;
        #endregion


        #region Properties
        public List<DocumentsLog> DocumentsLogs
        {
            get { return _documentsLogs; }
            set { SetProperty(ref _documentsLogs, value, nameof(DocumentsLogs)); }
        }
        public DocumentsLog DocumentLog
        {
            get { return _documentLog; }
            set { SetProperty(ref _documentLog, value, nameof(DocumentLog)); }
        }

        #endregion

        #region Constructors

        public DocumentsViewModel()
        {

        }

        #endregion


        #region Methods

        public override void OnAppearing()
        {
            UpdateDocuments();
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// OnAppearing starts this without awaiting it, so HideLoading runs before the list
        /// arrives, and DocumentsLogs is replaced when the load finishes.
        /// </summary>
        public async Task UpdateDocuments()
        {            
            DocumentsLogs = await DocumentsLog.GetAll(20);
        }

        #endregion

        #region Commands

        public ICommand NewDocumentCommand => new Command(() =>
        {
            DocumentLog = new DocumentsLog();
        });

        #endregion
    }
}
