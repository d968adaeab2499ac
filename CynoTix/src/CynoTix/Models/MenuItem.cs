/*
 * Internal record of a menu entry's name, key and hint text.
 */
namespace CynoTix.Models
{
    class MenuItem
    {
        public string Name { get; set; }
        public string Key { get; set; }
        public string Hint { get; set; }
    }
}
