using System;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Threading.Tasks;
using System.Security.Cryptography;

namespace CALBEREL.Atlas
{
  /// <summary>
  /// <para lang="cs">
  /// Pomocná třída pro práci s obrázky.
  /// </para>
  /// </summary>
  public static class ATPhotoHelper
  {
    #region Constructors
    /// <summary>
    /// <para lang="cs">Inicializuje statická pole třídy <see cref="ATPhotoHelper" />.</para>
    /// </summary>
    static ATPhotoHelper()
    {
      // The format names are lowercased, giving for example "gif|jpeg|png". This same string is
      // used as the regex alternation and in the error text, so adding an enum member widens what
      // data URLs are accepted.
      imageTypes = String.Join("|", Enum.GetNames(typeof(ImageFormats))).ToLower();
      // The pattern has no anchors. A string only needs to contain a matching data URL somewhere
      // in it, not consist of one.
      regexDataUrl =
        new Regex(
          String.Format(
            "data:image/({0});base64,[a-zA-Z0-9+/=]+",
            imageTypes),
          RegexOptions.Compiled);
    }
    #endregion Constructors

    #region Eunums
    /// <summary>
    /// <para lang="cs">
    /// Mód centrování.
    /// </para>
    /// </summary>
    public enum CenteringMode
    {
      /// <summary>
      /// <para lang="cs">Fotka není vystředěna.</para>
      /// </summary>
      NoCentering,

      /// <summary>
      /// <para lang="cs">Fotka je vystředěna horizonálně.</para>
      /// </summary>
      HorizontalCentering,

      /// <summary>
      /// <para lang="cs">Fotka je vystředěna vertikálně.</para>
      /// </summary>
      VerticalCentering,

      /// <summary>
      /// <para lang="cs">Fotka je vystředěna horizonálně i vertikálně.</para>
      /// </summary>
      HorizontalAndVerticalCentering
    }

    /// <summary>
    /// <para lang="cs">
    /// Typy formátu obrázku.
    /// </para>
    /// </summary>
    public enum ImageFormats
    {
      /// <summary>
      /// <para lang="cs">GIF.</para>
      /// </summary>
      GIF,

      /// <summary>
      /// <para lang="cs">JPEG.</para>
      /// </summary>
      JPEG,

      /// <summary>
      /// <para lang="cs">PNG.</para>
      /// </summary>
      PNG
    }
    #endregion Enums

    #region Fields
    /// <summary>
    /// <para lang="cs">
    /// Podporované typy obrázků oddělené znakem "|" (malými písmeny).
    /// </para>
    /// </summary>
    private static readonly string imageTypes;

    /// <summary>
    /// <para lang="cs">
    /// Regulární výraz pro formát DataUrl řetězce.
    /// </para>
    /// </summary>
    private static readonly Regex regexDataUrl;
    #endregion Fields

    #region Public methods

    /// <summary>
    /// <para lang="cs">Dekóduje pole bajtů ze zadaného <see cref="string" />, jehož obsahem je obrázek v base64 enkódování.</para>
    /// </summary>
    /// <param name="base64">
    /// <para lang="cs">Řetězec reprezentující obrázek zakódovaný v base64 enkódování.</para>
    /// </param>
    /// <param name="a_bThrowExceptionOnError">
    /// <para lang="cs">
    /// Příznak, zda v případě chyby vyhodit vyjímku (<see langword="true" />)?,
    /// nebo pouze vrátit konvenční hodnotu (<see langword="false" />).
    /// </para>
    /// </param>
    /// <returns>
    /// <para lang="cs">Pole bajtů obsahující dekóddovaný <paramref name="base64"/>.</para>
    /// </returns>
    public static byte[] ConvertFromBase64(string base64, bool a_bThrowExceptionOnError = true)
    {
      try
      {
        // Null or whitespace input returns null without throwing. Only malformed Base64 goes
        // through the error-flag path.
        return
          !String.IsNullOrWhiteSpace(base64)
          ? Convert.FromBase64String(base64)
          : null;
      }
      catch
      {
        if (a_bThrowExceptionOnError)
        {
          throw;
        }
        return null;
      }
    }

