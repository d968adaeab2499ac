/*
 * Keeps a fixed catalog of dishes with nutrient figures, vitamins and image paths, grouped by
 * course and also held in one combined list. FoodsViewModel walks the combined list and downloads
 * each missing image into the app's external folder, publishing progress and checking a cancel
 * flag as it goes. It then publishes a fixed set of meals built from catalog entries.
 * FoodViewModel holds one meal under edit with fixed course names, sets error strings from its
 * checks, and signals the view to close through a named property-change notification.
 */
using System;
using CynoTix.Models;
using BelriTro.ViewModels;
using Xamarin.Essentials;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using CynoTix.Views;
using BelriTro.Helpers;
using System.IO;
using CynoTix.assets.resources;
using Acr.UserDialogs;
using IxreLio;
using IxreLio.Models;
using Newtonsoft.Json;
using BelriTro.Services.Cloud;
using Plugin.Media.Abstractions;
using Plugin.Media;
using System.Linq;
using System.Drawing;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Maps;
using Syncfusion.SfSchedule.XForms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ProgressBar;
using Xamarin.CommunityToolkit.ObjectModel;
using BelriTro.Models;

namespace CynoTix.ViewModels
{
    /// <summary>
    /// Each static entry is one shared instance. The same object sits in its course list and in
    /// foods, and the meals built in FoodsViewModel reference these objects, so setting a property
    /// on one changes it everywhere.
    /// </summary>
    public class Food
    {
        /// <summary>
        /// Image is a path relative to the app's external folder; UpdateMeals appends it to
        /// Globals.ExternalAppFolder for the local copy and to a base address for the download.
        /// Vitamin quantities are shown in mg by VitaminsText.
        /// </summary>
        public static readonly Food f_insalata = new Food { Calories = 30, Carbohydrates = 10, Fat = 0, Proteins = 10, Vitamins = new Vitamin[] { new Vitamin { Name = "A", Quantity = 5 }, new Vitamin { Name = "B", Quantity = 1 }, new Vitamin { Name = "C", Quantity = 3 }, new Vitamin { Name = "D", Quantity = 2 } }, Name = "Insalata di avocado", Image = "foods/f_01.jpg" };
        public static readonly Food f_couscous = new Food { Calories = 200, Carbohydrates = 150, Fat = 50, Proteins = 20, Vitamins = new Vitamin[] { new Vitamin { Name = "A", Quantity = 6 }, new Vitamin { Name = "D", Quantity = 8 } }, Name = "Cous cous", Image = "foods/f_02.jpg" };
        public static readonly Food f_pesto = new Food { Calories = 250, Carbohydrates = 200, Fat = 80, Proteins = 15, Vitamins = new Vitamin[] { new Vitamin { Name = "A", Quantity = 6 } }, Name = "Insalata al pesto", Image = "foods/f_03.jpg" };
        public static readonly Food f_zuppa = new Food { Calories = 100, Carbohydrates = 160, Fat = 10, Proteins = 25, Vitamins = new Vitamin[] { new Vitamin { Name = "A", Quantity = 2 }, new Vitamin { Name = "B", Quantity = 4 }, new Vitamin { Name = "C", Quantity = 6 } }, Name = "Minestra di carciofi", Image = "foods/f_04.jpg" };
        public static readonly Food f_lasagne = new Food { Calories = 500, Carbohydrates = 200, Fat = 120, Proteins = 50, Vitamins = new Vitamin[] { new Vitamin { Name = "E", Quantity = 5 } }, Name = "Lasagne", Image = "foods/f_06.jpg" };
        public static readonly Food f_minestrone = new Food { Calories = 60, Carbohydrates = 30, Fat = 10, Proteins = 16, Vitamins = new Vitamin[] { new Vitamin { Name = "A", Quantity = 5 }, new Vitamin { Name = "B", Quantity = 5 }, new Vitamin { Name = "C", Quantity = 7 }, new Vitamin { Name = "D", Quantity = 9 } }, Name = "Minestrone di verdure", Image = "foods/f_08.jpg" };
        public static readonly Food f_panini = new Food { Calories = 150, Carbohydrates = 40, Fat = 10, Proteins = 10, Vitamins = new Vitamin[] { }, Name = "Panini all'uovo e pancetta", Image = "foods/f_10.jpg" };
        public static readonly Food f_pasta = new Food { Calories = 200, Carbohydrates = 100, Fat = 20, Proteins = 10, Vitamins = new Vitamin[] { new Vitamin { Name = "A", Quantity = 5 }, new Vitamin { Name = "C", Quantity = 8 } }, Name = "Pasta con sugo", Image = "foods/f_11.jpg" };
        public static readonly Food s_pizza = new Food { Calories = 230, Carbohydrates = 140, Fat = 100, Proteins = 35, Vitamins = new Vitamin[] { new Vitamin { Name = "B", Quantity = 10 } }, Name = "Pizza", Image = "foods/s_00.jpg" };
        public static readonly Food s_burrito = new Food { Calories = 300, Carbohydrates = 160, Fat = 160, Proteins = 10, Vitamins = new Vitamin[] { new Vitamin { Name = "A", Quantity = 5 }, new Vitamin { Name = "B", Quantity = 8 } }, Name = "Burrito", Image = "foods/s_01.jpg" };
        public static readonly Food s_tortasalata = new Food { Calories = 160, Carbohydrates = 80, Fat = 10, Proteins = 25, Vitamins = new Vitamin[] { new Vitamin { Name = "E", Quantity = 5 } }, Name = "Torta salata", Image = "foods/s_02.jpg" };
        public static readonly Food s_spezzatino = new Food { Calories = 400, Carbohydrates = 300, Fat = 200, Proteins = 120, Vitamins = new Vitamin[] { }, Name = "Spezzatino di carne", Image = "foods/s_03.jpg" };
        /// <summary>
        /// Shares its Image path with s_spezzatino, so the download loop fetches that file once and
        /// finds it already present on the second visit.
        /// </summary>
        public static readonly Food s_polpette = new Food { Calories = 250, Carbohydrates = 200, Fat = 185, Proteins = 65, Vitamins = new Vitamin[] { new Vitamin { Name = "C", Quantity = 8 } }, Name = "Polpette di carne", Image = "foods/s_03.jpg" };
        public static readonly Food s_pasticcio = new Food { Calories = 250, Carbohydrates = 200, Fat = 45, Proteins = 30, Vitamins = new Vitamin[] { }, Name = "Pasticcio di uova e broccoli", Image = "foods/s_05.jpg" };
        public static readonly Food d_carciofi = new Food { Calories = 50, Carbohydrates = 20, Fat = 0, Proteins = 10, Vitamins = new Vitamin[] { new Vitamin { Name = "A", Quantity = 5 }, new Vitamin { Name = "B", Quantity = 2 }, new Vitamin { Name = "C", Quantity = 3 } }, Name = "Carciofi", Image = "foods/d_02.jpg" };
        public static readonly Food d_broccoli = new Food{ Calories = 20, Carbohydrates = 10, Fat = 0, Proteins = 10, Vitamins = new Vitamin[] { new Vitamin { Name = "A", Quantity = 2 }, new Vitamin { Name = "B", Quantity = 5 }, new Vitamin { Name = "C", Quantity = 3 }, new Vitamin { Name = "D", Quantity = 7 } }, Name = "Broccoli", Image = "foods/d_03.jpg" };
        /// <summary>
        /// FirstFoods, SecondFoods and SideFoods split the catalog by course into 8, 6 and 2
        /// entries.
        /// </summary>
        public static readonly List<Food> FirstFoods   = new List<Food> { f_insalata, f_couscous, f_pesto, f_zuppa, f_lasagne, f_minestrone, f_panini, f_pasta };
        public static readonly List<Food> SecondFoods  = new List<Food> { s_pizza, s_burrito, s_tortasalata, s_spezzatino, s_polpette, s_pasticcio };
        public static readonly List<Food> SideFoods    = new List<Food> { d_carciofi, d_broccoli };
        /// <summary>
        /// Lists all 16 entries in the same order. UpdateMeals walks this list and uses its Count
        /// as the progress denominator, so an entry added only to a course list gets no image
        /// download.
        /// </summary>
        public static readonly List<Food> foods        = new List<Food> { f_insalata, f_couscous, f_pesto, f_zuppa, f_lasagne, f_minestrone, f_panini, f_pasta, s_pizza, s_burrito, s_tortasalata, s_spezzatino, s_polpette, s_pasticcio, d_carciofi, d_broccoli };

