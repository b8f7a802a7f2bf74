/*
 * Embeds the AxVoiceMailPlayer ActiveX host in a WPF control and drives it from the FileName
 * dependency property. A change of file name de-initializes the player if a file was loaded,
 * creates the hosted player on the first non-empty name, and initializes it with the new file.
 * Creation writes a Version value into a property bag by reflection, gives it to the player as its
 * initial state, and places the player in ControlPlacementTarget. Unload and Dispose both release
 * and dispose the player; m_isCreated stays true afterwards, so no new player is created.
 */
using CALBEREL.Atlas;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using AxHost = System.Windows.Forms.AxHost;

namespace CALBEREL.XPhone.View.Forms
{
    /// <summary>
    /// Interaktionslogik für CtrlVoiceMailPlayer.xaml
    /// </summary>
    // ReSharper disable once RedundantExtendsListEntry
    // ReSharper disable once UnusedMember.Global
    public sealed partial class CtrlVoiceMailPlayer : UserControl, IDisposable
    {
        /// <summary>
        /// Registered under the name FileName, which the FileName wrapper property reads and
        /// writes; WPF calls FileNameChanged when the value changes.
        /// </summary>
        public static readonly DependencyProperty VoiceMailFileNameProperty = DependencyProperty.Register(
             "FileName",
             typeof(string),
             typeof(CtrlVoiceMailPlayer), new PropertyMetadata(null, FileNameChanged));

        private static void FileNameChanged(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs a_dependencyPropertyChangedEventArgs)
        {

            try
            {
                Log.Write.TRACE("CtrlVoiceMailPlayer.FileNameChanged: oldFilename: {0} newfilename: {1}.", a_dependencyPropertyChangedEventArgs.OldValue, a_dependencyPropertyChangedEventArgs.NewValue);

                if (a_dependencyPropertyChangedEventArgs.OldValue == a_dependencyPropertyChangedEventArgs.NewValue)
                {
                    return;
                }

                var ctrlVoiceMailPlayer = a_dependencyObject as CtrlVoiceMailPlayer;
                if (ctrlVoiceMailPlayer == null)
                {
                    return;
                }

                // A previously loaded non-empty file is unloaded first, but only once the player
                // exists; before creation there is nothing to unload.
                if (!String.IsNullOrEmpty(a_dependencyPropertyChangedEventArgs.OldValue as string))
                {
                    if ((ctrlVoiceMailPlayer.m_isCreated && ctrlVoiceMailPlayer.m_voiceMailPlayer != null))
                    {
                        Log.Write.TRACE("CtrlVoiceMailPlayer.FileNameChanged: DeInit().");
                        ctrlVoiceMailPlayer.m_voiceMailPlayer.DeInit();
                    }
                }

                // Clearing the file name stops after the unload, without creating the player.
                if (String.IsNullOrEmpty(a_dependencyPropertyChangedEventArgs.NewValue as string))
                {
                    return;
                }

                // The player is created on the first non-empty file name. Creation can still leave
                // it null, in design mode or when construction throws, and the null check below
                // catches that.
                if (!ctrlVoiceMailPlayer.m_isCreated)
                {
                    Log.Write.TRACE("CtrlVoiceMailPlayer.FileNameChanged: Create.");
                    ctrlVoiceMailPlayer.CreateVoiceMailPlayer();
                }

                if (ctrlVoiceMailPlayer.m_voiceMailPlayer == null)
                {
                    return;
                }

                Log.Write.TRACE("CtrlVoiceMailPlayer.FileNameChanged: Init. ControlPlacementTarget.IsVisible={0} WinFormsControl.Visible={1},", ctrlVoiceMailPlayer.ControlPlacementTarget.IsVisible, ctrlVoiceMailPlayer.m_voiceMailPlayer.Visible);
                ctrlVoiceMailPlayer.m_voiceMailPlayer.Init((string)a_dependencyPropertyChangedEventArgs.NewValue);
            }
            catch (Exception ex)
            {
                Log.Write.TRACE(ex);
            }
        }

