// Stand-in for CodiceFiscaleUtility (not served by NuGet here): checks an Italian tax code
// (codice fiscale) by its published rules: 16 characters, the format, and the check character.
using System.Text.RegularExpressions;

namespace CodiceFiscaleUtility
{
    public class CodiceFiscale
    {
        // Digits may be replaced by L..V (omocodia).
        static readonly Regex Format = new Regex("^[A-Z]{6}[0-9LMNPQRSTUV]{2}[ABCDEHLMPRST][0-9LMNPQRSTUV]{2}[A-Z][0-9LMNPQRSTUV]{3}[A-Z]$");

        // Values of A..Z (and of 0..9 as A..J) in odd positions; even positions count 0..25.
        static readonly int[] OddValues = { 1, 0, 5, 7, 9, 13, 15, 17, 19, 21, 2, 4, 18, 20, 11, 3, 6, 8, 12, 14, 16, 10, 22, 25, 24, 23 };

        public CodiceFiscale(string code)
        {
            string cf = code?.Trim().ToUpperInvariant();
            IsValid = cf != null && cf.Length == 16 && Format.IsMatch(cf) && cf[15] == CheckCharacter(cf);
        }

        public bool IsValid { get; }

        static char CheckCharacter(string cf)
        {
            int sum = 0;
            for (int i = 0; i < 15; i++)
            {
                char c = cf[i];
                int index = char.IsDigit(c) ? c - '0' : c - 'A';
                sum += i % 2 == 0 ? OddValues[index] : index; // i even = 1st, 3rd, ... (odd) position
            }
            return (char)('A' + sum % 26);
        }
    }
}
