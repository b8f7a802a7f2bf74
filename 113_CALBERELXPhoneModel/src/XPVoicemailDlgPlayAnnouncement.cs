/*
 * Drives playback of one voicemail announcement through a server connection and passes the
 * server's playback events back to the dialog. The constructor checks the announcement id, and
 * InitServerAccess must run next, because every public async method and the callback read
 * ServerAccess.UserInfo before doing anything else. InitAsync loads the announcement text,
 * PlayAsync starts playback towards a number, and CancelAsync stops it. The server calls
 * OnEventBackToModel to report button states, which are raised as OnChanged. Dispose releases the
 * connection wrapper.
 */
using System;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.UMS;
using Unity;

namespace CALBEREL.XPhone.Model
{
   public class XPVoicemailDlgPlayAnnouncement: ATPropertyChangedBase, IDisposable, IUMSVoicemailModelConfigCallbackContract
   {
      /// <summary>
      /// Set on the first Dispose so that later calls do nothing.
      /// </summary>
      private bool m_disposed;
      public event EventHandler<XPVoicemailDlgEventArgs> OnChanged;

      public void Dispose()
      {
         Dispose( true );
         GC.SuppressFinalize( this );
      }

      protected virtual void Dispose( bool a_disposing )
      {
         if( !m_disposed )
         {
            m_disposed = true;

            ServerAccess.SafeDispose( a_disposing );
            // Cleared after disposal, so any later method call fails on ServerAccess rather than
            // reaching the server.
            ServerAccess = null;
         }
      }

      /// <summary>
      /// Callback from the server: each info string becomes one XPVoicemailDlgButton, and
      /// a_bLastEvent is passed on as LastEvent.
      /// </summary>
      public void OnEventBackToModel( string a_eventBack, bool a_bLastEvent, string a_infoPlay, string a_infoRecord, string a_infoStop, string a_infoSave, string a_infoCancel )
      {
         try
         {
            XPLog.Configuration.TRACE( "Event for user '{0}', event '{1}'", new object[] { ServerAccess.UserInfo.UcUsername, a_eventBack } );

            XPVoicemailDlgEventArgs args = new XPVoicemailDlgEventArgs { EventBack = a_eventBack, LastEvent = a_bLastEvent, Play = new XPVoicemailDlgButton( a_infoPlay ), Record = new XPVoicemailDlgButton( a_infoRecord ), Stop = new XPVoicemailDlgButton( a_infoStop ), Save = new XPVoicemailDlgButton( a_infoSave ), Cancel = new XPVoicemailDlgButton( a_infoCancel ) };
            XPLog.Configuration.TRACE( "OnChanged {0}", new object[] { args } );
            OnChanged.SaveInvoke( this, args );
         }
         catch( Exception ex )
         {
            XPLog.Configuration.ERROR( ex );
         }
      }

      #region Private members

      private ATContractWrapper<IUMSVoicemailModelConfig> ServerAccess { get; set; }

      #endregion

      #region Instance life cycle

      internal XPVoicemailDlgPlayAnnouncement( XPComponentConfiguration a_component, string a_announcementId )
      {
         // Null is rejected before the length check, which would otherwise throw
         // NullReferenceException.
         if( a_announcementId == null )
         {
            throw (new ArgumentNullException( "a_announcementId" ));
         }

         // Only the length is compared with the 36 characters of a default-format Guid string,
         // such as "00000000-0000-0000-0000-000000000000"; the characters themselves are not
         // validated.
         if( a_announcementId.Length != Guid.Empty.ToString().Length )
         {
            throw new ArgumentException( "Invalid announcement id." );
         }

         Component = a_component;
         AnnouncementId = a_announcementId;
         // Decided once from the id, and later used by InitAsync to skip the text query.
         IsPersonalAnnouncement = UMSVoicemailAnnouncement.IsValidPersonalId( AnnouncementId );
         AnnouncementText = string.Empty;

         ServerAccess = null;
      }

      internal void InitServerAccess( IUnityContainer a_unityContainer )
      {
         try
         {
            XPLog.Configuration.TRACE( "Init server access..." );
            // Registers this instance as the callback contract, so server events arrive in
            // OnEventBackToModel.
            ServerAccess = ATContractWrapper<IUMSVoicemailModelConfig, IUMSVoicemailModelConfigCallbackContract>.Create( a_unityContainer, this );
            XPLog.Configuration.TRACE( "Server access for user '{0}' initialized", new object[] { ServerAccess.UserInfo.UcUsername } );
         }
         catch( Exception ex )
         {
            XPLog.Configuration.ERROR( ex );
            // Rethrown after logging, so a failed setup leaves ServerAccess unset and the caller
            // sees the original exception.
            throw;
         }
      }

