using System;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Health state of an adapter, optionally carrying an adapter message.
    /// </summary>
    public class VDHealthStateResult
    {
        private readonly string _adapterMessage;

        public VDHealthState Kind { get; private set; }


        public VDHealthStateResult(VDHealthState kind)
        {
            this.Kind = kind;
        }


        /// <summary>
        /// When this constructor is used, a message is required and a null or empty one throws;
        /// without a message use the single-argument constructor.
        /// </summary>
        public VDHealthStateResult(VDHealthState kind, string adapterMessage) : this(kind)
        {
            if (String.IsNullOrEmpty(adapterMessage))
            {
                throw new ArgumentOutOfRangeException("Parameter 'adapterMessage' is null or empty");
            }

            this._adapterMessage = adapterMessage;
        }


        /// <summary>
        /// Any state other than Ok counts as an error.
        /// </summary>
        public bool ExistsErrors
        {
            get
            {
                return Kind != VDHealthState.Ok;
            }
        }


        /// <summary>
        /// True only for instances built with the message constructor.
        /// </summary>
        public bool ExistsMessage
        {
            get
            {
                return !String.IsNullOrEmpty(_adapterMessage);
            }
        }

        public string GetAdapterMessage()
        {
            return _adapterMessage;
        }
    }
}
