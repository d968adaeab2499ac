/*
 * Manages the logged user's notes. When the page appears it finds the logged subject and downloads
 * that subject's NotesLog entries, and TempNote holds the note being created or edited. Saving
 * validates and trims both texts, saves TempNote remotely and reloads the list, while undo puts
 * back the original texts of an edited note. SaveCommand and DeleteNote show a loading dialog,
 * which is hidden either on an early return in SaveNote or at the end of LoadNotes.
 */
using Acr.UserDialogs;
using BelriTro.ViewModels;
using Newtonsoft.Json.Linq;
using IxreLio.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CynoTix.ViewModels
{
    public class NotesViewModel: BaseViewModel
    {
        private bool _noteEditing = false;
        private NotesLog _tempNote = null;
        /// <summary>
        /// EditNote edits the tapped note object itself. These fields keep its texts from before
        /// editing so that RestoreEditedNote can write them back on undo.
        /// </summary>
        private NotesLog _editedNote = null;
        private string _editedNotes1 = null;
        private string _editedNotes2 = null;
        private Subjectslog _subjectslog;
        private ObservableCollection<NotesLog> _notesList;
        public string _titoloError = null;
        public string _TestoError = null;

        #region properties

        public bool NoteEditing
        {
            get { return _noteEditing; }
            set { SetProperty(ref _noteEditing, value); }
        }

        public NotesLog TempNote
        {
            get { return _tempNote; }
            set { SetProperty(ref _tempNote, value); }
        }

        public Subjectslog Subjectslog
        {
            get { return _subjectslog; }
            set { SetProperty(ref _subjectslog, value); }
        }

        public ObservableCollection<NotesLog> NotesList
        {
            get { return _notesList; }
            set { SetProperty(ref _notesList, value); }
        }

        public string TitoloError
        {
            get { return _titoloError; }
            set { SetProperty(ref _titoloError, value); }
        }

        public string TestoError
        {
            get { return _TestoError; }
            set { SetProperty(ref _TestoError, value); }
        }
        #endregion

        public ICommand NewNoteCommand => new Command(() => { NewNote(); });

        public ICommand UndoEditCommand => new Command(() => { RestoreEditedNote(); TempNote = null; });

        private void RestoreEditedNote()
        {
            // Restores only while TempNote is still the note stashed by EditNote. After NewNote or
            // a save, TempNote is a different object or null, and the stashed texts are left
            // alone.
            if (_editedNote == null || _editedNote != TempNote) return;
            _editedNote.Notes1 = _editedNotes1;
            _editedNote.Notes2 = _editedNotes2;
            _editedNote = null;
        }

        public ICommand SaveCommand => new Command(() => { UserDialogs.Instance.ShowLoading(); SaveNote(); });


        /// <summary>
        /// Subjectslog must be set before LoadNotes runs, because LoadNotes reads its Id.
        /// </summary>
        public async Task OnAppearing()
        {
            base.OnAppearing();
           
            
            Subjectslog = await Subjectslog.FindLoggedUser();
            LoadNotes();

        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private async Task LoadNotes()
        {
            List<NotesLog> temp = await NotesLog.GetBySubjectslogIdRemote(_subjectslog.Id);
            // A null result stands for a failed download. The user is alerted and an empty list is
            // shown instead.
            if (temp == null)
            {
                await UserDialogs.Instance.AlertAsync(CynoTix.assets.resources.Languages.error_while_downloading);
                temp = new List<NotesLog>();
            }
            NotesList = new ObservableCollection<NotesLog>(temp);
            UserDialogs.Instance.HideLoading();
        }


        private async Task SaveNote()
        {
            // ValidateNote also trims both texts and sets TitoloError and TestoError. On failure
            // the loading dialog from SaveCommand is hidden here, and TempNote stays so the user
            // can correct it.
            if (!ValidateNote())
            {
                UserDialogs.Instance.HideLoading();
                return;
            }

            if (!await TempNote.SaveRemote())
            {
                await UserDialogs.Instance.AlertAsync(CynoTix.assets.resources.Languages.error_while_saving);
                UserDialogs.Instance.HideLoading();
                return;
            }
            // Clearing TempNote ends the edit. LoadNotes then refreshes the list and hides the
            // loading dialog.
            TempNote = null;

            await LoadNotes();
        }

        // True se titolo e testo non sono vuoti o null
        private bool ValidateNote()
        {
            TitoloError = null;
            TestoError = null;
            if (TempNote.Notes1 != null) TempNote.Notes1 = TempNote.Notes1.Trim();
            // Trimming first makes a whitespace-only text count as empty: "   " becomes "" and
            // sets the error to "empty".
            if (string.IsNullOrEmpty(TempNote.Notes1))  TitoloError = "empty";
            if (TempNote.Notes2 != null) TempNote.Notes2 = TempNote.Notes2.Trim();
            if (string.IsNullOrEmpty(TempNote.Notes2))  TestoError = "empty";

            return !(string.IsNullOrEmpty(TempNote.Notes1)) && !(string.IsNullOrEmpty(TempNote.Notes2));

        }

        private void NewNote()
        {
            // A new note carries the logged subject's Id and a payload whose StartDate is the
            // current UTC time.
            TempNote = new NotesLog()
            {
                Ontologiesid = 1711,
                Subjectslogid = Subjectslog.Id,
                Objectslogpayload = new JObject
                {
                    { "StartDate", DateTime.UtcNow }
                }
            };
        }

        internal void EditNote(NotesLog tappedNote)
        {
            _editedNote = tappedNote;
            _editedNotes1 = tappedNote.Notes1;
            _editedNotes2 = tappedNote.Notes2;
            TempNote = tappedNote;
        }

        internal async Task DeleteNote(NotesLog tappedNote)
        {
            if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig() { Message = CynoTix.assets.resources.Languages.do_you_confirm_the_deletion_of_the_note }))
            {
                UserDialogs.Instance.ShowLoading();
                // The deletion result is not checked. The list is reloaded from the server either
                // way, which also hides the loading dialog.
                await tappedNote.DeleteRemote();
                
                await LoadNotes();
            }
        }
    }
}
