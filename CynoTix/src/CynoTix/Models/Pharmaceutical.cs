/*
 * Plain pair of a product name and an integer quantity.
 */
namespace CynoTix.Models
{
    public class Pharmaceutical
    {
        public string Name { get; set; }
        public int Quantity { get; set; }
    }
}
