namespace AddInOutlookApp.UM {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ResX {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResX() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AddInOutlookApp.UM.ResX", typeof(ResX).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string CntMenu_SelectSource_MenuItem_OL {
            get {
                return ResourceManager.GetString("CntMenu_SelectSource_MenuItem_OL", resourceCulture);
            }
        }
        
        internal static string CntMenu_SelectSource_MenuItem_XPhone {
            get {
                return ResourceManager.GetString("CntMenu_SelectSource_MenuItem_XPhone", resourceCulture);
            }
        }
        
        internal static string Frm_Btn_Cancel {
            get {
                return ResourceManager.GetString("Frm_Btn_Cancel", resourceCulture);
            }
        }
        
        internal static string Frm_Btn_OK {
            get {
                return ResourceManager.GetString("Frm_Btn_OK", resourceCulture);
            }
        }
        
        internal static string Frm_ResolveContactsMismatch_Titel_FAX {
            get {
                return ResourceManager.GetString("Frm_ResolveContactsMismatch_Titel_FAX", resourceCulture);
            }
        }
        
        internal static string Frm_ResolveContactsMismatch_Titel_SMS {
            get {
                return ResourceManager.GetString("Frm_ResolveContactsMismatch_Titel_SMS", resourceCulture);
            }
        }
        
        internal static string Frm_ResolveContactsMismatch_Trv_Node_NoName_Caption {
            get {
                return ResourceManager.GetString("Frm_ResolveContactsMismatch_Trv_Node_NoName_Caption", resourceCulture);
            }
        }
        
        internal static string Frm_ResolveContactsMismatch_Trv_Node_NoNumber_Caption {
            get {
                return ResourceManager.GetString("Frm_ResolveContactsMismatch_Trv_Node_NoNumber_Caption", resourceCulture);
            }
        }
        
        internal static string Frm_ResolveContactsMismatch_Trv_RootNode_Caption {
            get {
                return ResourceManager.GetString("Frm_ResolveContactsMismatch_Trv_RootNode_Caption", resourceCulture);
            }
        }
        
        internal static string Frm_ResolveContactsMismatch_XPDB_EMail {
            get {
                return ResourceManager.GetString("Frm_ResolveContactsMismatch_XPDB_EMail", resourceCulture);
            }
        }
        
        internal static string Frm_ResolveContactsMismatch_XPDB_EMail_Privat {
            get {
                return ResourceManager.GetString("Frm_ResolveContactsMismatch_XPDB_EMail_Privat", resourceCulture);
            }
        }
        
        internal static string Frm_ResolveContactsMismatch_XPDB_EMail_Weitere {
            get {
                return ResourceManager.GetString("Frm_ResolveContactsMismatch_XPDB_EMail_Weitere", resourceCulture);
            }
        }
        
        internal static string Frm_ResolveContactsMismatch_XPDB_Fax {
            get {
                return ResourceManager.GetString("Frm_ResolveContactsMismatch_XPDB_Fax", resourceCulture);
            }
        }
        
        internal static string Frm_ResolveContactsMismatch_XPDB_Fax_Privat {
            get {
                return ResourceManager.GetString("Frm_ResolveContactsMismatch_XPDB_Fax_Privat", resourceCulture);
            }
        }
        
        internal static string Frm_ResolveContactsMismatch_XPDB_Fax_Weitere {
            get {
                return ResourceManager.GetString("Frm_ResolveContactsMismatch_XPDB_Fax_Weitere", resourceCulture);
            }
        }
        
        internal static string Frm_ResolveContactsMismatch_XPDB_Rufnummer_Dienst {
            get {
                return ResourceManager.GetString("Frm_ResolveContactsMismatch_XPDB_Rufnummer_Dienst", resourceCulture);
            }
        }
        
        internal static string Frm_ResolveContactsMismatch_XPDB_Rufnummer_Mobil {
            get {
                return ResourceManager.GetString("Frm_ResolveContactsMismatch_XPDB_Rufnummer_Mobil", resourceCulture);
            }
        }
        
        internal static string Frm_ResolveContactsMismatch_XPDB_Rufnummer_Privat {
            get {
                return ResourceManager.GetString("Frm_ResolveContactsMismatch_XPDB_Rufnummer_Privat", resourceCulture);
            }
        }
        
        internal static string Frm_ResolveContactsMismatch_XPDB_Rufnummer_Weitere_1 {
            get {
                return ResourceManager.GetString("Frm_ResolveContactsMismatch_XPDB_Rufnummer_Weitere_1", resourceCulture);
            }
        }
        
        internal static string Frm_ResolveContactsMismatch_XPDB_Rufnummer_Weitere_2 {
            get {
                return ResourceManager.GetString("Frm_ResolveContactsMismatch_XPDB_Rufnummer_Weitere_2", resourceCulture);
            }
        }
        