    /// <summary>
    /// <para lang="cs">Dekóduje pole bajtů ze zadaného <see cref="string" />, jehož formát je v podobě:
    /// "data:image/<b>{type}</b>;base64,<b>{data}</b>", obrázku kdy type je typ obrázku a data obrázek
    /// v base64 enkódování.</para>
    /// </summary>
    /// <param name="dataUrl">
    /// <para lang="cs">
    /// <see cref="string" /> reprezentující převáděný obrázek.
    /// </para>
    /// </param>
    /// <returns>
    /// <para lang="cs">Pole bajtů obsahující dekóddovaný <paramref name="dataUrl"/>.</para>
    /// </returns>
    public static byte[] ConvertFromDataUrl(string dataUrl)
    {
      if (!String.IsNullOrWhiteSpace(dataUrl))
      {
        if (regexDataUrl.IsMatch(dataUrl))
        {
          try
          {
            return
              ConvertFromBase64(dataUrl.Substring(dataUrl.IndexOf(";base64,") + ";base64,".Length))
              ?? null;
          }
          catch { }
        }
        // Any non-blank input that fails the match or fails to decode ends up here. Only null,
        // empty or whitespace input returns null.
        throw new FormatException(
          String.Format(
            @"Ist der Wert des Parameters ""dataUrl"" nicht NULL oder eine leere Zeichenkette oder eine Zeichenkette, welche ausschließlich white-space-Zeichen enthält, so muss der Wert dem Format ""data:image/{0};base64,<Base-64-enkodierte Bilddaten>"" entsprechen.",
            imageTypes));
      }
      return null;
    }

    /// <summary>
    /// <para lang="cs">Enkóduje pole bajtů do <see cref="string" />, jehož obsahem je obrázek v base64 enkódování.</para>
    /// </summary>
    /// <param name="photoData">
    /// <para lang="cs">Bajty reprezentující převáděný obrázek.</para>
    /// </param>
    /// <returns>
    /// <para lang="cs">Řetězec reprezentující obrázek zakódovaný v base64 enkódování.</para>
    /// </returns>
    public static string ConvertToBase64(byte[] photoData)
    {
      // Null and empty arrays both map to an empty string, not null. ConvertFromBase64 turns that
      // empty string back into null, not into an empty array.
      return
        photoData == null || photoData.Length.Equals(0)
        ? String.Empty
        : Convert.ToBase64String(photoData);
    }

    /// <summary>
    /// <para lang="cs">Enkóduje pole bajtů do <see cref="string"/>, jehož formát je v podobě:
    /// "data:image/<b>{type}</b>;base64,<b>{data}</b>", obrázku kdy type je typ obrázku<paramref name="imageFormat"/> a data obrázek
    /// je <paramref name="photoData"/> v base64 enkódování.</para>
    /// </summary>
    /// <param name="photoData">
    /// <para lang="cs">Bajty reprezentující převáděný obrázek.</para>
    /// </param>
    /// <param name="imageFormat">
    /// <para lang="cs">Typ obrázku.</para>
    /// </param>
    /// <returns>
    /// <para lang="cs">Řetězec reprezentující obrázek zakódovaný v base64 enkódování v podobě data:image/{typ obrázku};base64,{data}.</para>
    /// </returns>
    public static string ConvertToDataUrl(byte[] photoData, ImageFormats imageFormat = ImageFormats.JPEG)
    {
      // The MIME subtype is the lowercased enum name, for example "data:image/jpeg;base64,...", so
      // it matches the pattern that ConvertFromDataUrl expects.
      return
        photoData == null || photoData.Length.Equals(0)
        ? String.Empty
        : "data:image/" + Enum.GetName(typeof(ImageFormats), imageFormat).ToLower() + ";base64," + ConvertToBase64(photoData);
    }

    /// <summary>
    /// <para lang="cs">
    /// Metoda vytvoří hloubovou kopii pole typu <see cref="byte" />.
    /// </para>
    /// </summary>
    /// <param name="aFrom">
    /// <para lang="cs">
    /// Vstupní data.
    /// </para>
    /// </param>
    /// <returns>
    /// <para lang="cs">
    /// Kopie pole typu <see cref="byte" />.
    /// </para>
    /// </returns>
    public static byte[] DeepCopy(byte[] aFrom)
    {
      if (aFrom == null)
      {
        return null;
      }
      byte[] to = new byte[aFrom.Length];
      System.Buffer.BlockCopy(aFrom, 0, to, 0, aFrom.Length);
      return to;
    }

