/*
 * Shows a presence icon by pointing an Image's Source at a named resource, built from a status
 * word and a size suffix. For ringing and external-speaking states it hides the image and binds a
 * Border's opacity to OpacityAnimationController instead. The Status icon, or DefaultStatusIcon
 * when Status is null, is applied first. PresenceState is then applied on top and overwrites the
 * source for each state it maps. m_isTemplateApplied holds back Status updates until the template
 * is applied or the control loads with an Image. Unloading clears the opacity binding and the
 * flag.
 */
using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Extensions;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CALBEREL.XPhone.Classes;
using System.Windows.Data;

namespace CALBEREL.XPhone.Controls
{
	/// <summary>
	/// Represents a viewer control for a presence status. Usage example:
	/// &lt;controls:PresenceViewer Status="{Binding YourDataContextStatusPropertyPath}" /&gt;
	/// </summary>
	[Description("Presence status viewer control.")]
	[Category("CALBEREL Additional")]
	public sealed class PresenceViewer : Control
	{
		/// <summary>
		/// Set after OnApplyTemplate or when loaded again, and cleared on unload; Status changes before
		/// that are ignored because there is no Image to update yet.
		/// </summary>
		private bool m_isTemplateApplied;
		/// <summary>
		/// Border currently carrying the opacity binding, so OnUnloaded can clear that exact
		/// element. It is null whenever UpdatePresenceState has cleared the binding.
		/// </summary>
		private Border m_cachedBorder;

		/// <summary>
		/// Only Status and PresenceState have change callbacks. New values of DefaultStatusIcon,
		/// IsTallImage and IsNarrow are used only on the next update triggered by Status,
		/// PresenceState, the template or loading.
		/// </summary>
		public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(AUPAppointmentStatus), typeof(PresenceViewer), new PropertyMetadata(null, OnStatusChanged));
		public static readonly DependencyProperty DefaultStatusIconProperty = DependencyProperty.Register("DefaultStatusIcon", typeof(AUPStatusIcon?), typeof(PresenceViewer), new PropertyMetadata(null));
		public static readonly DependencyProperty IsTallImageProperty = DependencyProperty.Register("IsTallImage", typeof(bool), typeof(PresenceViewer), new PropertyMetadata(false));
		public static readonly DependencyProperty IsNarrowProperty = DependencyProperty.Register("IsNarrow", typeof(bool), typeof(PresenceViewer), new PropertyMetadata(false));

		/// <summary>
		/// Default Offline means a fresh control shows the not-available icon until a
		/// state arrives.
		/// </summary>
		public static readonly DependencyProperty PresenceStateProperty = DependencyProperty.Register("PresenceState", typeof(XPContactAdvancedPresenceState), typeof(PresenceViewer), new PropertyMetadata(XPContactAdvancedPresenceState.Offline, OnPresenceStateChanged));

