/*
 * Carries the data of one resolved contact: entry ID, first name, name, company and five number
 * fields. Every property starts as an empty string, so a fresh instance holds no nulls.
 * No_Name_Or_Company tells whether the contact has any identifying name at all.
 */
using System;

namespace CALBEREL.AddIn.Outlook.Common {
    [Serializable]
    public class ResolvedUMContact {
        public string EntryId { get; set; }
        public string FirstName { get; set; }
        public string Name { get; set; }
        public string Company { get; set; }
        public string CNO1_Dienst { get; set; }
        public string CNO2_Privat { get; set; }
        public string CNO3_Mobil { get; set; }
        public string CNO4_Weitere1 { get; set; }
        public string CNO5_Weitere2 { get; set; }

        /// <summary>
        /// Empty strings instead of nulls let callers compare or concatenate properties without
        /// null checks.
        /// </summary>
        public ResolvedUMContact() {
            this.EntryId = string.Empty;
            this.FirstName = string.Empty;
            this.Name = string.Empty;
            this.Company = string.Empty;
            this.CNO1_Dienst = string.Empty;
            this.CNO2_Privat = string.Empty;
            this.CNO3_Mobil = string.Empty;
            this.CNO4_Weitere1 = string.Empty;
            this.CNO5_Weitere2 = string.Empty;
        }

        /// <summary>
        /// Returns true only when all three fields are null or empty. A contact with only Company
        /// "X" set returns false.
        /// </summary>
        public bool No_Name_Or_Company() {
            return 
                string.IsNullOrEmpty(this.FirstName) &&
                string.IsNullOrEmpty(this.Name) &&
                string.IsNullOrEmpty(this.Company);
        }
    }
}