    /// <summary>
    /// <para lang="cs">
    /// Metoda zmenší obraz tak, aby se vešel do čtverce o požadované velikosti.
    /// </para>
    /// </summary>
    /// <param name="aFrom">
    /// <para lang="cs">
    /// Vstupní pole pro obrázek.
    /// </para>
    /// </param>
    /// <param name="aSize">
    /// <para lang="cs">
    /// Požadovaná velikost - výška i šířka budou stejné. Defaultní je 250.
    /// </para>
    /// </param>
    /// <param name="imageFormat">
    /// <para lang="cs">Cílový formát obrázku.</para>
    /// </param>
    /// <returns>
    /// <para lang="cs">
    /// Korigované pole obrázku ve zvoleném cílovém formátu (pokud jde o nějaký jiný formát).
    /// </para>
    /// </returns>
    public static byte[] FormatPhoto(byte[] aFrom, int aSize = 250, ImageFormats imageFormat = ImageFormats.JPEG)
    {
      if ((aFrom != null) && (aFrom.Length >= 0))
      {
        try
        {
          using (MemoryStream fromMs = new MemoryStream())
          {
            // The source bytes are copied into a stream that stays open for the whole lifetime of
            // the Bitmap, which GDI+ needs while it reads from the image.
            fromMs.Write(aFrom, 0, aFrom.Length);
            fromMs.Position = 0;
            using (Bitmap fromBmp = new Bitmap(fromMs))
            {
              int width = fromBmp.Width;
              int height = fromBmp.Height;

              // Scaling keeps the aspect ratio and fits the longer side to aSize. For example,
              // 1000x500 with aSize 250 becomes 250x125. Integer division rounds down, and images
              // already within aSize are never enlarged.
              if ((width > aSize) || (height > aSize))
              {
                if ((width > aSize) || (height > aSize))
                {
                  if (width > height)
                  {
                    height = height * aSize / width;
                    width = aSize;
                  }
                  else
                  {
                    width = width * aSize / height;
                    height = aSize;
                  }
                }
              }

              // The image is re-encoded only when it was resized or its stored format differs from
              // the requested one. Formats other than GIF, JPEG and PNG pass through unchanged
              // when no resize is needed.
              if (
                (fromBmp.Height != height)
                || (fromBmp.Width != width)
                || (fromBmp.RawFormat.Equals(ImageFormat.Gif) && (imageFormat != ImageFormats.GIF))
                || (fromBmp.RawFormat.Equals(ImageFormat.Jpeg) && (imageFormat != ImageFormats.JPEG))
                || (fromBmp.RawFormat.Equals(ImageFormat.Png) && (imageFormat != ImageFormats.PNG)))
              {
                // GetThumbnailImage is used for scaling here, unlike the Graphics-based
                // high-quality drawing in FormatPhotoWithCentering.
                using (Image toBmp = fromBmp.GetThumbnailImage(width, height, null, IntPtr.Zero))
                {
                  using (MemoryStream toMs = new MemoryStream())
                  {
                    switch (imageFormat)
                    {
                      case ImageFormats.GIF: { toBmp.Save(toMs, ImageFormat.Gif); break; }
                      case ImageFormats.JPEG: { toBmp.Save(toMs, ImageFormat.Jpeg); break; }
                      case ImageFormats.PNG: { toBmp.Save(toMs, ImageFormat.Png); break; }
                      default: { break; }
                    }
                    return toMs.ToArray();
                  }
                }
              }
              else
              {
                // When nothing changes, the caller's own array is returned rather than a copy.
                return aFrom;
              }
            }
          }
        }
        catch { }
      }
      return null;
    }