		static PresenceViewer()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(PresenceViewer), new FrameworkPropertyMetadata(typeof(PresenceViewer)));
		}

		public PresenceViewer()
		{
			// OnUnloaded detaches itself, so OnLoaded attaches it again on each reload.
			Unloaded += OnUnloaded;
			Loaded += OnLoaded;
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Skips the first load after OnApplyTemplate, where the flag is already set, and any
			// load where no Image exists yet.
			if (m_isTemplateApplied || this.FindVisualChild<Image>() == null)
			{
				return;
			}
			// Removing before adding keeps a single subscription even if the handler was still
			// attached.
			Unloaded -= OnUnloaded;
			Unloaded += OnUnloaded;
			m_isTemplateApplied = true;
			if (Status != null)
			{
				UpdateControl(IsTallImage, IsNarrow);
			}
			else
			{
				UpdateDefaultStatusControl(IsTallImage, IsNarrow);
			}
		}

		/// <summary>
		/// Clears the Opacity binding so the unloaded border stops following the shared animation
		/// controller. The handler detaches itself; OnLoaded attaches it again when the control is
		/// loaded again.
		/// </summary>
		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			// Prefers the cached border that received the binding. Otherwise it clears opacity on
			// whatever Border the lookup returns.
			if (m_cachedBorder != null)
			{
				m_cachedBorder.ClearValue(UIElement.OpacityProperty);
				m_cachedBorder = null;
			}
			else
			{
				Border border = this.FindVisualChild<Border>();
				bool assigned = border != null;
				if (assigned)
				{
					border.ClearValue(UIElement.OpacityProperty);
				}
			}
			Unloaded -= OnUnloaded;
			m_isTemplateApplied = false;
		}

		private static void OnStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
		{
			var presenceViewer = d as PresenceViewer;
			// Before the template is applied the change is dropped. OnApplyTemplate or OnLoaded
			// read Status later anyway.
			bool assigned = presenceViewer != null && presenceViewer.m_isTemplateApplied;
			if (assigned)
			{
				presenceViewer.UpdateControl(presenceViewer.IsTallImage, presenceViewer.IsNarrow);
			}
		}

		/// <summary>
		/// Gets/Sets the status to be displayed.
		/// </summary>
		[Description("Gets/Sets the status to be displayed.")]
		[Category("CALBEREL Additional")]
		public AUPAppointmentStatus Status
		{
			get { return (AUPAppointmentStatus)GetValue(StatusProperty); }
			set { SetValue(StatusProperty, value); }
		}

		/// <summary>
		/// Gets/Sets the default status icon to be displayed is Status property is null.
		/// </summary>
		[Description("Gets/Sets the default status icon to be displayed is Status property is null.")]
		[Category("CALBEREL Additional")]
		public AUPStatusIcon? DefaultStatusIcon
		{
			get { return (AUPStatusIcon?)GetValue(DefaultStatusIconProperty); }
			set { SetValue(DefaultStatusIconProperty, value); }
		}

		/// <summary>
		/// Specifies whether the presence status icon is tall and thin or small square.
		/// </summary>
		[Description("Specifies whether the presence status icon is tall and thin or small square.")]
		[Category("CALBEREL Additional")]
		public bool IsTallImage
		{
			get { return (bool)GetValue(IsTallImageProperty); }
			set { SetValue(IsTallImageProperty, value); }
		}

		/// <summary>
		/// Specifies whether the small presence status icon is narrowed. This has effect only if IsTallImage is false.
		/// </summary>
		[Description("Specifies whether the small presence status icon is narrowed. This has effect only if IsTallImage is false.")]
		[Category("CALBEREL Additional")]
		public bool IsNarrow
		{
			get { return (bool)GetValue(IsNarrowProperty); }
			set { SetValue(IsNarrowProperty, value); }
		}

		private static void OnPresenceStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
		{
			var presenceViewer = d as PresenceViewer;
			if (presenceViewer != null)
			{
				// Unlike Status, PresenceState changes do not check m_isTemplateApplied; only the
				// presence of an Image matters.
				Image image = presenceViewer.FindVisualChild<Image>();
				if (image == null)
				{
					return;
				}

				// Only the presence layer is reapplied. The Status icon is not set again, but
				// every mapped state overwrites the source anyway.
				presenceViewer.UpdatePresenceState(image, presenceViewer.IsNarrow);
			}
		}

		/// <summary>
		/// Gets/Sets the contatc's advanced presence state.
		/// </summary>
		[Description("Gets/Sets the contatc's advanced presence state.")]
		[Category("CALBEREL Additional")]
		public XPContactAdvancedPresenceState PresenceState
		{
			get { return (XPContactAdvancedPresenceState)GetValue(PresenceStateProperty); }
			set { SetValue(PresenceStateProperty, value); }
		}

		/// <summary>
		/// The icon is applied before the flag is set, so Status changes raised from here on update
		/// the image.
		/// </summary>
		public override void OnApplyTemplate()
		{
			if (Status != null)
			{
				UpdateControl(IsTallImage, IsNarrow);
			}
			else
			{
				UpdateDefaultStatusControl(IsTallImage, IsNarrow);
			}

			m_isTemplateApplied = true;
			base.OnApplyTemplate();
		}

		private void UpdateControl(bool isTallImage, bool isNarrowImage)
		{
			var image = this.FindVisualChild<Image>();
			// With Status null nothing changes here; callers take the DefaultStatusIcon path
			// instead.
			if (image != null && Status != null)
			{
				SetImageSource(image, Status.Icon, isTallImage, isNarrowImage);
				UpdatePresenceState(image, isNarrowImage);
			}
		}

		private void UpdateDefaultStatusControl(bool isTallImage, bool isNarrowImage)
		{
			var image = this.FindVisualChild<Image>();
			if (image != null)
			{
				SetImageSource(image, DefaultStatusIcon, isTallImage, isNarrowImage);
				UpdatePresenceState(image, isNarrowImage);
			}
		}

		private static void SetImageSource(Image image, AUPStatusIcon? icon, bool isTallImage, bool isNarrowImage)
		{
			// Tall wins over narrow. For example, Busy with IsTallImage false and IsNarrow true
			// gives "StatusBusyNarrowGraphic". SetResourceReference keeps the source following
			// that resource key if the resource changes.
			string imageSourceExtension = isTallImage ? "Graphic" : (isNarrowImage ? "NarrowGraphic" : "MinGraphic");
			// A null icon and any unlisted icon value both fall back to the not-available
			// resource.
			if (icon != null)
			{
				switch (icon)
				{
					case AUPStatusIcon.Online:
						image.SetResourceReference(Image.SourceProperty, "StatusAvailable" + imageSourceExtension);
						break;
					case AUPStatusIcon.Offline:
						image.SetResourceReference(Image.SourceProperty, "StatusNotAvailable" + imageSourceExtension);
						break;
					case AUPStatusIcon.DoNotDisturb:
						image.SetResourceReference(Image.SourceProperty, "StatusDoNotDisturb" + imageSourceExtension);
						break;
					case AUPStatusIcon.Busy:
						image.SetResourceReference(Image.SourceProperty, "StatusBusy" + imageSourceExtension);
						break;
					case AUPStatusIcon.Away:
						image.SetResourceReference(Image.SourceProperty, "StatusAbsent" + imageSourceExtension);
						break;
					default:
						image.SetResourceReference(Image.SourceProperty, "StatusNotAvailable" + imageSourceExtension);
						break;
				}
			}
			else
			{
				image.SetResourceReference(Image.SourceProperty, "StatusNotAvailable" + imageSourceExtension);
			}
		}

		/// <summary>
		/// The suffix here reads the IsTallImage property rather than a parameter, while narrowness
		/// comes from the argument. Each listed state except the ringing/external ones shows the
		/// image, sets its resource and clears the border's opacity binding. A state not listed
		/// leaves the image and border as they were.
		/// </summary>
		private void UpdatePresenceState(Image image, bool isNarrowImage)
		{
			var border = this.FindVisualChild<Border>();
			string imageSourceExtension = IsTallImage ? "Graphic" : (isNarrowImage ? "NarrowGraphic" : "MinGraphic");
			// For example, PresenceState SpeakingInternal with IsTallImage true sets
			// "StatusBusyGraphic", replacing whatever the Status icon had chosen.
			switch (PresenceState)
			{
				case XPContactAdvancedPresenceState.Online:
					image.Visibility = Visibility.Visible;
					image.SetResourceReference(Image.SourceProperty, "StatusAvailable" + imageSourceExtension);

					if (border != null)
					{
						border.ClearValue(UIElement.OpacityProperty);
						m_cachedBorder = null;
					}
					break;
				case XPContactAdvancedPresenceState.Offline:
					image.Visibility = Visibility.Visible;
					image.SetResourceReference(Image.SourceProperty, "StatusNotAvailable" + imageSourceExtension);

					if (border != null)
					{
						border.ClearValue(UIElement.OpacityProperty);
						m_cachedBorder = null;
					}
					break;
				case XPContactAdvancedPresenceState.DoNotDisturb:
					image.Visibility = Visibility.Visible;
					image.SetResourceReference(Image.SourceProperty, "StatusDoNotDisturb" + imageSourceExtension);

					if (border != null)
					{
						border.ClearValue(UIElement.OpacityProperty);
						m_cachedBorder = null;
					}
					break;
				case XPContactAdvancedPresenceState.Busy:
				case XPContactAdvancedPresenceState.SpeakingInternal:
				case XPContactAdvancedPresenceState.CAPS_IN_A_CONFERENCE_CALL:
					image.Visibility = Visibility.Visible;
					image.SetResourceReference(Image.SourceProperty, "StatusBusy" + imageSourceExtension);

					if (border != null)
					{
						border.ClearValue(UIElement.OpacityProperty);
						m_cachedBorder = null;
					}
					break;
				case XPContactAdvancedPresenceState.Away:
					image.Visibility = Visibility.Visible;
					image.SetResourceReference(Image.SourceProperty, "StatusAbsent" + imageSourceExtension);

					if (border != null)
					{
						border.ClearValue(UIElement.OpacityProperty);
						m_cachedBorder = null;
					}
					break;
				case XPContactAdvancedPresenceState.RingingInternal:
				case XPContactAdvancedPresenceState.RingingExternal:
				case XPContactAdvancedPresenceState.SpeakingExternal:
					// The image is collapsed, so the border alone carries the visual while its
					// opacity follows the controller.
					image.Visibility = Visibility.Collapsed;

					if (border != null)
					{

						// OneWay binding to the Opacity of the instance returned by
						// OpacityAnimationController.GetInstance(). Changes on the controller flow
						// into the border, never back.
						border.SetBinding(UIElement.OpacityProperty, new Binding()
						{
							Path = new PropertyPath("Opacity"),
							Source = OpacityAnimationController.GetInstance(),
							Mode = BindingMode.OneWay
						});
						// Cached so OnUnloaded clears the binding on this exact border without
						// searching again.
						m_cachedBorder = border;
					}
					break;
			}
		}
	}
}
