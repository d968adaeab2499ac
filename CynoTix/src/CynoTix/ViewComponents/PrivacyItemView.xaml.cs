using CynoTix.Models;
using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.ViewComponents
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PrivacyItemView : ContentView
	{
        #region Variables

        /// <summary>
        /// Item de confidentialité
        /// </summary>
        public PrivacyItem PrivacyItem;

        #endregion

        #region Constructeur

        /// <summary>
        /// Constructeur propriétaire
        /// </summary>
        /// <param name="privacyItem">Item de confidentialité</param>
        public PrivacyItemView(PrivacyItem privacyItem)
		{
            // Assignation de l'item
            this.PrivacyItem = privacyItem;

            // Construction de l'interface
            InitializeComponent ();

		    // Initialisation de la valeur du choix
            this.swtItemValue.IsToggled = privacyItem.Value;

            // initialisation du Label
            this.lblItemLabel.Text = privacyItem.Label;

            // si obligatoire
            if (privacyItem.Mandatory)
                // on met le texte en rouge
                this.lblItemLabel.SetDynamicResource(Label.TextColorProperty, "DangerColor");

            // Si on a des liens
            if (privacyItem.Links != null)
            {
                // Parcours des liens
                foreach (Models.PrivacyLink link in privacyItem.Links)
                {
                    // création du Label de lien
                    Label lblLink = new Label
                    {
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                        Text = link.Label,
                        TextDecorations = TextDecorations.Underline,
                    };
                    // Links take the theme's info colour and are added after the switch row, so
                    // each link appears on its own line beneath the consent text.
                    lblLink.SetDynamicResource(Label.TextColorProperty, "InfoColor");

                    // Création du geste de lien
                    TapGestureRecognizer labelClick = new TapGestureRecognizer()
                    {
                        CommandParameter = link.Url,
                        Command = PrivacyClickCommand
                    };

                    // The handler is empty; opening the link is done only by the command, which
                    // receives the link URL as its parameter.
                    labelClick.Tapped += TapGesture_Tapped;
                    
                    // ajout au geste au Label
                    lblLink.GestureRecognizers.Add(labelClick);

                    // ajout du Label dans le StackLayout
                    this.stkContainer.Children.Add(lblLink);
                }
            }
        }

        #endregion
        #region Gestion du clic

        /// <summary>
        /// Each read builds a new command, so every link's gesture holds its own instance; the URL
        /// must be an absolute address or the Uri constructor throws when the link is tapped.
        /// </summary>
        public ICommand PrivacyClickCommand
        {
            // The task returned by Launcher.OpenAsync is not awaited, so a failure to open the
            // browser is not observed here.
            get => new Command<string>((url) => Launcher.OpenAsync(new Uri(url)));
        }

        /// <summary>
        /// Kept attached to every link gesture but does nothing on tap.
        /// </summary>
        private void TapGesture_Tapped(object sender, EventArgs e)
        {
        }

        #endregion
        #region Evènements de controles

        /// <summary>
        /// Evènement lancé quand on modifie l'état de la sélection
        /// </summary>
        /// <param name="sender">Objet à l'origine de l'évènement</param>
        /// <param name="e">Arguments liés à l'évènement</param>
        private void swtItemValue_Toggled(object sender, ToggledEventArgs e)
        {
            // Application du nouvel état de l'item
            this.PrivacyItem.Value = this.swtItemValue.IsToggled;
        }
        #endregion
    }
}
