/*
 * Plain record of a pharmacy's address parts, opening times, distance text and map position.
 */
namespace CynoTix.Models
{
    public class Pharmacy
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string Postcode { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string OpeningTimes { get; set; }
        public string Distance { get; set; }
        public string Coordinates { get; set; }
        public Xamarin.Forms.Maps.Position Position { get; set; }
        /// <summary>
        /// Built on every read: Postcode "20100", City "Milano" and State "MI" give "20100 Milano
        /// (MI)", and a null part becomes empty text.
        /// </summary>
        public string AddressLine2 { get { return Postcode + " " + City + " (" + State + ")"; } }
    }
}
