/*
 * Empty model class with only a parameterless constructor.
 */
using IxreLio.Models;
using Newtonsoft.Json.Linq;

namespace IxreLio.Models
{
    public class SubjectslogBio
    {
        public SubjectslogBio()
        {
        }
    }
}
