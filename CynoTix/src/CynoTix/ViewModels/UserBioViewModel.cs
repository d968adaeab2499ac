/*
 * Edits one subject's biometric profile. OnAppearing offers the class choices and loads the
 * current profile, setting its class to "Normale" when it is missing or when reading fails.
 * SaveUserBio writes the profile back into the subject and stores it locally and then remotely.
 * Subjectslog must be set before OnAppearing runs.
 */
using System;
using System.Collections.Generic;
using BelriTro.ViewModels;
using CynoTix.Models;
using IxreLio.Models;

namespace CynoTix.ViewModels
{
    class UserBioViewModel : BaseViewModel
    {
        List<string> _userBioClassList;

        public List<string> UserBioClassList
        {
            get => _userBioClassList;
            set
            {
                _userBioClassList = value;
                OnPropertyChanged("UserBioClassList");
            }
        }

        UserBiometric _currentUserBio;

        public UserBiometric CurrentUserBio
        {
            get => _currentUserBio;
            set
            {
                _currentUserBio = value;
                OnPropertyChanged("CurrentUserBio");
            }
        }

        public Subjectslog Subjectslog { get; internal set; }

        public override void OnAppearing()
        {
            // Copies the class list, so changes here leave UserBioClassType untouched.
            UserBioClassList = new List<string>(UserBiometric.UserBioClassType);
            try
            {
                CurrentUserBio = UserBiometric.UserBio(Subjectslog);
                if (CurrentUserBio.Class == null) CurrentUserBio.Class = "Normale";
            }
            catch
            {
                CurrentUserBio = new UserBiometric() { Class = "Normale" };
            }

        }

        public async System.Threading.Tasks.Task SaveUserBio()
        {
            var userBio = (UserBiometric)_currentUserBio;
            // The profile must be written into the subject before both updates, which then persist
            // it.
            userBio.SaveToUser(Subjectslog);
            await Subjectslog.Update();
            await Subjectslog.UpdateRemote();
        }
    }
}