        public string Name { get; set; }
        public int Calories { get; set; }
        public int Proteins { get; set; }
        public int Carbohydrates { get; set; }
        public int Fat { get; set; }
        public Vitamin[] Vitamins { get; set; }
        /// <summary>
        /// Formats each vitamin as its name, its quantity and " mg", joined by commas; for
        /// f_couscous this yields "A: 6 mg, D: 8 mg". A null or empty array gives an empty string,
        /// as for f_panini.
        /// </summary>
        public string VitaminsText
        {
            get
            {
                if (Vitamins == null || Vitamins.Length == 0)
                    return "";
                string[] res = new string[Vitamins.Length];
                for (int t = 0; t < Vitamins.Length; t++)
                    res[t] = Vitamins[t].Name + ": " + Vitamins[t].Quantity.ToString() + " mg";
                return string.Join(", ", res);
            }
        }
        public string Image { get; set; }
    }

    /// <summary>
    /// If any image is missing, the constructor returns at the first download's await, so Title is
    /// set while the rest is still being fetched. Meals stays null until the loop ends. When all
    /// images are present, everything finishes before the constructor returns.
    /// </summary>
    public class FoodsViewModel : BaseViewModel
    {
        public FoodsViewModel()
        {
            UpdateMeals();
            Title = Globals.AppConfig.Services["foods"].Name1;
        }

