/*
 * Declares a view model with only a parameterless constructor and no state or commands. Any
 * behavior it has is inherited from BaseViewModel.
 */
using BelriTro.ViewModels;
using Plugin.Media.Abstractions;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Acr.UserDialogs;
using IxreLio.Models;
using Xamarin.CommunityToolkit.Extensions;

namespace CynoTix.ViewModels
{
    class AnuraViewModel : BaseViewModel
    {
        public AnuraViewModel()
        {
        }
    }
}