        internal static string Frm_ResolveContactsMismatch_bntOK {
            get {
                return ResourceManager.GetString("Frm_ResolveContactsMismatch_bntOK", resourceCulture);
            }
        }
        
        internal static string Frm_ResolveContactsMismatch_lblInfo_FAX {
            get {
                return ResourceManager.GetString("Frm_ResolveContactsMismatch_lblInfo_FAX", resourceCulture);
            }
        }
        
        internal static string Frm_ResolveContactsMismatch_lblInfo_SMS {
            get {
                return ResourceManager.GetString("Frm_ResolveContactsMismatch_lblInfo_SMS", resourceCulture);
            }
        }
        
        internal static string Frm_SelectNumber_Caption {
            get {
                return ResourceManager.GetString("Frm_SelectNumber_Caption", resourceCulture);
            }
        }
        
        internal static string Frm_SelectNumber_Lbl_Description {
            get {
                return ResourceManager.GetString("Frm_SelectNumber_Lbl_Description", resourceCulture);
            }
        }
        
        internal static string Frm_SelectNumber_MsgBox_Info {
            get {
                return ResourceManager.GetString("Frm_SelectNumber_MsgBox_Info", resourceCulture);
            }
        }
        
        internal static string MsgBox_Caption_XPhoneUM {
            get {
                return ResourceManager.GetString("MsgBox_Caption_XPhoneUM", resourceCulture);
            }
        }
        
        internal static string MsgBox_Info_FaxCoverPage_and_Attachment_required {
            get {
                return ResourceManager.GetString("MsgBox_Info_FaxCoverPage_and_Attachment_required", resourceCulture);
            }
        }
        
        internal static string MsgBox_Question_SaveChanges {
            get {
                return ResourceManager.GetString("MsgBox_Question_SaveChanges", resourceCulture);
            }
        }
        
        internal static string Rbn_Btn_Create_FAX {
            get {
                return ResourceManager.GetString("Rbn_Btn_Create_FAX", resourceCulture);
            }
        }
        
        internal static string Rbn_Btn_Create_SMS {
            get {
                return ResourceManager.GetString("Rbn_Btn_Create_SMS", resourceCulture);
            }
        }
        
        internal static string Rbn_Btn_Neue_SMS {
            get {
                return ResourceManager.GetString("Rbn_Btn_Neue_SMS", resourceCulture);
            }
        }
        
        internal static string Rbn_Btn_Neue_SMS_ScreenTip {
            get {
                return ResourceManager.GetString("Rbn_Btn_Neue_SMS_ScreenTip", resourceCulture);
            }
        }
        
        internal static string Rbn_Btn_Neue_SMS_SuperTip {
            get {
                return ResourceManager.GetString("Rbn_Btn_Neue_SMS_SuperTip", resourceCulture);
            }
        }
        
        internal static string Rbn_Btn_Neues_FAX {
            get {
                return ResourceManager.GetString("Rbn_Btn_Neues_FAX", resourceCulture);
            }
        }
        
        internal static string Rbn_Btn_Neues_FAX_ScreenTip {
            get {
                return ResourceManager.GetString("Rbn_Btn_Neues_FAX_ScreenTip", resourceCulture);
            }
        }
        
        internal static string Rbn_Btn_Neues_FAX_SuperTip {
            get {
                return ResourceManager.GetString("Rbn_Btn_Neues_FAX_SuperTip", resourceCulture);
            }
        }
        
        internal static string SelNmsDlg_Btn_To_FAX {
            get {
                return ResourceManager.GetString("SelNmsDlg_Btn_To_FAX", resourceCulture);
            }
        }
        
        internal static string SelNmsDlg_Btn_To_SMS {
            get {
                return ResourceManager.GetString("SelNmsDlg_Btn_To_SMS", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap img_contact_add_2_recipients {
            get {
                object obj = ResourceManager.GetObject("img_contact_add_2_recipients", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap img_contact_remove_from_recipients {
            get {
                object obj = ResourceManager.GetObject("img_contact_remove_from_recipients", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap img_contact_root {
            get {
                object obj = ResourceManager.GetObject("img_contact_root", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap img_rbn_btn_fax {
            get {
                object obj = ResourceManager.GetObject("img_rbn_btn_fax", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap img_rbn_btn_fax32 {
            get {
                object obj = ResourceManager.GetObject("img_rbn_btn_fax32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap img_rbn_btn_sms {
            get {
                object obj = ResourceManager.GetObject("img_rbn_btn_sms", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap img_rbn_btn_sms32 {
            get {
                object obj = ResourceManager.GetObject("img_rbn_btn_sms32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
