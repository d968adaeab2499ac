/*
 * Code-behind for the LowRes theme resource dictionary, whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Resources.Themes {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LowRes : ResourceDictionary {
        /// <summary>
        /// Loads the dictionary's entries from its XAML.
        /// </summary>
        public LowRes() {
            InitializeComponent();
        }
    }
}
