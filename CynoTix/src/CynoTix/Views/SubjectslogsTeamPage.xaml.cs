/*
 * Shows the view model's subject logs as touchable components built in code. A dictionary maps
 * each log Id to its component, so later data changes refresh only the matching views.
 * Property-change notifications drive the page: "Subjectslogs" rebuilds the list, the two
 * last-measures names refresh one or all views, and "NavigateBack" pops the page. A tap opens a
 * MeasuresPage for the log, and a long press asks the view model to show a popup menu for that Id.
 * Every handler casts BindingContext to SubjectslogsTeamViewModel, so it must hold one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Windows.Input;
using IxreLio.Models;
using TelviRo.ViewComponents;
using Acr.UserDialogs;
using CynoTix.ViewModels;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubjectslogsTeamPage : ContentPage
    {
        /// <summary>
        /// Filled only by DrawSubjectsLogs and null until then, so the update methods and
        /// ItemTappedCommand depend on "Subjectslogs" having been drawn first.
        /// </summary>
        Dictionary<string, SubjectsLogMeasuresLogViewComponent> viewItems = null;

        public SubjectslogsTeamPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Hides any loading dialog still showing once the page is visible, then hands control
            // to the view model's own appearing logic.
            UserDialogs.Instance.HideLoading();

            ((SubjectslogsTeamViewModel)BindingContext).OnAppearing();
        }

        private void LstSubjectslogs_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Doing custom selection behavior that will not result in an actual 'item selection', disabling the "flash" default effect.
            (sender as ListView).SelectedItem = null;
        }


        

        private void LstSubjectslogs_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            Navigation.PushAsync(new MeasuresPage((Subjectslog)e.Item));
        }

        private void LstMenu_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }

        private void LstMenu_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Menu entries are string key/value pairs, and only the key is passed to the view
            // model.
            var item = ((KeyValuePair<string, string>)e.Item).Key;
            ((SubjectslogsTeamViewModel)BindingContext).PopupMenuClicked(item);
        }

        private void DrawSubjectsLogs()
        {
             // Both the dictionary and the container's children are rebuilt from scratch, so no
             // old component stays keyed or shown. A duplicate Id in Subjectslogs would make Add
             // throw.
             viewItems = new Dictionary<string, SubjectsLogMeasuresLogViewComponent>();
            stkContainer.Children.Clear();

            foreach (Subjectslog subjectslog in ((SubjectslogsTeamViewModel)BindingContext).Subjectslogs)
            {
                var viewSubjectslog = new SubjectsLogMeasuresLogViewComponent(subjectslog);
                // Tap and long press both get the log's Id as their parameter, and the commands
                // use it to find the component again in viewItems.
                viewSubjectslog.SetValue(Xamarin.CommunityToolkit.Effects.TouchEffect.CommandProperty, ItemTappedCommand);
                viewSubjectslog.SetValue(Xamarin.CommunityToolkit.Effects.TouchEffect.CommandParameterProperty, subjectslog.Id);
                viewSubjectslog.SetValue(Xamarin.CommunityToolkit.Effects.TouchEffect.LongPressCommandProperty, ItemLongTappedCommand);
                viewSubjectslog.SetValue(Xamarin.CommunityToolkit.Effects.TouchEffect.LongPressCommandParameterProperty, subjectslog.Id);
                viewSubjectslog.SetValue(Xamarin.CommunityToolkit.Effects.TouchEffect.NativeAnimationProperty, true);

                stkContainer.Children.Add(viewSubjectslog);
                viewItems.Add(subjectslog.Id, viewSubjectslog);
            }
        }

        public ICommand ItemTappedCommand
        {
            get
            {
                // Each read of the property builds a new Command. Indexing viewItems throws
                // KeyNotFoundException for an Id that was never drawn.
                return new Command<string>((subjectslogId) =>
                {
                    var page = new MeasuresPage(viewItems[subjectslogId].Subjectslog);

                    Navigation.PushAsync(page);
                });
            }
        }

        public ICommand ItemLongTappedCommand
        {
            get
            {
                return new Command<string>((subjectslogId) =>
                {
                    ((SubjectslogsTeamViewModel)BindingContext).ShowPopupMenu(subjectslogId);
                });
            }
        }

        private void UpdateSubjectsLogsViews()
        {
            // Entries whose Id has no drawn component are skipped, so only logs already on screen
            // are updated.
            foreach (SubjectslogWithLastMeasures subjectslog in ((SubjectslogsTeamViewModel)BindingContext).SubjectslogsWithLastMeasures)
            {
                if(viewItems.ContainsKey(subjectslog.Subjectslog.Id))
                {
                    viewItems[subjectslog.Subjectslog.Id].UpdateData(subjectslog);
                }
            }
        }

        private void UpdateSubjectsLogView()
        {
            // Updates the one log the view model just reported, using the same Id lookup as the
            // bulk update.
            var subjectslog = ((SubjectslogsTeamViewModel)BindingContext).SubjectlogWithLastMeasures;

            if (viewItems.ContainsKey(subjectslog.Subjectslog.Id))
            {
                viewItems[subjectslog.Subjectslog.Id].UpdateData(subjectslog);
            }
        }

       



        

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new MeasuresPage(((SubjectsLogMeasuresLogViewComponent)sender).Subjectslog));
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each branch matches one exact property name. "NavigateClosePopup" is matched but
            // does nothing, and any other name is ignored.
            if (e.PropertyName.Equals("NavigateBack"))
            {
                Navigation.PopAsync();
            }
            else if (e.PropertyName.Equals("SubjectlogWithLastMeasures"))
            {
                UpdateSubjectsLogView();
            }
            else if (e.PropertyName.Equals("SubjectslogsWithLastMeasures"))
            {
                UpdateSubjectsLogsViews();
            }
            else if (e.PropertyName.Equals("Subjectslogs"))
            {
                DrawSubjectsLogs();
            }
            else if (e.PropertyName.Equals("NavigateClosePopup"))
            {
            }

        }
    }
}
