using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.ViewComponents
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PollSectionView : ContentView
	{
        #region Variables

        /// <summary>
        /// Variable qui contient le bloc de la scéance de questionnaire
        /// </summary>
        private Models.IxreLio.PollSectionsLog _pollSection;

		/// <summary>
		/// Collection des boutons radios pour la sélection
		/// </summary>
		private System.Collections.Generic.List<FARadioButton> _radioButtons = new System.Collections.Generic.List<FARadioButton>();

        #endregion

        #region Constructeur

        /// <summary>
        /// Constructeur propriétaire
        /// </summary>
        /// <param name="pollSection">Bloc de la scéance de questionnaire</param>
        public PollSectionView(Models.IxreLio.PollSectionsLog pollSection)
		{
            // Assignation de la section
            this._pollSection = pollSection;

            // Construction de l'interface
            InitializeComponent();

            // Création du titre
            Label lblTitle = new Label
            {
                Text = this._pollSection.Title,
                FontSize = 18
            };
            // The title colour follows the theme resource, so a theme change at runtime recolours
            // it without rebuilding the view.
            lblTitle.SetDynamicResource(Label.TextColorProperty, "ServiceColor_medic_passport");
            this.stkContainer.Children.Add(lblTitle);

            // si la description n'est pas vide
            if (!String.IsNullOrEmpty(this._pollSection.Description))
            {
                // Création de la description
                Label lblDescription = new Label
                {
                    Text = this._pollSection.Description,
                    FontSize = 18
                };
                // Only added when the section has a non-empty description, so a section without
                // one shows the title directly above its items.
                lblDescription.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
                this.stkContainer.Children.Add(lblDescription);
            }

            // si on a la possibilité de sélectionner plusieurs entrées
            if (this._pollSection.Multiple)
            {
                // Parcours des éléments de la section
                foreach (Models.IxreLio.PollSectionItem item in this._pollSection.Items)
                {
                    // Création d'un Stack
                    StackLayout stkLayout = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal
                    };

                    // Création d'une case à cocher
                    CheckBox chkBox = new CheckBox
                    {
                        VerticalOptions = LayoutOptions.Center
                    };

                    // Création d'un Label
                    Label lblItem = new Label
                    {
                        Text = item.Title,
                        FontSize = 16,
                        VerticalOptions = LayoutOptions.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                    };
                    // Same theme resource as the section description, so items and descriptions
                    // recolour together.
                    lblItem.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");

                    // Ajout du Label et du CheckBox dans le StackLayout
                    stkLayout.Children.Add(chkBox);
                    // The check box is added before the label so it sits on the left of the item
                    // text in the horizontal row.
                    stkLayout.Children.Add(lblItem);

                    // Ajout du element dans le StackLayout
                    this.stkContainer.Children.Add(stkLayout);

                    // si la description n'est pas vide
                    if (!String.IsNullOrEmpty(item.Description))
                    {
                        // Création de la description
                        Label lblDescription = new Label
                        {
                            Text = item.Description,
                            FontSize = 16
                        };
                        // Each item's description is added to the outer container, not the item
                        // row, so it wraps on its own line below the check box and text.
                        lblDescription.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
                        this.stkContainer.Children.Add(lblDescription);
                    }
                }
            }
            else
            {
                // une seul sélection possible donc utilisation de boutons radio

                // Récupération de la couleur secondaire de texte
                Color colorSecondary = BelriTro.Helpers.DataFunctions.TryGetColor("SecondaryTextColor", Color.LightGray);

                // Récupération de la couleur primaire de service
                Color colorPrimary = BelriTro.Helpers.DataFunctions.TryGetColor("ServiceColor_medic_passport", Color.Accent);

                // parcours des éléments de la section
                foreach (Models.IxreLio.PollSectionItem item in this._pollSection.Items)
                {
                    // création du bouton radio
                    FARadioButton btnRadio = new FARadioButton(item.Title, 16, colorSecondary, colorPrimary, Color.Accent, $"{this._pollSection.Section}");
                    // The group name is the section identifier, so every radio button built for
                    // this section shares one group and the handler below treats them as mutually
                    // exclusive.
                    btnRadio.BackgroundColor = Color.Transparent;
                    // Every radio button reports its property changes here; the handler only
                    // reacts to the "checked" property name and ignores all others.
                    btnRadio.PropertyChanged += this.RdbItem_PropertyChanged;
                    // The list keeps every radio button of this view so the handler can clear the
                    // others when one is checked; check boxes are never added, so multiple-choice
                    // sections keep independent ticks.
                    this._radioButtons.Add(btnRadio);

                    // Ajout du bouton à Container
                    this.stkContainer.Children.Add(btnRadio);

                    // si la description n'est pas vide
                    if (!String.IsNullOrEmpty(item.Description))
                    {
                        // Création de la description
                        Label lblDescription = new Label
                        {
                            Text = item.Description,
                            FontSize = 16
                        };
                        // As with check boxes, the description goes in the container right after
                        // its button, so the item order matches the data order.
                        lblDescription.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
                        // A view built from a section with no items shows only its title and
                        // optional description.
                        this.stkContainer.Children.Add(lblDescription);
                    }
                }
            }
        }

        /// <summary>
        /// Evènement lancé lorsqu'une propriété est changée
        /// </summary>
        /// <param name="sender">Objet à l'origine de l'évènement</param>
        /// <param name="e">Arguments liés à l'évènement</param>
        private void RdbItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // si le propriété n'est pas checked
            if (e.PropertyName != "checked")
                // sortie
                return;

            // Récupération du bouton radio de l'évènement
            FARadioButton btnCurrent = (FARadioButton)sender;

            // Parcours des boutons radio
            foreach (FARadioButton btnRadio in this._radioButtons)
            {
                // si le bouton radio est dans le même groupe que le bouton de l'event
                // et que le bouton actuel et différent du bouton de l'event
                if (btnRadio.Group == btnCurrent.Group && (object)btnRadio != (object)btnCurrent)
                    // on décoche le bouton
                    btnRadio.SetChecked(false);
            }
        }

        #endregion
    }
}