    /// <summary>
    /// <para lang="cs">
    /// Metoda upraví obraz do čtvercového tvaru o požadované velikosti s vycentrováním.
    /// </para>
    /// </summary>
    /// <param name="aFrom">
    /// <para lang="cs">
    /// Vstupní pole pro obrázek.
    /// </para>
    /// </param>
    /// <param name="aSize">
    /// <para lang="cs">
    /// Požadovaná velikost - výška i šířka budou stejné. Defaultní je 250.
    /// </para>
    /// </param>
    /// <param name="centeringMode">
    /// <para lang="cs">
    /// Mód centrování výsledné fotky.  Defaultní je <see cref="CenteringMode.HorizontalAndVerticalCentering"/>.
    /// </para>
    /// </param>
    /// <param name="imageFormat">
    /// <para lang="cs">Cílový formát obrázku.</para>
    /// </param>
    /// <returns>
    /// <para lang="cs">
    /// Korigované pole obrázku s požadovanými rozměry.
    /// </para>
    /// </returns>
    public static byte[] FormatPhotoWithCentering(
      byte[] aFrom,
      int aSize = 250,
      CenteringMode centeringMode = CenteringMode.HorizontalAndVerticalCentering,
      ImageFormats imageFormat = ImageFormats.JPEG)
    {
      if ((aFrom != null) && (aFrom.Length >= 0))
      {
        try
        {
          using (MemoryStream fromMs = new MemoryStream())
          {
            fromMs.Write(aFrom, 0, aFrom.Length);
            fromMs.Position = 0;
            using (Bitmap srcBmp = new Bitmap(fromMs))
            {
              int srcWidth = srcBmp.Width;
              int srcHeight = srcBmp.Height;

              int destWidth = srcWidth;
              int destHeight = srcHeight;

              // The sizing rule is the same as in FormatPhoto: the longer side is fitted to aSize
              // and small images are not upscaled.
              if ((srcWidth > aSize) || (srcHeight > aSize))
              {
                if (srcWidth > srcHeight)
                {
                  destHeight = srcHeight * aSize / srcWidth;
                  destWidth = aSize;
                }
                else
                {
                  destWidth = srcWidth * aSize / srcHeight;
                  destHeight = aSize;
                }
              }

              // The output is always an aSize by aSize square, whatever the source shape. The
              // scaled image is drawn inside this square, and the area around it keeps the clear
              // colour.
              using (Bitmap destBmp = new Bitmap(aSize, aSize))
              {
                using (Graphics grDest = Graphics.FromImage(destBmp))
                {
                  grDest.InterpolationMode = InterpolationMode.HighQualityBicubic;
                  grDest.SmoothingMode = SmoothingMode.HighQuality;
                  grDest.PixelOffsetMode = PixelOffsetMode.HighQuality;
                  grDest.CompositingQuality = CompositingQuality.HighQuality;
                  // Only PNG keeps an alpha channel, so the other formats get a white background
                  // rather than transparent pixels that would turn black or be dropped.
                  if (imageFormat == ImageFormats.PNG)
                  {
                    grDest.Clear(Color.Transparent);
                  }
                  else
                  {
                    grDest.Clear(Color.White);
                  }

                  int xPos = 0;
                  int yPos = 0;
                  switch (centeringMode)
                  {
                    case CenteringMode.NoCentering:
                      {
                        xPos = 0;
                        yPos = 0;
                        break;
                      }
                    case CenteringMode.HorizontalCentering:
                      {
                        // The offset is half the free space. For example, with aSize 250 and a
                        // width of 125, xPos is (250-125)/2 = 62. Odd leftovers are rounded down,
                        // so the extra pixel ends up on the right or bottom side.
                        xPos = (aSize - destWidth) / 2;
                        yPos = 0;
                        break;
                      }
                    case CenteringMode.VerticalCentering:
                      {
                        xPos = 0;
                        yPos = (aSize - destHeight) / 2;
                        break;
                      }
                    case CenteringMode.HorizontalAndVerticalCentering:
                      {
                        xPos = (aSize - destWidth) / 2;
                        yPos = (aSize - destHeight) / 2;
                        break;
                      }
                    default:
                      {
                        break;
                      }
                  }

                  // This draws with the high-quality settings chosen above and must happen before
                  // the Graphics object is disposed and the bitmap is saved.
                  grDest.DrawImage(srcBmp, xPos, yPos, destWidth, destHeight);

                }

                using (MemoryStream toMs = new MemoryStream())
                {
                  switch (imageFormat)
                  {
                    case ImageFormats.GIF: { destBmp.Save(toMs, ImageFormat.Gif); break; }
                    case ImageFormats.JPEG: { destBmp.Save(toMs, ImageFormat.Jpeg); break; }
                    case ImageFormats.PNG: { destBmp.Save(toMs, ImageFormat.Png); break; }
                    default: { break; }
                  }
                  // Unlike FormatPhoto, this method always returns newly encoded bytes, even when
                  // the source already had the target size and format.
                  return toMs.ToArray();
                }
              }
            }
          }
        }
        #region catch
        catch { }
        #endregion
      }
      return null;
    }

