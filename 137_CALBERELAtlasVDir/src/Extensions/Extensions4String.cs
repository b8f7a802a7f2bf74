namespace CALBEREL.Atlas.VDir.Extensions
{
    /// <summary>
    /// Datei: Extensions4String.cs
    /// Beschreibung: Sammlung von Extension-Methods für den Typ String.
    /// </summary>
    public static class Extensions4String
    {
        /// <summary>
        /// Kehre die Zeichenkette um.
        /// </summary>
        /// <param name="a_input"></param>
        /// <returns>Umgekehrte Zeichenkette.</returns>
        public static string Reverse(this string a_input)
        {
            // Keine Eingabe erhalten.
            if (string.IsNullOrEmpty(a_input)) return a_input;

            // Die Eingabe in ein CharArray umwandeln.
            var _inputToCharArray = a_input.ToCharArray();

            // Reihenfolge der Elemente im gesamten eindimensionalen Array umkehren.
            System.Array.Reverse(_inputToCharArray);

            // Ein neues umgekehrtes CharArray in einen neuen string casten.
            return new string(_inputToCharArray);
        }

        /// <summary>
        /// Prüft ob der Wert wirklich eine nummer ist
        /// </summary>
        /// <param name="a_input">Wert welcher überprüft wird.</param>
        /// <returns></returns>
        public static bool IsNumeric(this string a_input)
        {
            // Keine Eingabe erhalten.
            if (string.IsNullOrEmpty(a_input)) return false;

            // Accepts only values that fit in a long, so "99999999999999999999" gives false; a
            // leading sign and surrounding whitespace are allowed.
            return long.TryParse(a_input, out _);
        }
    }
}
