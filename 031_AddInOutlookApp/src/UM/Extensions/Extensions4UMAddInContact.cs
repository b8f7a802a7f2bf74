/*
 * Extension methods on UMAddInContactData.UMAddInContact report which contact fields are filled
 * and turn a contact into display text. The Has... checks test combinations of phone, fax and
 * e-mail fields. The GetAvailable... methods pass each filled field, with its matching
 * UMAddInContactTypes value, to a callback in a fixed order. The two GetText4... methods choose
 * the first usable label from a chain of full name, surname, company and second company. A field
 * counts as missing only when it is null or empty, so whitespace-only values count as filled.
 */
using System;

namespace AddInOutlookApp.UM.Extensions
{
   internal static class Extensions4UMAddInContact
   {
      /// <summary>
      /// True only when the mobile number is empty and at least one of the business, private or two
      /// further numbers is filled. An empty mobile with a private number gives true; an all-empty
      /// contact gives false, as does any contact with a mobile number.
      /// </summary>
      public static bool HasOnlyOptionalPhoneNumber(this UMAddInContactData.UMAddInContact a_contact)
      {
         return string.IsNullOrEmpty(a_contact.XPDB_Rufnummer_Mobil)
                && (string.IsNullOrEmpty(a_contact.XPDB_Rufnummer_Dienst) == false
                    || string.IsNullOrEmpty(a_contact.XPDB_Rufnummer_Privat) == false
                    || string.IsNullOrEmpty(a_contact.XPDB_Rufnummer_Weitere_1) == false
                    || string.IsNullOrEmpty(a_contact.XPDB_Rufnummer_Weitere_2) == false);
      }

      /// <summary>
      /// Same rule for fax: the main fax must be empty, and the private or further fax must be
      /// filled.
      /// </summary>
      public static bool HasOnlyOptionalFaxNumber(this UMAddInContactData.UMAddInContact a_contact)
      {
         return string.IsNullOrEmpty(a_contact.XPDB_Fax)
                && (string.IsNullOrEmpty(a_contact.XPDB_Fax_Privat) == false
                    || string.IsNullOrEmpty(a_contact.XPDB_Fax_Weitere) == false);
      }

      public static bool HasAnyEMail(this UMAddInContactData.UMAddInContact a_contact)
      {
         return string.IsNullOrEmpty(a_contact.XPDB_EMail) == false
                || string.IsNullOrEmpty(a_contact.XPDB_EMail_Privat) == false
                || string.IsNullOrEmpty(a_contact.XPDB_EMail_Weitere) == false;
      }

      /// <summary>
      /// The callback runs once per filled number, in the order business, mobile, private, further
      /// 1, further 2. A contact with only mobile and private numbers yields two calls, mobile
      /// first; an all-empty contact yields none.
      /// </summary>
      public static void GetAvailablePhoneNumbers(this UMAddInContactData.UMAddInContact a_contact, Action<UMAddInContactData.UMAddInContactTypes, string> out_number)
      {
         if (!string.IsNullOrEmpty(a_contact.XPDB_Rufnummer_Dienst))
         {
            out_number(UMAddInContactData.UMAddInContactTypes.XPDB_Rufnummer_Dienst, a_contact.XPDB_Rufnummer_Dienst);
         }

         if (!string.IsNullOrEmpty(a_contact.XPDB_Rufnummer_Mobil))
         {
            out_number(UMAddInContactData.UMAddInContactTypes.XPDB_Rufnummer_Mobil, a_contact.XPDB_Rufnummer_Mobil);
         }

         if (!string.IsNullOrEmpty(a_contact.XPDB_Rufnummer_Privat))
         {
            out_number(UMAddInContactData.UMAddInContactTypes.XPDB_Rufnummer_Privat, a_contact.XPDB_Rufnummer_Privat);
         }

         if (!string.IsNullOrEmpty(a_contact.XPDB_Rufnummer_Weitere_1))
         {
            out_number(UMAddInContactData.UMAddInContactTypes.XPDB_Rufnummer_Weitere_1, a_contact.XPDB_Rufnummer_Weitere_1);
         }

         if (!string.IsNullOrEmpty(a_contact.XPDB_Rufnummer_Weitere_2))
         {
            out_number(UMAddInContactData.UMAddInContactTypes.XPDB_Rufnummer_Weitere_2, a_contact.XPDB_Rufnummer_Weitere_2);
         }
      }

      /// <summary>
      /// The callback order is main fax, private fax, further fax, skipping empty fields.
      /// </summary>
      public static void GetAvailableFaxNumbers(this UMAddInContactData.UMAddInContact a_contact, Action<UMAddInContactData.UMAddInContactTypes, string> out_number)
      {
         if (!string.IsNullOrEmpty(a_contact.XPDB_Fax))
         {
            out_number(UMAddInContactData.UMAddInContactTypes.XPDB_Fax, a_contact.XPDB_Fax);
         }

         if (!string.IsNullOrEmpty(a_contact.XPDB_Fax_Privat))
         {
            out_number(UMAddInContactData.UMAddInContactTypes.XPDB_Fax_Privat, a_contact.XPDB_Fax_Privat);
         }

         if (!string.IsNullOrEmpty(a_contact.XPDB_Fax_Weitere))
         {
            out_number(UMAddInContactData.UMAddInContactTypes.XPDB_Fax_Weitere, a_contact.XPDB_Fax_Weitere);
         }
      }