      #endregion

      #region Public properties

      public XPComponentConfiguration Component { get; private set; }

      public string AnnouncementId { get; private set; }

      public bool IsPersonalAnnouncement { get; private set; }

      [ATSupportPropertyChangedAttribute]
      public string AnnouncementText
      {
         get { return AutoGet<string>( (string)null ); }
         private set { AutoSet( value ); }
      }

      #endregion

      #region Public methods

      public async Task PlayAsync( string a_numberToCall, string a_numberVMUser )
      {
         try
         {
            // These checks sit inside the try, so a null argument reaches the general catch and
            // surfaces as UMSException rather than ArgumentNullException.
            if( a_numberToCall == null )
            {
               throw new ArgumentNullException( "a_numberToCall" );
            }

            if( a_numberVMUser == null )
            {
               throw new ArgumentNullException( "a_numberVMUser" );
            }

            XPLog.Configuration.TRACE( "Play announcement for user '{0}', number '{1}', announcement '{2}'", new object[] { ServerAccess.UserInfo.UcUsername, a_numberToCall, AnnouncementId } );

            // Connection loss is reported as ATConnectionException and passed through the first
            // catch unchanged, so callers can tell it apart from other failures.
            if( !ServerAccess.IsConnected )
            {
               throw ATConnectionException.ServerNotAvailable();
            }

            await ServerAccess.Interface.PlayAnnouncement( AnnouncementId, a_numberToCall, a_numberVMUser ).ContinueWithThreadPool();
         }
         catch( ATConnectionException ex )
         {
            XPLog.Configuration.ERROR( ex );
            throw;
         }
         catch( Exception ex )
         {
            XPLog.Configuration.ERROR( ex );
            throw new UMSException( ResX.Ids_CannotPlayAnnouncementObj );
         }
      }

      public async Task CancelAsync()
      {
         try
         {
            XPLog.Configuration.TRACE( "Cancel playing announcement for user '{0}'", new object[] { ServerAccess.UserInfo.UcUsername } );

            if( !ServerAccess.IsConnected )
            {
               throw ATConnectionException.ServerNotAvailable();
            }

            // The call only goes out if the connection check above passed.
            await ServerAccess.Interface.Cancel().ContinueWithThreadPool();
         }
         catch( ATConnectionException ex )
         {
            XPLog.Configuration.ERROR( ex );
            throw;
         }
         catch( Exception ex )
         {
            XPLog.Configuration.ERROR( ex );
            throw new UMSException( ResX.Ids_CannotDoActionObj );
         }
      }

      public async Task InitAsync()
      {
         try
         {
            XPLog.Configuration.TRACE( "Init for user '{0}', announcement '{1}'", new object[] { ServerAccess.UserInfo.UcUsername, AnnouncementId } );

            // The connection is checked even for personal announcements, which never query the
            // server.
            if( !ServerAccess.IsConnected )
            {
               throw ATConnectionException.ServerNotAvailable();
            }

            // Personal announcements have no server-side text, so the text is set to empty
            // instead.
            if( IsPersonalAnnouncement )
            {
               AnnouncementText = string.Empty;
               return;
            }

            AnnouncementText = await ServerAccess.Interface.GetAnnouncementText( AnnouncementId ).ContinueWithThreadPool();
         }
         catch( ATConnectionException ex )
         {
            XPLog.Configuration.ERROR( ex );
            throw;
         }
         catch( Exception ex )
         {
            XPLog.Configuration.ERROR( ex );
            throw new UMSException( ResX.Ids_CannotQueryAnnouncementObj );
         }
      }

      #endregion

      #region Property infos

      /// <summary>
      /// Static descriptor of AnnouncementText, built from a lambda rather than a string so that
      /// the property name follows renames.
      /// </summary>
      public static readonly ATPropertyInfo AnnouncementTextProperty = ATPropertyInfo.Create<XPVoicemailDlgPlayAnnouncement>( c => c.AnnouncementText );

      #endregion
   }
}
