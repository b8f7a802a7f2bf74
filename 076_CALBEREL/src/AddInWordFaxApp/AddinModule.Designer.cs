namespace CALBEREL.AddInWordFaxApp
{
    public partial class AddinModule
    {
        private System.ComponentModel.IContainer components;
        private AddinExpress.MSO.ADXWordAppEvents adxWordEvents;
        private AddinExpress.MSO.ADXBackstageView adxBackstageView;
        private AddinExpress.MSO.ADXBackstageFastCommandButton adxBackstageButtonSendFax;
        private AddinExpress.MSO.ADXRibbonTab adxRibbonTabMergeFax;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroupMergeFax;
        private AddinExpress.MSO.ADXRibbonButton adxButtonMergeFaxLarge;
        private System.Windows.Forms.ImageList imageListSmall;
        private System.Windows.Forms.ImageList imageListLarge;
        private AddinExpress.MSO.ADXRibbonTab adxRibbonTabFax;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroupFax;
        private AddinExpress.MSO.ADXRibbonButton adxButtonSendFax;
        private AddinExpress.MSO.ADXRibbonButton adxButtonMergeFax;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
            this.adxRibbonTabFax = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRibbonGroupFax = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxButtonSendFax = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.imageListSmall = new System.Windows.Forms.ImageList(this.components);
            this.adxButtonMergeFax = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxWordEvents = new AddinExpress.MSO.ADXWordAppEvents(this.components);
            this.adxBackstageView = new AddinExpress.MSO.ADXBackstageView(this.components);
            this.adxBackstageButtonSendFax = new AddinExpress.MSO.ADXBackstageFastCommandButton(this.components);
            this.adxRibbonTabMergeFax = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRibbonGroupMergeFax = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxButtonMergeFaxLarge = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.imageListLarge = new System.Windows.Forms.ImageList(this.components);
            // 
            // adxRibbonTabFax
            // 
            this.adxRibbonTabFax.Caption = "_Start";
            this.adxRibbonTabFax.Controls.Add(this.adxRibbonGroupFax);
            this.adxRibbonTabFax.Id = "adxRibbonTab_8fc8486ba4594fe39e06565add6c141d";
            this.adxRibbonTabFax.IdMso = "TabHome";
            this.adxRibbonTabFax.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            // 
            // adxRibbonGroupFax
            // 
            this.adxRibbonGroupFax.Caption = "adxRibbonGroupFax";
            this.adxRibbonGroupFax.Controls.Add(this.adxButtonSendFax);
            this.adxRibbonGroupFax.Controls.Add(this.adxButtonMergeFax);
            this.adxRibbonGroupFax.Id = "adxRibbonGroup_fa52c340ff514dd9bee4180ad20d023a";
            this.adxRibbonGroupFax.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroupFax.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxRibbonGroupFax.ScreenTip = "_ScreenTip";
            this.adxRibbonGroupFax.SuperTip = "_SuperTip";
            this.adxRibbonGroupFax.Visible = false;
            // 
            // adxButtonSendFax
            // 
            this.adxButtonSendFax.Caption = "_Faxen";
            this.adxButtonSendFax.Description = "_Faxen Description";
            this.adxButtonSendFax.Id = "adxRibbonButton_4aea1acf4fb2491c98985b05911f083d";
            this.adxButtonSendFax.Image = 0;
            this.adxButtonSendFax.ImageList = this.imageListSmall;
            this.adxButtonSendFax.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxButtonSendFax.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxButtonSendFax.ScreenTip = "_Faxen ScreenTip";
            this.adxButtonSendFax.SuperTip = "_Faxen SuperTip";
            this.adxButtonSendFax.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxButtonSendFax_OnClick);
            // 
            // imageListSmall
            // 
            this.imageListSmall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListSmall.ImageStream")));
            this.imageListSmall.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListSmall.Images.SetKeyName(0, "icon_fax_16x16px.png");
            this.imageListSmall.Images.SetKeyName(1, "icon_serienfax_16x16px.png");
            // 
            // adxButtonMergeFax
            // 
            this.adxButtonMergeFax.Caption = "_CircularFax";
            this.adxButtonMergeFax.Description = "_CircularFax Description";
            this.adxButtonMergeFax.Id = "adxRibbonButton_a3030022fc5a4ac488ac35cc8673a43b";
            this.adxButtonMergeFax.Image = 1;
            this.adxButtonMergeFax.ImageList = this.imageListSmall;
            this.adxButtonMergeFax.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxButtonMergeFax.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxButtonMergeFax.ScreenTip = "_CircularFax ScreenTip";
            this.adxButtonMergeFax.SuperTip = "_CircularFax SuperTip";
            this.adxButtonMergeFax.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxButtonCircularFax_OnClick);
            // 
            // adxWordEvents
            // 
            this.adxWordEvents.DocumentChange += new System.EventHandler(this.adxWordEvents_DocumentChange);
            // 
            // adxBackstageView
            // 
            this.adxBackstageView.Controls.Add(this.adxBackstageButtonSendFax);
            this.adxBackstageView.Id = "adxBackstageView_904ef510fc0e47ac94774eebbf44f5db";
            this.adxBackstageView.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            // 
            // adxBackstageButtonSendFax
            // 
            this.adxBackstageButtonSendFax.Caption = "_Faxen";
            this.adxBackstageButtonSendFax.Id = "adxBackstageFastCommandButton_ee1f7e2a072848d7969fa10163faa806";
            this.adxBackstageButtonSendFax.Image = 0;
            this.adxBackstageButtonSendFax.ImageList = this.imageListSmall;
            this.adxBackstageButtonSendFax.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxBackstageButtonSendFax.InsertAfterIdMso = "TabPrint";
            this.adxBackstageButtonSendFax.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxBackstageButtonSendFax.Visible = false;
            this.adxBackstageButtonSendFax.OnClick += new AddinExpress.MSO.ADXRibbonOnClick_EventHandler(this.adxBackstageButtonSendFax_OnClick);
            // 
            // adxRibbonTabMergeFax
            // 
            this.adxRibbonTabMergeFax.Caption = "_Xphone UC...";
            this.adxRibbonTabMergeFax.Controls.Add(this.adxRibbonGroupMergeFax);
            this.adxRibbonTabMergeFax.Id = "adxRibbonTab_6b63ab7113a141a9805808b2e4cf5738";
            this.adxRibbonTabMergeFax.IdMso = "TabMailings";
            this.adxRibbonTabMergeFax.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            // 
            // adxRibbonGroupMergeFax
            // 
            this.adxRibbonGroupMergeFax.Caption = "_Sendungen";
            this.adxRibbonGroupMergeFax.Controls.Add(this.adxButtonMergeFaxLarge);
            this.adxRibbonGroupMergeFax.Id = "adxRibbonGroup_2ca29c2853ee4d5d8596147d9482667b";
            this.adxRibbonGroupMergeFax.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroupMergeFax.InsertAfterIdMso = "GroupMailMergeStart";
            this.adxRibbonGroupMergeFax.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxRibbonGroupMergeFax.Visible = false;
            // 
            // adxButtonMergeFaxLarge
            // 
            this.adxButtonMergeFaxLarge.Caption = "adxRibbonButton1";
            this.adxButtonMergeFaxLarge.Id = "adxRibbonButton_d0ccc84fdb6e4927a980a5d50c7304bc";
            this.adxButtonMergeFaxLarge.Image = 0;
            this.adxButtonMergeFaxLarge.ImageList = this.imageListLarge;
            this.adxButtonMergeFaxLarge.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxButtonMergeFaxLarge.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxButtonMergeFaxLarge.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxButtonMergeFaxLarge.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxButtonMergeFaxLarge_OnClick);
            // 
            // imageListLarge
            // 
            this.imageListLarge.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListLarge.ImageStream")));
            this.imageListLarge.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListLarge.Images.SetKeyName(0, "icon_serienfax_24x24px.png");
            // 
            // AddinModule
            // 
            this.AddinName = "UM Fax Word Addin";
            this.RegisterForAllUsers = true;
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaWord;
            this.AddinInitialize += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinInitialize);
            this.AddinFinalize += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinFinalize);
        }

        #endregion

        public override System.ComponentModel.IContainer GetContainer()
        {
            if (components == null)
            {
                components = new System.ComponentModel.Container();
            }
            return components;
        }
    }
}
