using System;
using System.Runtime.InteropServices;
using Datev.Cti.Buddylib;

namespace XPDatevIntegration
{
    /// <summary>
    /// Call data object handed to the suite's IDatevCtiNotification as IDispatch; the suite reads
    /// and writes it through IDatevCtiData (e.g. the SyncID it assigns to a new call).
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class DatevCallData : IDatevCtiData
    {
        public string CallID { get; set; }

        public string SyncID { get; set; }

        public ENUM_DIRECTION Direction { get; set; }

        public DateTime Begin { get; set; }

        public DateTime End { get; set; }

        public ENUM_CALLSTATE CallState { get; set; }

        public string Adressatenname { get; set; }

        public string AdressatenId { get; set; }

        public string DataSource { get; set; }

        public string CalledNumber { get; set; }

        public string Note { get; set; }

        public override string ToString()
        {
            return $"CallID={CallID}, SyncID={SyncID}, Direction={Direction}, CallState={CallState}, Begin={Begin}, End={End}, AdressatenId={AdressatenId}, Adressatenname={Adressatenname}, CalledNumber={CalledNumber}, DataSource={DataSource}, Note={Note}";
        }
    }
}
