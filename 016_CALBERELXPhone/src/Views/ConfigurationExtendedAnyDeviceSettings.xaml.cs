using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Views
{
	/// <summary>
	/// Interaction logic for ConfigurationExtendedAnyDeviceSettings.xaml
	/// </summary>
	public partial class ConfigurationExtendedAnyDeviceSettings : XWindow
	{
		/// <summary>
		/// Registers a dependency property as backing store for the Model property.
		/// </summary>
		public static readonly DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(XPhoneClient), typeof(ConfigurationExtendedAnyDeviceSettings));

		/// <summary>
		/// Registers a dependency property as backing store for the Logger property.
		/// </summary>
		public static readonly DependencyProperty LoggerProperty = DependencyProperty.Register("Logger", typeof(IATLog), typeof(ConfigurationExtendedAnyDeviceSettings));


		/// <summary>
		/// Gets or sets the Model.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the Model."), System.ComponentModel.Category("CALBEREL Additional")]
		public XPhoneClient Model
		{
			get { return (XPhoneClient)GetValue(ModelProperty); }
			set { SetValue(ModelProperty, value); }
		}

		/// <summary>
		/// Gets or sets the IATLog.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the IATLog."), System.ComponentModel.Category("CALBEREL Additional")]
		public IATLog Logger
		{
			get { return (IATLog)GetValue(LoggerProperty); }
			set { SetValue(LoggerProperty, value); }
		}


		/// <summary>
		/// Records each editable text box given a handler so OnUnloaded can remove exactly those
		/// handlers.
		/// </summary>
		private readonly List<TextBox> m_subscribedTextBoxes = new List<TextBox>();

		/// <summary>
		/// Initializes a new instance of the ConfigurationExtendedAnyDeviceSettings class.
		/// </summary>
		public ConfigurationExtendedAnyDeviceSettings()
		{
			InitializeComponent();
			Loaded += OnLoaded;
			Unloaded += OnUnloaded;
		}

		/// <summary>
		/// Handles the Loaded event of the screen.
		/// </summary>
		/// <param name="sender">Object that triggered the event.</param>
		/// <param name="e">Event arguments.</param>
		void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Initialize enhanced accessibility mode at control load time
			IsEnhancedAccessibility = AccessibilityHelper.IsEnhancedAccessibilityActivated();
			
			// Apply enhanced focus visual style if enhanced accessibility mode is active
			if (IsEnhancedAccessibility)
			{
				AccessibilityHelper.ApplyEnhancedFocusVisualStyleToChildren(this);
			}
		}

		/// <summary>
		/// Handles the Unloaded event of the screen.
		/// </summary>
		/// <param name="sender">Object that triggered the event.</param>
		/// <param name="e">Event arguments.</param>
		void OnUnloaded(object sender, RoutedEventArgs e)
		{
			// Unsubscribe all ContextMenuOpening events and clear the list
			foreach (var textBox in m_subscribedTextBoxes)
			{
				// Handlers are removed before the list is cleared so no text box keeps a reference
				// to this window.
				textBox.ContextMenuOpening -= TxtboxOnContextMenuOpening;
			}
			m_subscribedTextBoxes.Clear();

			// Unsubscribe from loaded and unloaded events
			Loaded -= OnLoaded;
			Unloaded -= OnUnloaded;
		}

		/// <summary>
		/// Event handler for ComboBox Loaded event to set the default ContextMenu on the inner TextBox of the ComboBox template.
		/// </summary>
		/// <param name="sender">The ComboBox control.</param>
		/// <param name="e">Event arguments.</param>
		private void ComboBox_OnLoaded(object sender, RoutedEventArgs e)
		{
			var comboBox = sender as ComboBox;
			if (comboBox != null && comboBox.IsEditable)
			{
				// Force tab navigation to the children only and not let the combobox receive focus from keyboard navigation. From accessibility perspective, the textbox child shall be the tab stop.
				comboBox.IsTabStop = false;

				// Apply template to ensure it's loaded
				comboBox.ApplyTemplate();
				var template = comboBox.Template;
				// The hard cast throws if the template part is some other type; a missing part
				// just returns null.
				var textBox = (TextBox)template.FindName("PART_EditableTextBox", comboBox);
				if (textBox != null)
				{
					// Remove previous handler if exists and set default context menu
					textBox.ContextMenuOpening -= TxtboxOnContextMenuOpening;
					textBox.ContextMenu = new CommandsContextMenu();
					textBox.ContextMenuOpening += TxtboxOnContextMenuOpening;

					// Track the subscribed TextBox for unsubscribe
					if (!m_subscribedTextBoxes.Contains(textBox))
					{
						m_subscribedTextBoxes.Add(textBox);
					}
				}
			}
		}

		/// <summary>
		/// Event handler for context menu opening to set CommandsContextMenu and update it.
		/// </summary>
		/// <param name="sender">The TextBox that triggered the context menu.</param>
		/// <param name="e">Event arguments.</param>
		private void TxtboxOnContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			var txtBox = sender as TextBox;
			if (txtBox != null)
			{
				// Add Copy, Paste, Cut items to context menu
				txtBox.ContextMenu = new CommandsContextMenu();
				// This needs XPConfigModel.Init to have run, or Instance is null.
				ControlHelper.CreateCommandsContextMenu(txtBox, XPConfigModel.Instance.Main.CommandManager);
			}
		}
	}
}