        // ReSharper disable once FieldCanBeMadeReadOnly.Local
        // ReSharper disable once ConvertToConstant.Local
        private bool m_isCreated;
        /// <summary>
        /// Null until creation and again after CleanUp.
        /// </summary>
        private AxVoiceMailPlayer m_voiceMailPlayer;
        public CtrlVoiceMailPlayer()
        {
            InitializeComponent();
        }

        public string FileName { get => (string)GetValue(VoiceMailFileNameProperty); set => SetValue(VoiceMailFileNameProperty, value); }

        // ReSharper disable once UnusedMember.Local
        private void OnUnloaded(object a_sender, RoutedEventArgs a_e) => CleanUp();

        /// <summary>
        /// Releases the runtime wrapper if the player is a COM object, then disposes it and clears
        /// the field, so later file-name changes find no player.
        /// </summary>
        private void CleanUp()
        {
            try
            {
                if (m_voiceMailPlayer != null)
                {
                    if (m_voiceMailPlayer != null && Marshal.IsComObject(m_voiceMailPlayer))
                    {
                        Marshal.ReleaseComObject(m_voiceMailPlayer);
                    }
                    ATCSServices.SafeDispose(m_voiceMailPlayer);
                    m_voiceMailPlayer = null;
                }
            }
            catch (Exception)
            {
            }
        }

        private void CreateVoiceMailPlayer()
        {
            try
            {
                // In the designer no player is created, and m_isCreated stays false.
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }

                if (m_isCreated)
                {
                    return;
                }
                // The flag is set before construction and again on failure, so a failed attempt is
                // not retried.
                m_isCreated = true;
                m_voiceMailPlayer = new AxVoiceMailPlayer();
                SetPropertyBagSettingsToV5(m_voiceMailPlayer);

                ControlPlacementTarget.Child = m_voiceMailPlayer;
            }
            catch (Exception ex)
            {
                m_isCreated = true;
                Log.Write.TRACE(ex);
            }
        }

        /// <summary>
        /// Builds AxHost's internal property-bag stream by reflection, writes one Version entry and
        /// wraps the bag in an AxHost.State that becomes the player's OcxState. If either
        /// constructor is not found, the player keeps its default state.
        /// </summary>
        private void SetPropertyBagSettingsToV5(AxVoiceMailPlayer a_voiceMailPlayer)
        {
            try
            {
                var reflectionPermission = new ReflectionPermission(ReflectionPermissionFlag.MemberAccess);
                // The asserted member-access permission covers the non-public reflection below,
                // and the finally block reverts it whatever happens.
                reflectionPermission.Assert();

                var t = typeof(AxHost).GetNestedType("PropertyBagStream", BindingFlags.NonPublic);

                var pbConstructor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
                if (pbConstructor == null)
                {
                    return;
                }
                var pb = pbConstructor.Invoke(null);

                // The write method is an explicit interface implementation, so it is looked up by
                // its interface-qualified name; if it is not found, the bag stays empty but is
                // still used.
                var write = t.GetMethod("System.Windows.Forms.UnsafeNativeMethods.IPropertyBag.Write", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
                write?.Invoke(pb, new object[] { "Version", "V5.WPF" });

                var stateConstructor = typeof(AxHost.State).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null,
                   new[] { t }, null);
                if (stateConstructor == null)
                {
                    return;
                }

                a_voiceMailPlayer.OcxState = (AxHost.State)(stateConstructor.Invoke(new[] { pb }));
            }
            catch (Exception ex)
            {
                Log.Write.TRACE(ex);
            }
            finally
            {
                try
                {
                    CodeAccessPermission.RevertAssert();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Swallows any failure from CleanUp, so disposal never throws.
        /// </summary>
        public void Dispose()
        {
            try
            {
                CleanUp();
            }
            catch (Exception)
            {
            }
        }
    }
}
