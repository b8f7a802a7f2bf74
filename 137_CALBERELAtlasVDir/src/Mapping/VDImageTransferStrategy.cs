/*
 * Copies image bytes from a mapping entry's first source column into the destination value,
 * optionally shrinking the image. Only the first byte value of that column is used. When
 * ResizeImage is set, the bytes are decoded with System.Drawing. The image is scaled so that its
 * longer side is at most TargetMaxSize, keeping the aspect ratio, and re-encoded as JPEG. If the
 * resize throws, the exception is swallowed and the original bytes are kept. Transfer returns
 * false only when the skip flag is set and nothing was added; otherwise it sets the destination
 * column and returns true.
 */
using System;

namespace CALBEREL.Atlas.VDir.Mapping
{
    public class VDImageTransferStrategy : IVDTransferStrategy
    {
        #region IVDTransferStrategy Members

        public bool Transfer(IVDRecord a_sourceVals, VDMappingEntry a_mappingEntry,
            int a_recordNo, bool a_skipOnMissingSource, object a_param, IVDValue a_destVal,
            ref bool a_moreValuesAvailable, AddPostRecordProzessing a_addPostRecordProzessing)
        {
            // get settings
            VDImageTransferStrategySettings settings
                = (VDImageTransferStrategySettings)a_mappingEntry.TransferStrategySettings;
            
            // Quellen (in beim Admin UI Mapping hat jede Destination genau eine Source)
            IVDValue theVal;
            // Only Source[0] is read. The settings are obtained with a direct cast, so an entry
            // that carries another settings type throws InvalidCastException.
            if (a_mappingEntry.Source.Length >= 1 && a_sourceVals.TryGetValue(a_mappingEntry.Source[0].ID, out theVal) == true)
            {
                if (theVal.ValueCount >= 1)
                {
                    // Further values of the column are ignored, and a null or empty byte array
                    // adds nothing.
                    byte[] imageData = theVal.GetByteValue(0);
                    if (imageData != null && imageData.Length > 0)
                    {
                        // ggf. Image Resizen
                        if (settings.ResizeImage)
                        {
                            try
                            {
                                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                                {
                                    // The stream is rewound to its start; the Bitmap
                                    // constructor is then given this stream.
                                    ms.Write(imageData, 0, imageData.Length);
                                    // Without rewinding, the Bitmap would read from the end of the
                                    // stream and find no image data.
                                    ms.Position = 0;
                                    using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(ms))
                                    {
                                        int newWidth = bitmap.Width;
                                        int newHeigth = bitmap.Height;
                                        // Example with TargetMaxSize 250: 800x600 becomes 250x187
                                        // (600*250/800 = 187.5, truncated), and 400x400 takes the
                                        // else branch and becomes 250x250. A 100x200 image keeps
                                        // its size but is still re-encoded below.
                                        if (bitmap.Width > settings.TargetMaxSize || bitmap.Height > settings.TargetMaxSize)
                                        {
                                            if (bitmap.Width > bitmap.Height)
                                            {
                                                newWidth = settings.TargetMaxSize;
                                                // Multiplying before dividing keeps integer
                                                // precision; dividing first would give 600/800 = 0.
                                                newHeigth = bitmap.Height * settings.TargetMaxSize / bitmap.Width;
                                            }
                                            else
                                            {
                                                newWidth = bitmap.Width * settings.TargetMaxSize / bitmap.Height;
                                                newHeigth = settings.TargetMaxSize;
                                            }
                                        }
                                        System.Drawing.Image thumbNail =
                                            bitmap.GetThumbnailImage(newWidth, newHeigth, null, IntPtr.Zero);

                                        using (System.IO.MemoryStream msThumb = new System.IO.MemoryStream())
                                        {
                                            // The output is always JPEG, whatever the input format
                                            // was.
                                            thumbNail.Save(msThumb, System.Drawing.Imaging.ImageFormat.Jpeg);
                                            thumbNail.Dispose();

                                            // imageData is replaced only once encoding has
                                            // finished. If an exception is thrown before this
                                            // line, the catch leaves the original bytes in place.
                                            imageData = new byte[msThumb.Length];
                                            msThumb.Position = 0;
                                            msThumb.Read(imageData, 0, (int)msThumb.Length);
                                        }
                                    }
                                }
                            }
                            catch
                            { }
                        }
                        // Adds either the original bytes or the resized JPEG bytes.
                        a_destVal.AddValue(imageData);
                    }
                }
            }

            // With the skip flag, a missing source, an empty value or an empty byte array returns
            // false and leaves Column unset.
            if (a_skipOnMissingSource && a_destVal.ValueCount == 0)
            {
                return false;
            }

            // The destination column is set only when Transfer reports success.
            a_destVal.Column = a_mappingEntry.Destination;
            return true;
        }
        #endregion
    }
}
