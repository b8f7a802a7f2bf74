namespace CALBEREL.XpFaxViewDotNet {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CALBEREL.XpFaxViewDotNet.Resource", typeof(Resource).Assembly);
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
        
        internal static string AnnotationHintText {
            get {
                return ResourceManager.GetString("AnnotationHintText", resourceCulture);
            }
        }
        
        internal static string AnnotationsDisabled {
            get {
                return ResourceManager.GetString("AnnotationsDisabled", resourceCulture);
            }
        }
        
        internal static string AnnotationsNotAllowed {
            get {
                return ResourceManager.GetString("AnnotationsNotAllowed", resourceCulture);
            }
        }
        
        internal static string ButtonCoverPageAddToFax_Text {
            get {
                return ResourceManager.GetString("ButtonCoverPageAddToFax_Text", resourceCulture);
            }
        }
        
        internal static string ButtonCoverPageEdit_Text {
            get {
                return ResourceManager.GetString("ButtonCoverPageEdit_Text", resourceCulture);
            }
        }
        
        internal static string ButtonCoverPageNew_Text {
            get {
                return ResourceManager.GetString("ButtonCoverPageNew_Text", resourceCulture);
            }
        }
        
        internal static string ButtonCoverPageRemoveFromFax_Text {
            get {
                return ResourceManager.GetString("ButtonCoverPageRemoveFromFax_Text", resourceCulture);
            }
        }
        
        internal static string ButtonCoverPagesDelete_Text {
            get {
                return ResourceManager.GetString("ButtonCoverPagesDelete_Text", resourceCulture);
            }
        }
        
        internal static string ButtonOptionsFaxPrinter_Text {
            get {
                return ResourceManager.GetString("ButtonOptionsFaxPrinter_Text", resourceCulture);
            }
        }
        
        internal static string ButtonStampAnnotationEdit_Text {
            get {
                return ResourceManager.GetString("ButtonStampAnnotationEdit_Text", resourceCulture);
            }
        }
        
        internal static string ButtonStampAnnotationNew_Text {
            get {
                return ResourceManager.GetString("ButtonStampAnnotationNew_Text", resourceCulture);
            }
        }
        
        internal static string ButtonStampAnnotationsCancel_Text {
            get {
                return ResourceManager.GetString("ButtonStampAnnotationsCancel_Text", resourceCulture);
            }
        }
        
        internal static string ButtonStampAnnotationsDelete_Text {
            get {
                return ResourceManager.GetString("ButtonStampAnnotationsDelete_Text", resourceCulture);
            }
        }
        
        internal static string ButtonStampAnnotationsOK_Text {
            get {
                return ResourceManager.GetString("ButtonStampAnnotationsOK_Text", resourceCulture);
            }
        }
        
        internal static string ContextMenuStripMenuItemForwardEMail_Text {
            get {
                return ResourceManager.GetString("ContextMenuStripMenuItemForwardEMail_Text", resourceCulture);
            }
        }
        
        internal static string ContextMenuStripMenuItemForwardFax_Text {
            get {
                return ResourceManager.GetString("ContextMenuStripMenuItemForwardFax_Text", resourceCulture);
            }
        }
        
        internal static string ContextMenuStripMenuItemForwardFaxAnswer_Text {
            get {
                return ResourceManager.GetString("ContextMenuStripMenuItemForwardFaxAnswer_Text", resourceCulture);
            }
        }
        
        internal static string ContextMenuStripMenuItemLoadAppend_Text {
            get {
                return ResourceManager.GetString("ContextMenuStripMenuItemLoadAppend_Text", resourceCulture);
            }
        }
        
        internal static string ContextMenuStripMenuItemLoadAppend_ToolTipText {
            get {
                return ResourceManager.GetString("ContextMenuStripMenuItemLoadAppend_ToolTipText", resourceCulture);
            }
        }
        
        internal static string ContextMenuStripMenuItemLoadReplace_Text {
            get {
                return ResourceManager.GetString("ContextMenuStripMenuItemLoadReplace_Text", resourceCulture);
            }
        }
        
        internal static string ContextMenuStripMenuItemLoadReplace_ToolTipText {
            get {
                return ResourceManager.GetString("ContextMenuStripMenuItemLoadReplace_ToolTipText", resourceCulture);
            }
        }
        
        internal static string ContextMenuStripMenuItemRemoveAll_Text {
            get {
                return ResourceManager.GetString("ContextMenuStripMenuItemRemoveAll_Text", resourceCulture);
            }
        }
        
        internal static string ContextMenuStripMenuItemSaveAsPDF_Text {
            get {
                return ResourceManager.GetString("ContextMenuStripMenuItemSaveAsPDF_Text", resourceCulture);
            }
        }
        
        internal static string ContextMenuStripMenuItemSaveAsPDFA_Text {
            get {
                return ResourceManager.GetString("ContextMenuStripMenuItemSaveAsPDFA_Text", resourceCulture);
            }
        }
        
        internal static string ContextMenuStripMenuItemSaveAsTIFF_Text {
            get {
                return ResourceManager.GetString("ContextMenuStripMenuItemSaveAsTIFF_Text", resourceCulture);
            }
        }
        
        internal static string ContextMenuStripMenuItemSaveAsTIFFForFax_Text {
            get {
                return ResourceManager.GetString("ContextMenuStripMenuItemSaveAsTIFFForFax_Text", resourceCulture);
            }
        }
        
        internal static string ContextMenuStripMenuItemStampAnnotationEdit_Text {
            get {
                return ResourceManager.GetString("ContextMenuStripMenuItemStampAnnotationEdit_Text", resourceCulture);
            }
        }
        
        internal static string ConvertingDocument {
            get {
                return ResourceManager.GetString("ConvertingDocument", resourceCulture);
            }
        }
        
        internal static string ConvertingPage {
            get {
                return ResourceManager.GetString("ConvertingPage", resourceCulture);
            }
        }
        
        internal static string CoverPageDelete {
            get {
                return ResourceManager.GetString("CoverPageDelete", resourceCulture);
            }
        }
        
        internal static string CoverPageSaved {
            get {
                return ResourceManager.GetString("CoverPageSaved", resourceCulture);
            }
        }
        
        internal static string CoverPageSavedFailed {
            get {
                return ResourceManager.GetString("CoverPageSavedFailed", resourceCulture);
            }
        }
        
        internal static string ForwardFailed {
            get {
                return ResourceManager.GetString("ForwardFailed", resourceCulture);
            }
        }
        
        internal static string HighlightAnnotation_ToolTipText {
            get {
                return ResourceManager.GetString("HighlightAnnotation_ToolTipText", resourceCulture);
            }
        }
        
        internal static string InvalidFaxTransmissionDateTime {
            get {
                return ResourceManager.GetString("InvalidFaxTransmissionDateTime", resourceCulture);
            }
        }
        
        internal static string LabelCoverPageSelect_Text {
            get {
                return ResourceManager.GetString("LabelCoverPageSelect_Text", resourceCulture);
            }
        }
        
        internal static string LabelDrop_Text {
            get {
                return ResourceManager.GetString("LabelDrop_Text", resourceCulture);
            }
        }
        
        internal static string LabelExtended_Text {
            get {
                return ResourceManager.GetString("LabelExtended_Text", resourceCulture);
            }
        }
        
        internal static string LabelSenderCompany_Text {
            get {
                return ResourceManager.GetString("LabelSenderCompany_Text", resourceCulture);
            }
        }
        
        internal static string LabelSenderDepartment_Text {
            get {
                return ResourceManager.GetString("LabelSenderDepartment_Text", resourceCulture);
            }
        }
        
        internal static string LabelSenderEMail_Text {
            get {
                return ResourceManager.GetString("LabelSenderEMail_Text", resourceCulture);
            }
        }
        
        internal static string LabelSenderFax_Text {
            get {
                return ResourceManager.GetString("LabelSenderFax_Text", resourceCulture);
            }
        }
        
        internal static string LabelSenderFirstname_Text {
            get {
                return ResourceManager.GetString("LabelSenderFirstname_Text", resourceCulture);
            }
        }
        
        internal static string LabelSenderNote_Text {
            get {
                return ResourceManager.GetString("LabelSenderNote_Text", resourceCulture);
            }
        }
        
        internal static string LabelSenderPhone_Text {
            get {
                return ResourceManager.GetString("LabelSenderPhone_Text", resourceCulture);
            }
        }
        
        internal static string LabelSenderSurname_Text {
            get {
                return ResourceManager.GetString("LabelSenderSurname_Text", resourceCulture);
            }
        }
        
        internal static string LabelStampAnnotationEdit_Text {
            get {
                return ResourceManager.GetString("LabelStampAnnotationEdit_Text", resourceCulture);
            }
        }
        
        internal static string LabelStampAnnotationEditNewPlaceholder_Text {
            get {
                return ResourceManager.GetString("LabelStampAnnotationEditNewPlaceholder_Text", resourceCulture);
            }
        }
        
        internal static string LabelStampAnnotationNew_Text {
            get {
                return ResourceManager.GetString("LabelStampAnnotationNew_Text", resourceCulture);
            }
        }
        
        internal static string LabelStampAnnotations_Text {
            get {
                return ResourceManager.GetString("LabelStampAnnotations_Text", resourceCulture);
            }
        }
        
        internal static string LinkLabelEditNewPlaceholderDate_Text {
            get {
                return ResourceManager.GetString("LinkLabelEditNewPlaceholderDate_Text", resourceCulture);
            }
        }
        
        internal static string LinkLabelEditNewPlaceholderSenderCompany_Text {
            get {
                return ResourceManager.GetString("LinkLabelEditNewPlaceholderSenderCompany_Text", resourceCulture);
            }
        }
        
        internal static string LinkLabelEditNewPlaceholderSenderEMail_Text {
            get {
                return ResourceManager.GetString("LinkLabelEditNewPlaceholderSenderEMail_Text", resourceCulture);
            }
        }
        
        internal static string LinkLabelEditNewPlaceholderSenderFax_Text {
            get {
                return ResourceManager.GetString("LinkLabelEditNewPlaceholderSenderFax_Text", resourceCulture);
            }
        }
        
        internal static string LinkLabelEditNewPlaceholderSenderName_Text {
            get {
                return ResourceManager.GetString("LinkLabelEditNewPlaceholderSenderName_Text", resourceCulture);
            }
        }
        
        internal static string LinkLabelEditNewPlaceholderSenderPhone_Text {
            get {
                return ResourceManager.GetString("LinkLabelEditNewPlaceholderSenderPhone_Text", resourceCulture);
            }
        }
        
        internal static string LinkLabelEditNewPlaceholderTime_Text {
            get {
                return ResourceManager.GetString("LinkLabelEditNewPlaceholderTime_Text", resourceCulture);
            }
        }
        
        internal static string OpenFile_Filter {
            get {
                return ResourceManager.GetString("OpenFile_Filter", resourceCulture);
            }
        }
        
        internal static string OpenFile_FilterAll {
            get {
                return ResourceManager.GetString("OpenFile_FilterAll", resourceCulture);
            }
        }
        
        internal static string Page {
            get {
                return ResourceManager.GetString("Page", resourceCulture);
            }
        }
        
        internal static string PageIsBad {
            get {
                return ResourceManager.GetString("PageIsBad", resourceCulture);
            }
        }
        
        internal static string PageNotSelected {
            get {
                return ResourceManager.GetString("PageNotSelected", resourceCulture);
            }
        }
        
        internal static string PictureBoxClose_ToolTip {
            get {
                return ResourceManager.GetString("PictureBoxClose_ToolTip", resourceCulture);
            }
        }
        
        internal static string PictureBoxPrint_ToolTip {
            get {
                return ResourceManager.GetString("PictureBoxPrint_ToolTip", resourceCulture);
            }
        }
        
        internal static string PictureBoxSave_ToolTip {
            get {
                return ResourceManager.GetString("PictureBoxSave_ToolTip", resourceCulture);
            }
        }
        
        internal static string PrintingDocument {
            get {
                return ResourceManager.GetString("PrintingDocument", resourceCulture);
            }
        }
        
        internal static string PrintingPage {
            get {
                return ResourceManager.GetString("PrintingPage", resourceCulture);
            }
        }
        
        internal static string RadioButtonTransPrioHigh_Text {
            get {
                return ResourceManager.GetString("RadioButtonTransPrioHigh_Text", resourceCulture);
            }
        }
        
        internal static string RadioButtonTransPrioLow_Text {
            get {
                return ResourceManager.GetString("RadioButtonTransPrioLow_Text", resourceCulture);
            }
        }
        
        internal static string RadioButtonTransPrioNormal_Text {
            get {
                return ResourceManager.GetString("RadioButtonTransPrioNormal_Text", resourceCulture);
            }
        }
        
        internal static string RadioButtonTransTime_Text {
            get {
                return ResourceManager.GetString("RadioButtonTransTime_Text", resourceCulture);
            }
        }
        
        internal static string RadioButtonTransTimeAsSoonAsPossible_Text {
            get {
                return ResourceManager.GetString("RadioButtonTransTimeAsSoonAsPossible_Text", resourceCulture);
            }
        }
        
        internal static string RadioButtonTransTimeCheapTariff_Text {
            get {
                return ResourceManager.GetString("RadioButtonTransTimeCheapTariff_Text", resourceCulture);
            }
        }
        
        internal static string RadioButtonTransTimeManual_Text {
            get {
                return ResourceManager.GetString("RadioButtonTransTimeManual_Text", resourceCulture);
            }
        }
        
        internal static string RemoveCoverPagesInfo {
            get {
                return ResourceManager.GetString("RemoveCoverPagesInfo", resourceCulture);
            }
        }
        
        internal static string RemovePage {
            get {
                return ResourceManager.GetString("RemovePage", resourceCulture);
            }
        }
        
        internal static string RemoveSelectedPage {
            get {
                return ResourceManager.GetString("RemoveSelectedPage", resourceCulture);
            }
        }
        
        internal static string RemoveSelectedPageOrAllPages {
            get {
                return ResourceManager.GetString("RemoveSelectedPageOrAllPages", resourceCulture);
            }
        }
        
        internal static string RemoveSelectedPages {
            get {
                return ResourceManager.GetString("RemoveSelectedPages", resourceCulture);
            }
        }
        
        internal static string RemoveSelectedPagesOrAllPages {
            get {
                return ResourceManager.GetString("RemoveSelectedPagesOrAllPages", resourceCulture);
            }
        }
        
        internal static string SaveFile_Filter_CoverPages {
            get {
                return ResourceManager.GetString("SaveFile_Filter_CoverPages", resourceCulture);
            }
        }
        
        internal static string SaveFile_Filter_PDF {
            get {
                return ResourceManager.GetString("SaveFile_Filter_PDF", resourceCulture);
            }
        }
        
        internal static string SaveFile_Filter_TIFF {
            get {
                return ResourceManager.GetString("SaveFile_Filter_TIFF", resourceCulture);
            }
        }
        
        internal static string SavingDocument {
            get {
                return ResourceManager.GetString("SavingDocument", resourceCulture);
            }
        }
        
        internal static string SavingDocumentFailed {
            get {
                return ResourceManager.GetString("SavingDocumentFailed", resourceCulture);
            }
        }
        
        internal static string SenderDetailMissing {
            get {
                return ResourceManager.GetString("SenderDetailMissing", resourceCulture);
            }
        }
        
        internal static string StampAnnotation_Text {
            get {
                return ResourceManager.GetString("StampAnnotation_Text", resourceCulture);
            }
        }
        
        internal static string StampAnnotation_ToolTipText {
            get {
                return ResourceManager.GetString("StampAnnotation_ToolTipText", resourceCulture);
            }
        }
        
        internal static string StampAnnotationDelete {
            get {
                return ResourceManager.GetString("StampAnnotationDelete", resourceCulture);
            }
        }
        
        internal static string StampAnnotationSave {
            get {
                return ResourceManager.GetString("StampAnnotationSave", resourceCulture);
            }
        }
        
        internal static string StampAnnotationsDelete {
            get {
                return ResourceManager.GetString("StampAnnotationsDelete", resourceCulture);
            }
        }
        
        internal static string TabPageAdvanced_Text {
            get {
                return ResourceManager.GetString("TabPageAdvanced_Text", resourceCulture);
            }
        }
        
        internal static string TabPageBody_Text {
            get {
                return ResourceManager.GetString("TabPageBody_Text", resourceCulture);
            }
        }
        
        internal static string TabPageCoverPage_Text {
            get {
                return ResourceManager.GetString("TabPageCoverPage_Text", resourceCulture);
            }
        }
        
        internal static string TabPageNote_Note {
            get {
                return ResourceManager.GetString("TabPageNote_Note", resourceCulture);
            }
        }
        
        internal static string TabPageSender_Text {
            get {
                return ResourceManager.GetString("TabPageSender_Text", resourceCulture);
            }
        }
        
        internal static string TabPageTransPrio_Text {
            get {
                return ResourceManager.GetString("TabPageTransPrio_Text", resourceCulture);
            }
        }
        
        internal static string TabPageTransTime_Text {
            get {
                return ResourceManager.GetString("TabPageTransTime_Text", resourceCulture);
            }
        }
        
        internal static string TextAnnotation_ToolTipText {
            get {
                return ResourceManager.GetString("TextAnnotation_ToolTipText", resourceCulture);
            }
        }
        
        internal static string TextBoxExSenderBody_Hint {
            get {
                return ResourceManager.GetString("TextBoxExSenderBody_Hint", resourceCulture);
            }
        }
        
        internal static string TextBoxExSenderNote_Hint {
            get {
                return ResourceManager.GetString("TextBoxExSenderNote_Hint", resourceCulture);
            }
        }
        
        internal static string ToolStripButtonCancel_Text {
            get {
                return ResourceManager.GetString("ToolStripButtonCancel_Text", resourceCulture);
            }
        }
        
        internal static string ToolStripButtonLoad_ToolTipText {
            get {
                return ResourceManager.GetString("ToolStripButtonLoad_ToolTipText", resourceCulture);
            }
        }
        
        internal static string ToolStripButtonLoad_ToolTipText_Append {
            get {
                return ResourceManager.GetString("ToolStripButtonLoad_ToolTipText_Append", resourceCulture);
            }
        }
        
        internal static string ToolStripButtonOptionCoverPage_ToolTipText {
            get {
                return ResourceManager.GetString("ToolStripButtonOptionCoverPage_ToolTipText", resourceCulture);
            }
        }
        
        internal static string ToolStripButtonOptionCoverPage_ToolTipText_Edit {
            get {
                return ResourceManager.GetString("ToolStripButtonOptionCoverPage_ToolTipText_Edit", resourceCulture);
            }
        }
        
        internal static string ToolStripButtonOptionCoverPage_ToolTipText_NoCoverPages {
            get {
                return ResourceManager.GetString("ToolStripButtonOptionCoverPage_ToolTipText_NoCoverPages", resourceCulture);
            }
        }
        
        internal static string ToolStripButtonOptionCoverPage_ToolTipText_ServerNotSupported {
            get {
                return ResourceManager.GetString("ToolStripButtonOptionCoverPage_ToolTipText_ServerNotSupported", resourceCulture);
            }
        }
        
        internal static string ToolStripButtonOptionsFax_Text {
            get {
                return ResourceManager.GetString("ToolStripButtonOptionsFax_Text", resourceCulture);
            }
        }
        
        internal static string ToolStripButtonOptionsFax_ToolTipText {
            get {
                return ResourceManager.GetString("ToolStripButtonOptionsFax_ToolTipText", resourceCulture);
            }
        }
        
        internal static string ToolStripButtonOptionsFaxPrinter_ToolTipText {
            get {
                return ResourceManager.GetString("ToolStripButtonOptionsFaxPrinter_ToolTipText", resourceCulture);
            }
        }
        
        internal static string ToolStripButtonPrint_ToolTipText {
            get {
                return ResourceManager.GetString("ToolStripButtonPrint_ToolTipText", resourceCulture);
            }
        }
        
        internal static string ToolStripButtonRotateLeft_ToolTipText {
            get {
                return ResourceManager.GetString("ToolStripButtonRotateLeft_ToolTipText", resourceCulture);
            }
        }
        
        internal static string ToolStripButtonRotateRight_ToolTipText {
            get {
                return ResourceManager.GetString("ToolStripButtonRotateRight_ToolTipText", resourceCulture);
            }
        }
        
        internal static string ToolStripButtonSave_ToolTipText {
            get {
                return ResourceManager.GetString("ToolStripButtonSave_ToolTipText", resourceCulture);
            }
        }
        
        internal static string ToolStripButtonZoomBestFit_ToolTipText {
            get {
                return ResourceManager.GetString("ToolStripButtonZoomBestFit_ToolTipText", resourceCulture);
            }
        }
        
        internal static string ToolStripButtonZoomFitToHeight_ToolTipText {
            get {
                return ResourceManager.GetString("ToolStripButtonZoomFitToHeight_ToolTipText", resourceCulture);
            }
        }
        
        internal static string ToolStripButtonZoomFitToWidth_ToolTipText {
            get {
                return ResourceManager.GetString("ToolStripButtonZoomFitToWidth_ToolTipText", resourceCulture);
            }
        }
        
        internal static string ToolStripComboBoxZoom_Items0_Text {
            get {
                return ResourceManager.GetString("ToolStripComboBoxZoom_Items0_Text", resourceCulture);
            }
        }
        
        internal static string ToolStripComboBoxZoom_Items1_Text {
            get {
                return ResourceManager.GetString("ToolStripComboBoxZoom_Items1_Text", resourceCulture);
            }
        }
        
        internal static string ToolStripComboBoxZoom_Items2_Text {
            get {
                return ResourceManager.GetString("ToolStripComboBoxZoom_Items2_Text", resourceCulture);
            }
        }
        
        internal static string ToolStripComboBoxZoom_ToolTipText {
            get {
                return ResourceManager.GetString("ToolStripComboBoxZoom_ToolTipText", resourceCulture);
            }
        }
        
        internal static string ToolStripDropDownButtonForward_ToolTipText {
            get {
                return ResourceManager.GetString("ToolStripDropDownButtonForward_ToolTipText", resourceCulture);
            }
        }
        
        internal static string ToolStripDropDownButtonLoad_ToolTipText {
            get {
                return ResourceManager.GetString("ToolStripDropDownButtonLoad_ToolTipText", resourceCulture);
            }
        }
        
        internal static string XpFax {
            get {
                return ResourceManager.GetString("XpFax", resourceCulture);
            }
        }
    }
}
