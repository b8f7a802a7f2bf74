using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;

using RawObject = System.Object;

namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// Connector to data sources in XPhoneCommon
	/// </summary>
	internal class XPCMediaConnector<TSource> : IExtension<TSource>
			where TSource: class, IExtensibleObject<TSource>
	{
		/// <summary>
		/// A delegate offering access to properties required for a media
		/// </summary>
		protected readonly Func<XPCMedia, XPCMediaConnector<TSource>, XPCMediaProperty, RawObject> m_getProperty;

		public XPCMediaConnector( ATUri a_constMemberUri = null, Func<XPCMedia, XPCMediaConnector<TSource>, XPCMediaProperty, RawObject> a_getProperty = null )
		{
			// An empty URI marks a generic connector, the one found by the "no URI" search.
			if (a_constMemberUri == null)
				a_constMemberUri = ATUri.Empty;

			ConstMemberUri = a_constMemberUri;
			m_getProperty = a_getProperty;
		}

		public ATUri ConstMemberUri { get; private set; }

		public TSource Source { get; protected set; }

		// Find a connector of the specifiec type:
		public static XPCMediaConnector<TSource> FindConnector(IExtensibleObject<TSource> a_source, XPCMember a_member)
		{
			if (a_source == null)
			{
				return null;
			}
			// Passing no URI skips the URI match, so this picks the first empty-URI connector,
			// else the first connector at all.
			return FindConnector( a_source, (ATUri) null );
		}

		// Find a connector of the specifiec type and a specific id:
		public static XPCMediaConnector<TSource> FindConnector(IExtensibleObject<TSource> a_source, ATUri a_constMemberUri = null, Boolean a_forceUri = true)
		{
			if (a_source == null)
			{
				return null;
			}

			var allConnectors = a_source.Extensions.FindAll<XPCMediaConnector<TSource>>();
			XPCMediaConnector<TSource> connector = null;
			if (a_constMemberUri != null)
			{
				// Find connector with matching URI:
				connector = allConnectors.FirstOrDefault(c => c.ConstMemberUri == a_constMemberUri);
				// With a_forceUri set, a URI that matches nothing returns null instead of falling
				// back to the empty-URI or first connector.
				if (connector != null || a_forceUri)
				{
					return connector;
				}
			}

			// Find connector with no URI:
			connector = allConnectors.FirstOrDefault( c => c.ConstMemberUri.IsEmpty );
			if (connector != null)
			{
				return connector;
			}

			// Find first connector:
			return allConnectors.FirstOrDefault();
		}

		/// <summary>
		/// Fetches a property of the source for the given media
		/// </summary>
		public virtual TProperty GetProperty<TProperty>( XPCMedia a_media, XPCMediaProperty a_property )
		{
			try
			{
				// A fixed member URI always wins over the delegate for ContactUri, so every media
				// on this connector reports the same contact.
				if (a_property == XPCMediaProperty.ContactUri && !ConstMemberUri.IsEmpty)
				{
					return (TProperty) (Object) ConstMemberUri;
				}
				// Use delegate to fetch a property
				if (m_getProperty != null)
				{
					// Getting a property from the real source: 
					var theProperty = m_getProperty( a_media, this, a_property );

					// Validate the received property
					if (theProperty != null)
					{
						// A wrong property type throws here and is caught, giving default instead.
						return (TProperty) theProperty;
					}
				}
			}
			catch (Exception e)
			{
				XPLog.Conversation.ERROR( e );
			}

			return default;
		}

		public int FirePropertyChanged( XPCMediaProperty? a_property = null )
		{
			if (a_property != null)
			{
				return MediaPropertyChanged.SaveInvoke(this, new ATEventArg<object>(a_property.Value));
			}
			else
			{
				// Null data makes each media refresh all its default properties in one batch.
				return MediaPropertyChanged.SaveInvoke(this, new ATEventArg<object>(null));
			}
		}

		public int FirePropertyChanged( params XPCMediaProperty[] a_properties )
		{
			if (a_properties == null)
			{
				// A null array fires nothing and reports 0 handlers.
				return 0;
			}
			else
			{
				// An array is passed as a list, so the media updates all listed properties with
				// notifications suspended.
				return MediaPropertyChanged.SaveInvoke(this, new ATEventArg<object>(a_properties));
			}
		}

		public int FirePropertyChanged( IEnumerable<XPCMediaProperty> a_properties )
		{
			if (a_properties == null)
			{
				return 0;
			}
			else
			{
				return MediaPropertyChanged.SaveInvoke(this, new ATEventArg<object>(a_properties));
			}
		}

		#region IExtension interface
		public virtual void Attach(TSource owner)
		{
			this.Source = owner;
		}

		public virtual void Detach(TSource owner)
		{
			// Keeps the source current at detach time, so the check inside the task clears it only
			// if no new Attach replaced it meanwhile.
			owner = this.Source;
			Task.Run( () =>
			{
				// Notify all medias about removed source:
				this.FirePropertyChanged();
				this.FirePropertyChanged(XPCMediaProperty.ContactUri);
				this.FirePropertyChanged(XPCMediaProperty.ContactUri, XPCMediaProperty.Description);

				if (owner == this.Source)
				{
					this.Source = null;
				}
			} );
		}
		#endregion

		#region // Events ///

		/// <summary>
		/// Signaling property
		/// </summary>
		public event EventHandler<ATEventArg<Object>> MediaPropertyChanged;
	}

		#endregion
}
