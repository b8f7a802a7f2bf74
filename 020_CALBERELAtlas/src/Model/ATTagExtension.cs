using System.ServiceModel;
using System.ServiceModel.Channels;

namespace CALBEREL.Atlas.Model
{
    /// <summary>
    /// Base extension provides a place to store the tag information. Is used
    /// in contexts, channels and listeners.
    /// 
    /// If necessary, we can make this abstract to better frame the derivation.
    /// </summary>
    public sealed class ATTagExtension<T, TTag> : IExtension<T>
      where T : IExtensibleObject<T>
      where TTag : class
    {
		/// <summary>Constructor</summary>
	    public ATTagExtension(TTag a_tag = null)
	    {
	        // Tag may be null. Attach and Detach do nothing, so adding the extension to an owner
	        // or removing it never changes the tag.
	        Tag = a_tag;
	    }

		/// <summary>ICommunicationObject support and Implementation of IExtension</summary>
		public TTag Tag { get; set; }

      /// <summary>ICommunicationObject support and Implementation of IExtension</summary>
      public void Attach(T owner)
      {
      }

      /// <summary>ICommunicationObject support and Implementation of IExtension</summary>
      public void Detach(T owner)
      {
      }
    }
}