        /// <summary>
        /// Downloads each missing food image, then publishes the fixed meal list. Cancellation, a
        /// failure and normal completion all end the same way: Downloading goes false and Meals is
        /// assigned.
        /// </summary>
        public async Task UpdateMeals()
        {
            try
            {
                DirectoryHelper.CreatePublicDirectory("foods");
                double count = 1;
                foreach (Food f in Food.foods)
                {
                    // The flag is checked once per food, so UndoDownloadCommand cannot interrupt a
                    // transfer already being awaited; the loop stops before the next one. Nothing
                    // in this class clears the flag.
                    if (_undoDownload) break;
                    string localFolder = Globals.ExternalAppFolder + "/" + f.Image;
                    // count is a double so the division is not truncated, and it is the 1-based
                    // position of the food being handled. With 16 foods the first pass gives
                    // 1/16*100 = 6.25, shown as 6, with the text "1/16". The last pass shows 100
                    // before its download finishes.
                    DownloadingProgress = (int)(count / Food.foods.Count * 100.0);
                    DownloadingProgressText = count + "/" + Food.foods.Count;
                    // Existing files are skipped, so a later run fetches only the missing images.
                    // Downloading turns true only when at least one transfer starts.
                    if (!File.Exists(localFolder))
                    {
                        Downloading = true;
                        await CloudController.DownloadFileAsync("http://repos.example/" + f.Image, localFolder);
                    }
                    count++;
                }
            }
            catch (Exception exception)
            {
                // A failed download or directory creation ends the whole loop here, and the
                // remaining images are not tried in this call.
                Globals.ManageException(exception);
            }
            Downloading = false;
            // Built after the loop whatever its outcome, so the list appears even when images are
            // missing. The Calories figures are literals and are not summed from the component
            // foods.
            Meals = new List<Meal>
            {
                new Meal { Name = "Pasto etnico 1", Calories = 500, First = Food.f_couscous, Second = Food.s_tortasalata, Side = Food.d_carciofi },
                new Meal { Name = "Pasto nostrano 1", Calories = 600, First = Food.f_lasagne, Second = Food.s_polpette, Side = Food.d_carciofi },
                new Meal { Name = "Pasto vegetale 1", Calories = 700, First = Food.f_zuppa, Second = Food.s_spezzatino, Side = Food.d_broccoli },
                new Meal { Name = "Pasto nostrano 2", Calories = 500, First = Food.f_minestrone, Second = Food.s_pizza, Side = Food.d_broccoli },
            };
        }

