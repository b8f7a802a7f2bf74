/*
 * Holds one labelled contact-card detail: a name that raises change notification, a normalized
 * value, an item type and an optional command that is disposed together with the item.
 */
using System;
using System.ComponentModel;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Log;

namespace CALBEREL.XPhone.Model
{
    public class XPContactCardContactDetailItem : INotifyPropertyChanged ,IATSmartDisposable
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        #region Properties
        public string Name {
            get { return this.m_name; }
            set
            {
                // Assigning the same string again raises no PropertyChanged event.
                if (this.m_name == value)
                    return;
                this.m_name = value;
                OnPropertyChanged("Name");
            }
        }

        public string Value { get; private set; }
        public XPContactCardContactDetailItemType ItemType { get; private set; }
        public XPCommand Command { get; private set; }

        public XPContactCardContactDetailItem(string a_name, string a_value, XPContactCardContactDetailItemType a_itemType = XPContactCardContactDetailItemType.None,
                                              XPCommand a_command = null)
        {
            this.m_name = a_name;
            // Drops one space after each Environment.NewLine, then trims both ends; "Main St 1" +
            // NewLine + " City " becomes "Main St 1" + NewLine + "City". A null value stays null.
            this.Value = a_value != null ? a_value.Replace(Environment.NewLine + " ", Environment.NewLine).Trim() : null;
            this.ItemType = a_itemType;
            this.Command = a_command;
            // Empty only when both name and normalized value are null or empty; a value of only
            // spaces trims to "" and counts as empty.
            this.IsEmpty = string.IsNullOrEmpty(this.Name) && string.IsNullOrEmpty(this.Value);
        }

        #endregion

        private void OnPropertyChanged(string a_name)
        {
            // Exceptions thrown by subscribers are caught and discarded, so a failing handler
            // never reaches the Name setter.
            try
            {
                PropertyChangedEventHandler handler = this.PropertyChanged;
                if (null != handler)
                    handler(this, new PropertyChangedEventArgs(a_name));
            }
            catch (Exception){}
        }

        #region IATSmartDisposable Members
        public void SmartDispose()
        {
            try
            {
                // Disposal is handed on to the command, if there is one; any exception from it is
                // discarded.
                if (this.Command != null)
                    this.Command.SmartDispose();
            }
            catch (Exception)
            {
            }
        }
        #endregion

        private String m_name;

        public bool IsEmpty { get; private set; }

        public override string ToString()
        {
            return Name + " " + Value;
        }
    }
}
