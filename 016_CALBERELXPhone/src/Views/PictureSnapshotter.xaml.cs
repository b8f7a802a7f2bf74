/*
 * A modal dialog where the user picks, crops and saves their profile picture. The constructor
 * loads the stored photo from the master-data section into the Image element. The user can then
 * replace it from a file, the clipboard or a camera frame, pan it by dragging and zoom it with the
 * slider or mouse wheel. On confirm, the ImageBorder area is rendered as it currently appears,
 * including pan and zoom, and encoded as JPEG. A snapshot of the section is then committed with
 * that photo, or with null if the image was deleted. Camera mode hides ImageBorder and the picture
 * buttons, and shows CameraBorder; every way out of camera mode reverses those visibility changes
 * and switches CameraPlayer off.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Controls.WebCam;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Converter;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Windows.Automation;
using MessageBox = System.Windows.MessageBox;

namespace CALBEREL.XPhone.Views
{
  /// <summary>
  /// Interaction logic for PictureSnapshotter.xaml
  /// </summary>
  public partial class PictureSnapshotter : XWindow
  {
    private ICommand m_openHelpCommand;
    /// <summary>
    /// Render offset the image had when the current drag began; ImageMouseMove adds the mouse
    /// travel to it.
    /// </summary>
    private Point m_origin;
    /// <summary>
    /// Mouse position relative to ImageBorder when the current drag began.
    /// </summary>
    private Point m_start;
    /// <summary>
    /// Reset value for Image.RenderTransform; the default Matrix is the identity, so applying it
    /// removes every pan and zoom.
    /// </summary>
    private readonly Matrix m_originMatrix;
    /// <summary>
    /// Master-data section holding the stored photo; it stays null when no model or section is
    /// available, and then nothing is loaded or saved.
    /// </summary>
    private readonly CCServerSectionMasterData m_masterData;
    private XPhoneClient m_model;
    /// <summary>
    /// When true, the Loaded handler moves the window onto the main window's position.
    /// </summary>
    private bool m_arrange;

    #region Constructors

    public PictureSnapshotter(bool a_arrange = false) : base()
    {
      InitializeComponent();
      IsEnhancedAccessibility = AccessibilityHelper.IsEnhancedAccessibilityActivated();

      // In arranged mode the main window becomes the owner and the position is set by hand after
      // loading; otherwise the window centres on its owner.
      if (a_arrange)
      {
        Owner = Application.Current.MainWindow;
        WindowStartupLocation = WindowStartupLocation.Manual;
      }
      else
      {
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
      }
      Loaded += PictureSnapshotter_Loaded;
      PreviewKeyDown += OnPreviewKeyDown;
      Focusable = true;

      m_arrange = a_arrange;
      m_model = null;
      // The null check below only succeeds if the callback runs during Send. If it has not run,
      // the constructor returns early, and the drag, pan and zoom handlers are never attached and
      // no photo is loaded.
      Messenger.Default.Send(GetModelCallbackMessage.GetModel(a_res =>
      {
        m_model = a_res;
      }));

      if (m_model == null)
      {
        XPConfigLog.Main.ERROR("Model is null");
        return;
      }
      XPComponentConfiguration configComp = m_model.GetComponent<XPComponentConfiguration>();
      var section = configComp?.MasterData;
      if (section != null)
      {
        m_masterData = section;
      }

      // Both the caption and its border start a window drag, but only for the left button, because
      // DragMove requires the left button to be down.
      WindowCaption.MouseDown += (sender, args) =>
      {
        if (args.LeftButton == MouseButtonState.Pressed)
        {
          DragMove();
        }
      };

      WindowCaptionBorder.MouseDown += (sender, args) =>
      {
        if (args.LeftButton == MouseButtonState.Pressed)
        {
          DragMove();
        }
      };

      // These three handlers together implement panning: down starts a drag and captures the
      // mouse, move shifts the offset, up releases the capture.
      Image.MouseLeftButtonDown += ImageMouseLeftButtonDown;
      Image.MouseLeftButtonUp += ImageMouseLeftButtonUp;
      Image.MouseMove += ImageMouseMove;

      m_originMatrix.OffsetX = 0;
      m_originMatrix.OffsetY = 0;
      Image.RenderTransform = new MatrixTransform(m_originMatrix);
      // Slider value 1 is the unzoomed level that every image reset returns to.
      ImageSlider.Value = 1;
      SetPhoto();
    }

    public ICommand OpenHelpCommand => m_openHelpCommand ?? (m_openHelpCommand = new RelayCommand(OpenHelp));

    #endregion Constructors

    #region Event Handler

    /// <summary>
    /// The handler does nothing for a window that is not visible. Otherwise it focuses the layout
    /// root so key presses reach this window, and binds F1 to the help command.
    /// </summary>
    private void PictureSnapshotter_Loaded(object sender, RoutedEventArgs e)
    {
      if (!IsVisible)
      {
        return;
      }

      Keyboard.Focus(LayoutRoot);
      InputBindings.Clear();
      InputBindings.Add(new KeyBinding(OpenHelpCommand, Key.F1, ModifierKeys.None));

      if (!m_arrange)
      {
        return;
      }

      // In arranged mode the window is placed 5 units left of and above the main window's top-left
      // corner, keeping its own width and height.
      double left = Application.Current.MainWindow.Left - 5;
      double top = Application.Current.MainWindow.Top - 5;
      IntPtr wih = new WindowInteropHelper(this).Handle;
      var width = (int)Width;
      var height = (int)Height;
      NativeMethods.MoveWindow(wih, (int)left, (int)top, width, height, false);

      NativeMethods.MoveWindow(wih, (int)left, (int)top, width, height, false);
    }

    private void OpenHelp()
    {
      try
      {
        // The number is passed through unchanged as the help target.
        Messenger.Default.Send(ViewControllerMessage.OpenHelp(164));
      }
      catch (Exception exception)
      {
        Messenger.Default.Send(new Exception(exception.GetDetailedMessage()) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
      }
    }

    /// <summary>
    /// Handles the PreviewKeyDown event of the window.
    /// Allows closing the window with the Escape key.
    /// </summary>
    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
      // Close window with Escape
      if (e.Key == Key.Escape)
      {
        CancelButtonClick(this, new RoutedEventArgs());
        e.Handled = true;
        return;
      }

      // While Alt is held WPF reports Key.System and puts the real key in SystemKey, so every Alt
      // shortcut unwraps it first. Picture shortcuts only fire while their button is visible, so
      // camera mode disables them.
      if ((e.Key == Key.System ? e.SystemKey : e.Key) == Key.L && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt && SelectImageButton?.Visibility == Visibility.Visible)
      {
        SelectImageButtonClick(this, new RoutedEventArgs());
        e.Handled = true;
        return;
      }

      if ((e.Key == Key.System ? e.SystemKey : e.Key) == Key.W && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt && SelectImageFromCameraButton?.Visibility == Visibility.Visible)
      {
        SelectImageFromCameraButtonClick(this, new RoutedEventArgs());
        e.Handled = true;
        return;
      }

      if ((e.Key == Key.System ? e.SystemKey : e.Key) == Key.V && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt && GetImageFromClipboardButton?.Visibility == Visibility.Visible)
      {
        GetImageFromClipboard(this, new RoutedEventArgs());
        e.Handled = true;
        return;
      }

      if ((e.Key == Key.System ? e.SystemKey : e.Key) == Key.D && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt && DeleteImageButton?.Visibility == Visibility.Visible)
      {
        DeleteImageButtonClick(this, new RoutedEventArgs());
        AnnounceToScreenReader(Resource.ScreenReader_PictureDeleted);
        e.Handled = true;
        return;
      }

      // Alt+C and Alt+O have no visibility check and work in either mode.
      if ((e.Key == Key.System ? e.SystemKey : e.Key) == Key.C && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
      {
        CancelButtonClick(this, new RoutedEventArgs());
        e.Handled = true;
        return;
      }

      if ((e.Key == Key.System ? e.SystemKey : e.Key) == Key.O && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
      {
        ConfirmButtonBorderClick(this, new RoutedEventArgs());
        e.Handled = true;
        return;
      }

      if (e.Key == Key.F1)
      {
        AnnounceDialogHelp();
        e.Handled = true;
      }
    }

    private void AnnounceToScreenReader(string message)
    {
      if (!string.IsNullOrEmpty(message))
      {
        // The message is written to both ItemStatus and HelpText so that assistive tools watching
        // either property pick it up.
        AutomationProperties.SetItemStatus(this, message);
        AutomationProperties.SetHelpText(this, message);
      }
    }

    private void AnnounceDialogHelp()
    {
      string message = Resource.ScreenReader_PictureSnapshotterHelpText;
      AnnounceToScreenReader(message);
    }
    #endregion Event Handler

    #region private methods

    /// <summary>
    /// The stored bytes are decoded into a frozen BitmapImage. A null section or an empty photo
    /// leaves the Image empty, and decode errors are sent as an error message instead of being
    /// thrown.
    /// </summary>
    private void SetPhoto()
    {
      try
      {
        byte[] image = null;
        if (m_masterData != null)
        {
          image = m_masterData.Photo;
        }

        if (image == null || image.Length == 0)
        {
          return;
        }
        var myimage = new BitmapImage();
        using (var mem = new MemoryStream(image))
        {
          myimage.BeginInit();
          myimage.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
          // OnLoad reads all pixels during EndInit, so the stream can be disposed when the using
          // block ends; Freeze then makes the bitmap usable from any thread.
          myimage.CacheOption = BitmapCacheOption.OnLoad;
          myimage.UriSource = null;
          myimage.StreamSource = mem;
          myimage.EndInit();
          myimage.Freeze();
        }

        Image.Dispatcher.Invoke(() => Image.Source = myimage);
      }
      catch (Exception exception)
      {
        Messenger.Default.Send(new Exception(exception.GetDetailedMessage()) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
      }
    }

    private void ImageMouseLeftButtonUp(object a_sender, MouseButtonEventArgs a_e)
    {
      Image.ReleaseMouseCapture();
    }

    private void ImageMouseMove(object a_sender, MouseEventArgs a_e)
    {
      // Movement only counts while the image holds mouse capture, so a drag keeps working even
      // when the cursor leaves the image.
      if (Image.IsMouseCaptured)
      {
        var position = a_e.MouseDevice.GetPosition(ImageBorder);

        var matrix = Image.RenderTransform.Value;
        // The new offset is the drag origin plus the mouse travel. For example, origin (10,0),
        // start (50,50) and current (70,40) give offset (30,-10).
        matrix.OffsetX = m_origin.X + (position.X - m_start.X);
        matrix.OffsetY = m_origin.Y + (position.Y - m_start.Y);

        Image.RenderTransform = new MatrixTransform(matrix);
      }
    }

    private void ImageMouseLeftButtonDown(object a_sender, MouseButtonEventArgs a_e)
    {
      // A second button-down during an active drag is ignored, so the recorded start and origin
      // are not overwritten.
      if (Image.IsMouseCaptured)
      {
        return;
      }

      Image.CaptureMouse();

      m_start = a_e.GetPosition(ImageBorder);
      m_origin.X = Image.RenderTransform.Value.OffsetX;
      m_origin.Y = Image.RenderTransform.Value.OffsetY;
    }

    private void OnMouseWheel(object a_sender, MouseWheelEventArgs a_e)
    {
      // Each wheel notch moves the slider by exactly one step, whatever the size of Delta, and the
      // edge checks stop it at the slider limits.
      if (a_e.Delta > 0)
      {
        if (ImageSlider.Value.Equals(ImageSlider.Maximum))
        {
          return;
        }

        ImageSlider.Value += 1;
      }
      else
      {
        if (ImageSlider.Value.Equals(ImageSlider.Minimum))
        {
          return;
        }

        ImageSlider.Value -= 1;
      }
    }

    /// <summary>
    /// Each whole step of slider change multiplies the current transform by 1.1 when growing, or by
    /// its inverse when shrinking. The pivot is the middle of ImageBorder, so zooming keeps the
    /// centre in place. For example, going from 1 to 3 scales by 1.21, and going back to 1 restores
    /// the original scale.
    /// </summary>
    private void OnImageSliderValueChanged(
      object a_sender,
      RoutedPropertyChangedEventArgs<double> a_e)
    {
      var transform = ImageBorder.TransformToAncestor(ImageBorder);
      var rootPoint = transform.Transform(new Point(0, 0));
      var point = new Point(rootPoint.X + ImageBorder.ActualWidth / 2, rootPoint.Y + ImageBorder.ActualHeight / 2);

      var matrix = Image.RenderTransform.Value;
      // The direction check uses old and new values, so the steps are relative to what is shown
      // now rather than absolute levels.
      if (a_e.NewValue > a_e.OldValue)
      {
        var direction = a_e.NewValue - a_e.OldValue;
        for (var i = 0; i < direction; i++)
        {
          matrix.ScaleAtPrepend(1.1, 1.1, point.X, point.Y);
        }
      }
      else
      {
        var direction = a_e.OldValue - a_e.NewValue;
        for (var i = 0; i < direction; i++)
        {
          matrix.ScaleAtPrepend(0.9090909090909091, 0.9090909090909091, point.X, point.Y);
        }
      }

      Image.RenderTransform = new MatrixTransform(matrix);
    }

    private void SelectImageButtonClick(object a_sender, RoutedEventArgs a_args)
    {
      TxtErrorMessage.Text = String.Empty;

      try
      {
        // The filter offers common picture types first and an all-files option second, so a file
        // that is not a picture only fails when it is decoded, and the error shows in
        // TxtErrorMessage.
        var dialog = new OpenFileDialog
        {
          DefaultExt = ".png",
          Filter = $"{Resource.ContactEditor_Pictures} (*.bmp,*.gif,*.jpg,*.jpeg,*.png)|*.bmp;*.gif;*.jpg;*.jpeg;*.png|{Resource.ContactEditor_AllFiles} (*.*)|*.*"
        };
        if (dialog.ShowDialog().GetValueOrDefault())
        {
          ImageSlider.Value = 1;
          // Converting to Bgra32 and rebuilding the bitmap at 96 DPI makes its size in
          // device-independent units equal its pixel size, whatever DPI the file declares.
          var image = new FormatConvertedBitmap(new BitmapImage(new Uri(dialog.FileName)), PixelFormats.Bgra32, null, 0);
          var width = image.PixelWidth;
          var height = image.PixelHeight;
          int bytesPerPixel = 4;
          int bytesPerRow = width * bytesPerPixel;
          var pixel = new byte[bytesPerRow * height];
          image.CopyPixels(pixel, bytesPerRow, 0);

          Image.BeginInit();
          Image.Source = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, pixel, bytesPerRow);
          Image.EndInit();

          // The transform is reset first, so the aspect scaling below starts from identity rather
          // than from the previous picture's pan and zoom.
          Image.RenderTransform = new MatrixTransform(m_originMatrix);
          double normalizeFactor = 0;
          var imageSourcePoint = new Point { X = ImageBorder.ActualWidth / 2, Y = ImageBorder.ActualHeight / 2 };
          // The longer side divided by the shorter gives the scale factor, and the pivot on the
          // shorter axis is divided by that factor. For example, a 400x200 image in a 200x200
          // border gives factor 2 and pivot (100,50). A square image leaves the factor at 0, so no
          // scaling is applied.
          if (height > width)
          {
            normalizeFactor = (double)height / width;
            imageSourcePoint.X = imageSourcePoint.X / normalizeFactor;
          }

          if (width > height)
          {
            normalizeFactor = (double)width / height;
            imageSourcePoint.Y = imageSourcePoint.Y / normalizeFactor;
          }

          if (normalizeFactor > 0)
          {
            var matrix = Image.RenderTransform.Value;
            matrix.ScaleAtPrepend(normalizeFactor, normalizeFactor, imageSourcePoint.X, imageSourcePoint.Y);
            Image.RenderTransform = new MatrixTransform(matrix);
          }
        }
      }
      catch (Exception e)
      {
        TxtErrorMessage.Text = e.GetDetailedMessage();
      }
    }


    /// <summary>
    /// Same reset and aspect scaling as a file pick, but measured in the clipboard image's
    /// device-independent Width and Height. A missing clipboard image shows an error box and leaves
    /// the current picture unchanged.
    /// </summary>
    private void GetImageFromClipboard(object a_sender, RoutedEventArgs a_e)
    {
      try
      {
        if (!Clipboard.ContainsImage())
        {
          var openFileErrorText = Resource.ConfigurationGeneral_PictureSnapshotterGetImageFromClipboardError;
          MessageBox.Show(openFileErrorText, openFileErrorText, MessageBoxButton.OK, MessageBoxImage.Error);
          return;
        }

        ImageSlider.Value = 1;
        Image.BeginInit();
        Image.Source = Clipboard.GetImage();
        Image.EndInit();

        Image.RenderTransform = new MatrixTransform(m_originMatrix);
        double normalizeFactor = 0;
        var imageSourcePoint = new Point { X = ImageBorder.ActualWidth / 2, Y = ImageBorder.ActualHeight / 2 };

        ImageSlider.Value = 1;
        var width = Image.Source.Width;
        var height = Image.Source.Height;

        if (height > width)
        {
          normalizeFactor = height / width;
          imageSourcePoint.X = imageSourcePoint.X / normalizeFactor;
        }

        if (width > height)
        {
          normalizeFactor = width / height;
          imageSourcePoint.Y = imageSourcePoint.Y / normalizeFactor;
        }

        if (normalizeFactor > 0)
        {
          var matrix = Image.RenderTransform.Value;
          matrix.ScaleAtPrepend(normalizeFactor, normalizeFactor, imageSourcePoint.X, imageSourcePoint.Y);
          Image.RenderTransform = new MatrixTransform(matrix);
        }
      }
      catch (Exception e)
      {
        Messenger.Default.Send(new Exception(e.GetDetailedMessage()) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
      }
    }

    private void DeleteImageButtonClick(object a_sender, RoutedEventArgs a_e)
    {
      // The slider goes back to 1 before the transform is replaced, so any scaling applied by a
      // value change ends up on a transform that is then discarded. A null Source is what confirm
      // treats as "remove the photo".
      ImageSlider.Value = 1;
      Image.Source = null;
      Image.RenderTransform = new MatrixTransform(m_originMatrix);
    }

    /// <summary>
    /// In camera mode, confirm captures the frame and returns to image mode without closing.
    /// Otherwise it saves or clears the photo and then closes the dialog.
    /// </summary>
    private async void ConfirmButtonBorderClick(object a_sender, RoutedEventArgs a_args)
    {
      TxtErrorMessage.Text = String.Empty;

      try
      {
        // A hidden ImageBorder is the marker for camera mode, which
        // SelectImageFromCameraButtonClick sets.
        if (ImageBorder.Visibility == Visibility.Hidden)
        {
          CaptureCameraPicture(CameraBorder);
          ImageBorder.Visibility = Visibility.Visible;
          ImageSlider.Visibility = Visibility.Visible;
          SelectImageButton.Visibility = Visibility.Visible;
          SelectImageFromCameraButton.Visibility = Visibility.Visible;
          DeleteImageButton.Visibility = Visibility.Visible;
          GetImageFromClipboardButton.Visibility = Visibility.Visible;
          ConfirmSnapshotBorder.Visibility = Visibility.Collapsed;
          CloseCameraModeBorder.Visibility = Visibility.Collapsed;
          CameraBorder.Visibility = Visibility.Hidden;

          CameraPlayer.IsOn = false;
        }
        else
        {
          if (Image.Source == null) // the image shall be removed from config settings
          {
            if (m_masterData != null)
            {
              // Changes go through a snapshot of the section, which is then committed; the live
              // section object is not edited directly.
              var masterDataSnapShot = m_masterData.GetSnapshot() as CCServerSectionMasterData;
              if (masterDataSnapShot != null)
              {
                masterDataSnapShot.Photo = null;
                await ((CCSectionBase)masterDataSnapShot).CommitChangesAsync(true).ContinueWithThreadPool(false);
              }
            }
          }
          else
          {
            // SnapShotPng handles its own exceptions, so the dialog closes after this even if
            // saving failed; the failure is reported through the messenger.
            await SnapShotPng(ImageBorder);

          }

          Dispatcher.Invoke(() => Close());
        }
      }
      catch (Exception video)
      {
        Dispatcher.Invoke(() => TxtErrorMessage.Text = video.GetDetailedMessage());
      }
    }

    /// <summary>
    /// The current camera view is rendered into a 96 DPI bitmap, which freezes the live frame as a
    /// still image. That image then becomes the picture, with pan and zoom reset.
    /// </summary>
    private void CaptureCameraPicture(UIElement a_source)
    {
      TxtErrorMessage.Text = String.Empty;

      try
      {
        var height = a_source.RenderSize.Height;
        var width = a_source.RenderSize.Width;

        var dpiScale = 1;

        var pictureWidth = width * dpiScale;
        var renderTargetBitmap = new RenderTargetBitmap((int)pictureWidth, (int)(height * dpiScale), 96, 96,
          PixelFormats.Pbgra32);

        var brush = new VisualBrush(a_source);
        var drawingVisual = new DrawingVisual();
        using (var drawingContext = drawingVisual.RenderOpen())
        {
          drawingContext.PushTransform(new ScaleTransform(dpiScale, dpiScale));
          drawingContext.DrawRectangle(brush, null, new Rect(new Point(0, 0), new Point(width, height)));
        }

        renderTargetBitmap.Render(drawingVisual);

        ImageBorder.Visibility = Visibility.Visible;
        Image.RenderTransform = new MatrixTransform(m_originMatrix);
        ImageSlider.Value = 1;
        Image.Source = renderTargetBitmap;

        Image.RenderTransform = new MatrixTransform(m_originMatrix);
        ImageSlider.Value = 1;
      }
      catch (Exception e)
      {
        TxtErrorMessage.Text = e.GetDetailedMessage();
      }
    }

    /// <summary>
    /// The source is rendered at its RenderSize, so the saved picture is exactly what ImageBorder
    /// shows, including the current pan and zoom. The result is encoded as JPEG, committed to a
    /// master-data snapshot, and the committed bytes are broadcast as an ImageSource.
    /// </summary>
    private async Task SnapShotPng(UIElement a_source)
    {
      try
      {
        var height = a_source.RenderSize.Height;
        var width = a_source.RenderSize.Width;

        var dpiScale = 1;
        var pictureWidth = width * dpiScale;

        var renderTargetBitmap = new RenderTargetBitmap((int)pictureWidth, (int)(height * dpiScale), 96, 96, PixelFormats.Pbgra32);

        var brush = new VisualBrush(a_source);
        var drawingVisual = new DrawingVisual();
        using (var drawingContext = drawingVisual.RenderOpen())
        {
          drawingContext.PushTransform(new ScaleTransform(dpiScale, dpiScale));
          drawingContext.DrawRectangle(brush, null, new Rect(new Point(0, 0), new Point(width, height)));
        }

        renderTargetBitmap.Render(drawingVisual);

        using (var memStream = new MemoryStream())
        {
          var encoder = new JpegBitmapEncoder();
          encoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
          encoder.Save(memStream);
          if (m_masterData != null)
          {
            var masterDataSnapShot = m_masterData.GetSnapshot() as CCServerSectionMasterData;
            if (masterDataSnapShot != null)
            {
              // GetBuffer hands over the stream's internal array, so the bytes stored are the
              // encoder output without a separate copy.
              masterDataSnapShot.Photo = memStream.GetBuffer();
              await ((CCSectionBase)masterDataSnapShot).CommitChangesAsync(true).ContinueWithThreadPool(false);
              // The photo is read back after the commit, and nothing is broadcast if it is now
              // null.
              var array = masterDataSnapShot.Photo;
              if (array == null)
              {
                return;
              }

              Messenger.Default.Send(ByteArrayToImage(array), "GeneralViewModelImageSourceProperty");
            }
          }
        }
      }
      catch (ATConnectionException)
      {
        Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
      }
      catch (Exception e)
      {
        Messenger.Default.Send(new Exception(e.GetDetailedMessage()) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
      }
    }

    private static ImageSource ByteArrayToImage(byte[] a_imageData)
    {
      return XPContactToImageConverter.ToBitmapImage(a_imageData, true);
    }

    /// <summary>
    /// Entering camera mode starts the camera, then hides the picture view and all picture buttons,
    /// and shows the camera view with its confirm and close controls.
    /// </summary>
    private void SelectImageFromCameraButtonClick(object a_sender, RoutedEventArgs a_e)
    {
      CameraPlayer.IsOn = true;
      ImageBorder.Visibility = Visibility.Hidden;
      ImageSlider.Visibility = Visibility.Hidden;
      SelectImageButton.Visibility = Visibility.Collapsed;
      SelectImageFromCameraButton.Visibility = Visibility.Collapsed;
      DeleteImageButton.Visibility = Visibility.Collapsed;
      GetImageFromClipboardButton.Visibility = Visibility.Collapsed;
      ConfirmSnapshotBorder.Visibility = Visibility.Visible;
      CloseCameraModeBorder.Visibility = Visibility.Visible;
      CameraBorder.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// This performs the same capture and return to image mode as the camera branch of
    /// ConfirmButtonBorderClick, without saving or closing.
    /// </summary>
    private void ConfirmSnapshotButtonClick(object a_sender, RoutedEventArgs a_e)
    {
      CaptureCameraPicture(CameraBorder);
      ImageBorder.Visibility = Visibility.Visible;
      ImageSlider.Visibility = Visibility.Visible;
      SelectImageButton.Visibility = Visibility.Visible;
      SelectImageFromCameraButton.Visibility = Visibility.Visible;
      DeleteImageButton.Visibility = Visibility.Visible;
      GetImageFromClipboardButton.Visibility = Visibility.Visible;
      ConfirmSnapshotBorder.Visibility = Visibility.Collapsed;
      CloseCameraModeBorder.Visibility = Visibility.Collapsed;
      CameraBorder.Visibility = Visibility.Hidden;

      CameraPlayer.IsOn = false;
    }

    /// <summary>
    /// Camera mode is left without capturing, so the previous picture and its transform stay as
    /// they were.
    /// </summary>
    private void CloseCameraModeButtonClick(object a_sender, RoutedEventArgs a_e)
    {
      ImageBorder.Visibility = Visibility.Visible;
      ImageSlider.Visibility = Visibility.Visible;
      SelectImageButton.Visibility = Visibility.Visible;
      SelectImageFromCameraButton.Visibility = Visibility.Visible;
      DeleteImageButton.Visibility = Visibility.Visible;
      GetImageFromClipboardButton.Visibility = Visibility.Visible;
      ConfirmSnapshotBorder.Visibility = Visibility.Collapsed;
      CloseCameraModeBorder.Visibility = Visibility.Collapsed;
      CameraBorder.Visibility = Visibility.Hidden;

      CameraPlayer.IsOn = false;
    }

    private void CancelButtonClick(object a_sender, RoutedEventArgs a_e)
    {
      // The camera is switched off and stopped, then the reference is cleared, so the null check
      // here and in OnClosing stops the device only once.
      if (CameraPlayer != null)
      {
        CameraPlayer.IsOn = false;
        CameraPlayer.StopDevice();
        CameraPlayer = null;
      }

      Close();
    }

    private void OnClosing(object a_sender, System.ComponentModel.CancelEventArgs a_e)
    {
      if (CameraPlayer != null)
      {
        CameraPlayer.IsOn = false;
        CameraPlayer.StopDevice();
        CameraPlayer = null;
      }
    }
    #endregion private methods
  }
}
