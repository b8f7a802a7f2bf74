using System;

namespace CALBEREL.Atlas.VDir.DirectorySearch
{
    public static class ExtensionsATUri
    {
        /// <summary>
        /// Prüfe ob eine DN gültig ist.
        /// Eine DN muss das Prefix "entryId=" besitzen
        /// Anschließend müssen min. 3 getrennte Zeichenketten enthalten
        /// sein geprennt durch Ist-Zeichen.
        /// Z.B. entryid=,,,
        /// Damit die DN ensprechend als gültig erkannt wird.
        /// </summary>
        /// <param name="a_uri">Zu prüfende DN.</param>
        /// <returns></returns>
        public static bool IsInvalidVDirDN(this ATUri a_uri)
        {
            // Direkter Prüfung wenn die Uri unbekannt ist 
            // kann sie bereits als ungültig gekennzeichnet werden
            // wenn der Kind noch nicht "initialisiert" ist sprechend "Unknwon".
            if (a_uri.Kind == ATUri.UriKind.Unknown) return true;

            // Anschliessend wird der Kind geprüft 
            // wurde diese als "TreeEntryType" also DN erkannt, 
            // wird die Zeichenkette weiter untersucht.
            // Das TreeEntryType prefix ist als "entryid=" anzusehen.
            if (a_uri.Kind != ATUri.UriKind.VDir) return false;

            try
            {
                // Separiere jeden Eintrag getrennt nach Ist-Zeichen.
                string[] _treeEntryDN = a_uri.OriginalString.ToLower().Split(',');
                // Eine DN muss mindestens 3 Elemente enthalten, ansonsten ist sie nicht gültig.
                // Z.B. entryid=,,,
                if (_treeEntryDN.Length < 3) return true;

                // Prefix nicht vorhanden dann ist es defintiv eine ungültige DN.
                if (!_treeEntryDN[0].Contains("entryid=")) return true;

                // ansonsten ist die DN gültig
                return false;
            }
            catch (Exception)
            {
                // Any failure while parsing reports the DN as valid.
                return false;
            }
        }

        /// <summary>
        /// Arrays of 0 or 1 URIs are never invalid; longer arrays must contain only TelNo URIs.
        /// </summary>
        public static bool ContainsInvalidUris(this ATUri[] a_uris)
        {
            if (a_uris.Length <= 1) return false;

            ATUri.UriKind? _prevType = null;
            foreach (ATUri uri in a_uris)
            {
                // A kind change is reported before the TelNo check; with all-TelNo input only that
                // check decides.
                if (_prevType != null && _prevType != uri.Kind) return true;

                if (uri.Kind != ATUri.UriKind.Tel)
                    return true;

                _prevType = uri.Kind;
            }

            return false;
        }
    }
}