      /// <summary>
      /// The callback order is main, private, further e-mail, skipping empty fields.
      /// </summary>
      public static void GetAvailableEMails(this UMAddInContactData.UMAddInContact a_contact, Action<UMAddInContactData.UMAddInContactTypes, string> out_mail)
      {
         if (!string.IsNullOrEmpty(a_contact.XPDB_EMail))
         {
            out_mail(UMAddInContactData.UMAddInContactTypes.XPDB_EMail, a_contact.XPDB_EMail);
         }

         if (!string.IsNullOrEmpty(a_contact.XPDB_EMail_Privat))
         {
            out_mail(UMAddInContactData.UMAddInContactTypes.XPDB_EMail_Privat, a_contact.XPDB_EMail_Privat);
         }

         if (!string.IsNullOrEmpty(a_contact.XPDB_EMail_Weitere))
         {
            out_mail(UMAddInContactData.UMAddInContactTypes.XPDB_EMail_Weitere, a_contact.XPDB_EMail_Weitere);
         }
      }
      
      /// <summary>
      /// A first name is only used together with a surname: first name "X" and surname "Y" give "X
      /// Y", while a first name alone falls through to company, then second company, then the
      /// no-name resource caption.
      /// </summary>
      public static string GetText4TreeNode2SelectAdr(this UMAddInContactData.UMAddInContact a_contact)
      {
         // Wenn der Name und der Vorname zusammen als Inhalt vorhanden sind..
         if (string.IsNullOrEmpty(a_contact.XPDB_Name) == false
             && string.IsNullOrEmpty(a_contact.XPDB_Vorname) == false)
         {
            // ..wird der Vorname und der Name angezeigt...
            return a_contact.XPDB_Vorname + " " + a_contact.XPDB_Name;
         }

         // Ansonsten Name, wenn gefüllt...
         if (string.IsNullOrEmpty(a_contact.XPDB_Name) == false)
         {
            return a_contact.XPDB_Name;
         }

         // ..wenn nicht mit der Firma angefangen..
         if (string.IsNullOrEmpty(a_contact.XPDB_Firma) == false)
         {
            return a_contact.XPDB_Firma;
         }

         // .. und mit der zweiten Firma gefüllt
         if (string.IsNullOrEmpty(a_contact.XPDB_Firma_2) == false)
         {
            return a_contact.XPDB_Firma_2;
         }

         // ..(ansonsten Kein Name vorhanden)..
         return ResX.Frm_ResolveContactsMismatch_Trv_Node_NoName_Caption;
      }

      /// <summary>
      /// Same chain as GetText4TreeNode2SelectAdr, but the chosen text is inserted into the
      /// NoNumber caption through string.Format.
      /// </summary>
      public static string GetText4TreeNodeWithoutAnyAddresses(this UMAddInContactData.UMAddInContact a_contact)
      {
         // Wenn der Name und der Vorname zusammen als Inhalt vorhanden sind..
         if (string.IsNullOrEmpty(a_contact.XPDB_Name) == false
             && string.IsNullOrEmpty(a_contact.XPDB_Vorname) == false)
         {
            // ..wird der Vorname und der Name angezeigt...
            return string.Format(
               ResX.Frm_ResolveContactsMismatch_Trv_Node_NoNumber_Caption,
               a_contact.XPDB_Vorname + " " + a_contact.XPDB_Name);
         }

         // ..wird dann Namen alleine angezeigt.
         if (string.IsNullOrEmpty(a_contact.XPDB_Name) == false)
         {
            return string.Format(
               ResX.Frm_ResolveContactsMismatch_Trv_Node_NoNumber_Caption,
               a_contact.XPDB_Name);
         }

         // .. wenn nicht mit der Firma angefangen..
         if (string.IsNullOrEmpty(a_contact.XPDB_Firma) == false)
         {
            return string.Format(
               ResX.Frm_ResolveContactsMismatch_Trv_Node_NoNumber_Caption,
               a_contact.XPDB_Firma);
         }

         // .. und mit der zweiten Firma gefüllt
         if (string.IsNullOrEmpty(a_contact.XPDB_Firma_2) == false)
         {
            return string.Format(
               ResX.Frm_ResolveContactsMismatch_Trv_Node_NoNumber_Caption,
               a_contact.XPDB_Firma_2);
         }

         // ..ansonsten mit der E-Mail-Adresse
         return string.Format(
            ResX.Frm_ResolveContactsMismatch_Trv_Node_NoNumber_Caption,
            a_contact.XPDB_EMail);
      }
   }
}
