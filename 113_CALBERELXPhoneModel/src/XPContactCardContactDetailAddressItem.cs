/*
 * Address detail entry: passes name and address to the base item with the Address type, and
 * additionally keeps the company.
 */
namespace CALBEREL.XPhone.Model
{
    public class XPContactCardContactDetailAddressItem : XPContactCardContactDetailItem
    {
        public string Company { get; private set; }
        public XPContactCardContactDetailAddressItem(string a_name, string a_address, string a_company)
            : base(a_name, a_address, XPContactCardContactDetailItemType.Address)
        {
            this.Company = a_company;
        }
    }
}
