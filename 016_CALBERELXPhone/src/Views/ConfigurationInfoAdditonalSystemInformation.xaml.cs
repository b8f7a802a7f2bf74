using System;
using System.Windows;
using System.Windows.Controls;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Views
{
	/// <summary>
	/// Interaction Logic for ConfigurationInfoAdditonalSystemInformation.xaml
	/// </summary>
	internal partial class ConfigurationInfoAdditonalSystemInformation : XWindow
	{
		/// <summary>
		/// Initializes a new instance of the ConfigurationInfoAdditonalSystemInformation class.
		/// </summary>
		internal ConfigurationInfoAdditonalSystemInformation()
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
			// Unsubscribe from loaded and unloaded events
			Loaded -= OnLoaded;
			Unloaded -= OnUnloaded;
		}
	}
}