    /// <summary>
    /// <para lang="cs">
    /// Metoda upraví obraz do tvaru zaručující jeho horizontální centrování.
    /// </para>
    /// </summary>
    /// <param name="aFrom">
    /// <para lang="cs">
    /// Vzorové pole pro obrázek.
    /// </para>
    /// </param>
    /// <param name="aSize">
    /// <para lang="cs">
    /// Požadovaná velikost - výška i šířka budou stejné. Defaultní je 250.
    /// </para>
    /// </param>
    /// <param name="imageFormat">
    /// <para lang="cs">Cílový formát obrázku.</para>
    /// </param>
    /// <returns>
    /// <para lang="cs">
    /// Korigované pole obrázku s požadovanými rozměry.
    /// </para>
    /// </returns>
    public static byte[] FormatPhotoWithHorizontalCentering(
      byte[] aFrom,
      int aSize = 250,
      ImageFormats imageFormat = ImageFormats.JPEG)
    {
      return FormatPhotoWithCentering(aFrom, aSize, CenteringMode.HorizontalCentering, imageFormat);
    }

    /// <summary>
    /// <para lang="cs">
    /// Asynchronní adaptér pro stejnojmennou metodu bez sufixu Async.
    /// </para>
    /// </summary>
    /// <param name="aFrom">
    /// <para lang="cs">
    /// Vzorové pole pro obrázek.
    /// </para>
    /// </param>
    /// <param name="aSize">
    /// <para lang="cs">
    /// Požadovaná velikost - výška i šířka budou stejné. Defaultní je 250.
    /// </para>
    /// </param>
    /// <param name="imageFormat">
    /// <para lang="cs">Cílový formát obrázku.</para>
    /// </param>
    /// <returns>
    /// <para lang="cs">
    /// Korigované pole obrázku.
    /// </para>
    /// </returns>
    public static Task<byte[]> FormatPhotoAsync(byte[] aFrom, int aSize = 250, ImageFormats imageFormat = ImageFormats.JPEG)
    {
      // This runs the synchronous method on a thread-pool thread, so failures still come back as a
      // null result rather than a faulted task.
      return Task.Run(() => { return FormatPhoto(aFrom, aSize, imageFormat); });
    }

    /// <summary>
    /// <para lang="cs">
    /// Z pole bajtů <see cref="byte"/> vytvoří objekt typu <see cref="Image"/>.
    /// </para>
    /// </summary>
    /// <param name="a_bytearray">
    /// <para lang="cs">
    /// Pole bajtů typu <see cref="byte"/>, které chceme konvertovat.
    /// </para>
    /// </param>
    /// <returns>
    /// <para lang="cs">
    /// Vrací objekt typu <see cref="Image"/>.
    /// </para>
    /// </returns>
    public static Image ToImage(byte[] a_bytearray)
    {
      if (a_bytearray == null)
      {
        return null;
      }

      var converter = new ImageConverter();
      // A null argument returns null, but an unreadable array is not caught here and surfaces as
      // an exception from the converter.
      return (Image)converter.ConvertFrom(a_bytearray);
    }

    /// <summary>
    /// <para lang="cs">
    /// Z pole bajtů <see cref="byte"/> vytvoří objekt typu <see cref="Bitmap"/>.
    /// </para>
    /// </summary>
    /// <param name="a_bytearray">
    /// <para lang="cs">
    /// Pole bajtů typu <see cref="byte"/>, které chceme konvertovat.
    /// </para>
    /// </param>
    /// <returns>
    /// <para lang="cs">
    /// Vrací objekt typu <see cref="Bitmap"/>.
    /// </para>
    /// </returns>
    public static Bitmap ToBitmap(byte[] a_bytearray)
    {
      if (a_bytearray == null)
      {
        return null;
      }

      // The Image created by ToImage is not disposed here; only the new Bitmap copied from it is
      // handed to the caller.
      return new Bitmap(ToImage(a_bytearray));
    }

    /// <summary>
    /// <para lang="cs">
    /// Vypočte hash fotky ve formě stringu, pokud je Photo empty vrací prázdný string.
    /// </para>
    /// </summary>
    /// <param name="a_bytearray">
    /// <para lang="cs">
    /// Pole bajtů z něhož chceme vypočítat hash.
    /// </para>
    /// </param>
    /// <returns>
    /// <para lang="cs">
    /// Vrací hash pole bajtů <see cref="byte"/>.
    /// </para>
    /// </returns>
    public static string ComputeHashValue(byte[] a_bytearray)
    {
      // Null and empty inputs both give an empty string, so they compare equal to each other and
      // to no real photo.
      if (a_bytearray == null || a_bytearray.Length == 0)
      {
        return String.Empty;
      }

      MD5 md5 = MD5.Create();
      byte[] computedArr = md5.ComputeHash(a_bytearray);
      // The 16-byte MD5 digest is returned as Base64, for example a 24-character string ending in
      // "==".
      return ConvertToBase64(computedArr);
    }
    #endregion Public methods
  }
}
