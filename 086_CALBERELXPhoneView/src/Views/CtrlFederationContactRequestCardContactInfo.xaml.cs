/*
 * Shows a federation contact request's contact details and reads the enhanced-accessibility
 * setting once when created. SmartDispose clears the presence control's contact and ignores any
 * exception this raises.
 */
using System;
using System.Windows.Controls;
using CALBEREL.Atlas;
using CALBEREL.XPhone.ViewModel;

namespace CALBEREL.XPhone.View.Views; 

/// <summary>
/// Interaction logic for CtrlFederationContactRequestCardContactInfo.xaml
/// </summary>
public partial class CtrlFederationContactRequestCardContactInfo : UserControl, IATSmartDisposable
{
    public CtrlFederationContactRequestCardContactInfo()
    {
        InitializeComponent();
        IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
    }
    
    public bool IsEnhancedAccessibility { get; }
    
    public void SmartDispose()
    {
        try
        {
            ContactPresence.Contact = null;
        }
        catch( Exception )
        {

        }
    }
}
