/*
 * Holds a pharmacy and a list of pharmaceuticals for the prescription page, with a text filter
 * over names. SetPharmaceuticalListMock fills the list with four fixed entries. GetPharmaceuticals
 * returns either the whole list or the entries whose name contains the search text, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CynoTix.Models;
using CynoTix.Services.AppConfig;
using BelriTro.Models;
using BelriTro.ViewModels;
using Xamarin.Essentials;

namespace CynoTix.ViewModels
{
    class RicettaViewModel : BaseViewModel
    {
        public Pharmacy Pharmacy { get; set; }
        private List<Pharmaceutical> _pharmaceuticals;
        public List<Pharmaceutical> Pharmaceuticals
        {
            get => this._pharmaceuticals;
            set => this.SetProperty(ref this._pharmaceuticals, value);
        }
        /// <summary>
        /// The list is replaced through the property so that bindings see the change.
        /// </summary>
        public void SetPharmaceuticalListMock()
        {
            List<Pharmaceutical> mock = new List<Pharmaceutical> {
                new Pharmaceutical
                {
                    Name = "Tachipirina 500g",
                    Quantity = 2
                },
                new Pharmaceutical
                {
                    Name = "Oki Task",
                    Quantity = 1
                },
                new Pharmaceutical
                {
                    Name = "Moment Act",
                    Quantity = 4
                },
                new Pharmaceutical
                {
                    Name = "Betabioptal",
                    Quantity = 1
                }

            };
            Pharmaceuticals = mock;
        }
        /// <summary>
        /// Null or empty search text returns the stored list itself, not a copy. Otherwise the
        /// Where filter is deferred until the result is enumerated. For example, "tachi" matches
        /// "Tachipirina 500g" because OrdinalIgnoreCase ignores case. Before any list is set, an
        /// empty search returns null and a non-empty one throws.
        /// </summary>
        public IEnumerable<Pharmaceutical> GetPharmaceuticals(string searchText = null)
        {
            if (string.IsNullOrEmpty(searchText))
                return _pharmaceuticals;
            return _pharmaceuticals.Where(p => p.Name.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) != -1);
        }
    }
}
