/*
 * Holds a picture for an XPContact as an extension, so it can be kept in the contact's extension
 * collection; attaching and detaching do nothing.
 */
using System.ServiceModel;
using System.Windows.Media;

namespace CALBEREL.XPhone.Model
{
    //////////////////////////////////////////////////////////////////////////
    //
    // XPContactImageCache - C#-File
    //
    // IExtension for managing contact-pictures
    //
    //////////////////////////////////////////////////////////////////////////

    internal class XPContactImageCache : IExtension<XPContact>
    {
        //--------------------------------------------------------------------
        // constructor
        //
        public XPContactImageCache(ImageSource a_image)
        {
            // The image is set only here, and the private setter keeps it fixed for the life of
            // the object.
            Image = a_image;
        }

        //--------------------------------------------------------------------
        // properties: Image
        //
        public ImageSource Image { get; private set; }

        //--------------------------------------------------------------------
        // method: Attach
        //
        public void Attach(XPContact owner)
        {
        }

        //--------------------------------------------------------------------
        // method: Detach
        //
        public void Detach(XPContact owner)
        {
        }
    }
}
