/*
 * Map control that carries an extra list of CustomPin items.
 */
using System.Collections.Generic;
using Xamarin.Forms.Maps;

namespace BelriTro.ViewComponents
{
    public class CustomMap : Map
    {
        public List<CustomPin> CustomPins { get; set; }
    }
}