        private List<Meal> _meals;
        public List<Meal> Meals { get { return _meals; } set { SetProperty(ref _meals, value); } }

        private Meal _meal;
        public Meal Meal { get { return _meal; } set { SetProperty(ref _meal, value); } }

        private bool _downloading;
        public bool Downloading { get { return _downloading; } set { SetProperty(ref _downloading, value); } }

        private int _downloadingProgress;
        public int DownloadingProgress { get { return _downloadingProgress; } set { SetProperty(ref _downloadingProgress, value); } }

        private string _downloadingProgressText;
        public string DownloadingProgressText { get { return _downloadingProgressText; } set { SetProperty(ref _downloadingProgressText, value); } }

        /// <summary>
        /// The expression body builds a new Command on every read of the property. Executing it
        /// replaces Meal with a fresh, empty Meal.
        /// </summary>
        public ICommand NewMealCommand => new Command(() => { Meal = new Meal(); });
        private bool _undoDownload;
        /// <summary>
        /// Only raises the flag that the UpdateMeals loop reads at the start of each food.
        /// </summary>
        public ICommand UndoDownloadCommand => new Command(() => { _undoDownload = true; });
    }

    /// <summary>
    /// Holds one meal being edited together with its course choices. MealTypes is fixed at
    /// construction to three course names. Each error property holds "empty" after a failed check
    /// and null once the check passes.
    /// </summary>
    public class FoodViewModel : BaseViewModel
    {
        private Meal _meal;
        public Meal Meal { get { return _meal; } set { SetProperty(ref _meal, value); } }

        private List<Food> _firstFoods;
        public List<Food> FirstFoods { get { return _firstFoods; } set { SetProperty(ref _firstFoods, value); } }

        private List<Food> _secondFoods;
        public List<Food> SecondFoods { get { return _secondFoods; } set { SetProperty(ref _secondFoods, value); } }

        private List<Food> _sideFoods;
        public List<Food> SideFoods { get { return _sideFoods; } set { SetProperty(ref _sideFoods, value); } }

        private List<string> _mealTypes;
        public List<string> MealTypes { get { return _mealTypes; } set { SetProperty(ref _mealTypes, value); } }

        private string _selectedMealType;
        public string SelectedMealType { get { return _selectedMealType; } set { SetProperty(ref _selectedMealType, value); } }

        public string _nameError;
        public string NameError { get { return _nameError; } set { SetProperty(ref _nameError, value); } }

        public string _mealTypeError;
        public string MealTypeError { get { return _mealTypeError; } set { SetProperty(ref _mealTypeError, value); } }

        public string _foodsError;
        public string FoodsError { get { return _foodsError; } set { SetProperty(ref _foodsError, value); } }

        public FoodViewModel()
        {
            MealTypes = new List<string> { "Primo", "Secondo", "Contorno" };
        }

        /// <summary>
        /// Reads Meal.Name, so Meal must be set before validating or the access throws.
        /// </summary>
        private bool ValidateName()
        {
            if (string.IsNullOrEmpty(Meal.Name))
            {
                NameError = "empty";
                return false;
            }
            NameError = null;
            return true;
        }

        private bool ValidateMealType()
        {
            if (SelectedMealType == null)
            {
                MealTypeError = "empty";
                return false;
            }
            MealTypeError = null;
            return true;
        }

        private bool ValidateFoods()
        {
            return true;
        }

        private async Task SaveDocumentsLog()
        {
            // The non-short-circuiting | runs all three checks even after one fails, so every
            // error property is refreshed in one pass. The close signal is raised only when all
            // three pass.
            if (!ValidateName() | !ValidateMealType() | !ValidateFoods())
                return;
            // Raises a change notification named NavigateClosePopup. No property of that name is
            // declared in this class, so the name acts as a signal to whatever listens for it.
            OnPropertyChanged("NavigateClosePopup");
        }

        /// <summary>
        /// Raises the same signal with no validation, so closing never depends on the error state.
        /// </summary>
        public ICommand CloseMealPopupCommand => new Command(() => { OnPropertyChanged("NavigateClosePopup"); });
    }
}
