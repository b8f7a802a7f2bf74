/*
 * A hidden-style form that receives WM_COPYDATA messages from another application and hands each
 * message's payload to subscribers of Out_Data as a COPYDATASTRUCT. Every message, including
 * WM_COPYDATA, is still passed on to the base window procedure.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;


namespace CALBEREL.ControlCTI.XPhone
{
    /// <summary>
    /// empfangen von SearchResultsDialog (AtlasUI)
    /// </summary>
    public  class frm2GetSearchResults: Form
    {
        /// <summary>
        /// The field order matches the Win32 COPYDATASTRUCT. lpData is marshaled from an ANSI
        /// string pointer, and cbData is whatever byte count the sender supplied.
        /// </summary>
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        /// <summary>
        /// Message Empfang von anderer App
        /// </summary>
        private const int WM_COPYDATA = 0x4A;
 

        public event Action<COPYDATASTRUCT> Out_Data;


        private IContainer components;

        public frm2GetSearchResults()
        {
            InitializeComponent();
        }

        protected override void WndProc(ref Message m)
        {

            if (m.Msg == WM_COPYDATA)
            {
                COPYDATASTRUCT st = new COPYDATASTRUCT();
                // GetLParam copies the structure and its string out of the sender's memory. That
                // data is valid only while this message is being handled, so the copy must happen
                // here.
                st = (COPYDATASTRUCT)m.GetLParam(st.GetType());

                // When nobody is subscribed, the data is ignored.
                if (Out_Data != null)
                {
                    Out_Data(st);
                }
            }
            // Base handling runs for every message, so normal form behaviour is kept.
            base.WndProc(ref m);
        }
        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "frm2GetSearchResults";
        }
        #endregion

    }
}
