/*
 * Plain data holders for nutrition screens: a Meal with a name, calories, an icon and three Food
 * slots, and a Vitamin with a name and a quantity.
 */
namespace CynoTix.ViewModels
{
    public class Meal
    {
        public string Name { get; set; }
        public int Calories { get; set; }

        public Food First { get; set; }
        public Food Second { get; set; }
        public Food Side { get; set; }

        public string Icon { get; set; }
    }
    public class Vitamin
    {
        public string Name { get; set; }
        public int Quantity { get; set; }
    }
}
