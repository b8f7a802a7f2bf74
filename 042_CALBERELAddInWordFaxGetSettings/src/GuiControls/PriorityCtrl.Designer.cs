using System.ComponentModel;
using System.Windows.Forms;

namespace CALBEREL.AddIn.Word.Fax.GetSettings.GuiControls
{
    partial class PriorityCtrl
    {
        #region IContainer Members

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        #endregion

        private GroupBox groupPriority;
        private ToolTip toolTip;
        private RadioButton radioTransPrioHigh;
        private RadioButton radioTransPrioNormal;
        private RadioButton radioTransPrioLow;
        private TableLayoutPanel tableLayout;
        private Panel panel1;
    }
}
