/*
 * Watches a dial-parameter configuration tree and re-raises each change as a typed .NET event. The
 * constructor builds one property observer whose nested registrations reach from a config into its
 * dial params, templates, groups and replace tables, and below those into regular-expression
 * lists, their expressions and scripts. Each registered handler forwards to a protected virtual On
 * method, which raises the matching event through ATCSServices.SaveInvoke. The constructor
 * finishes every registration and calls CompleteRegistration before it attaches its optional
 * config. Configs are attached with Add and detached with Remove, and SmartDispose passes disposal
 * on to the observer.
 */
using CALBEREL.Atlas.Model;
using System;
using System.Collections.Specialized;

namespace CALBEREL.Atlas.Telephony.DialParam {
	public class ATTDPConfigObserver : IATSmartDisposable {
		/// <summary>
		/// Holds every registration for the whole tree; the constructor replaces this initial
		/// instance with one created for the supplied synchronization context.
		/// </summary>
		readonly ATPropertyObserver m_observer = ATPropertyObserver.Create( ATPropertyObserver.SourceReference.Strong );

		/// <summary>
		/// a_context is handed straight to the observer. When a_config is null, nothing is watched
		/// until Add is called.
		/// </summary>
		public ATTDPConfigObserver( ATTDPConfig a_config = null, System.Threading.SynchronizationContext a_context = null ) {
			m_observer = ATPropertyObserver.Create( ATPropertyObserver.SourceReference.Strong, a_context: a_context );

			m_observer.RegisterPropertiesHandler<ATTDPConfig>( OnConfigChanged );
			// Each (s,o,c) lambda drops its middle argument and forwards only the source and the
			// change arguments. The second lambda sets up handlers for the DialParams elements and
			// nests the same pattern for their RegExpLists.
			m_observer.RegisterAutoObservableCollectionHandler( ATTDPConfig.DialParamsProperty, a_collectionChanged: ( s,o,c ) => OnDialParamsCollectionChanged( s, c ),
				a_registerCollectionSourceObserver: observerDialParam => {
					observerDialParam.RegisterPropertiesHandler<ATTDPDialParam>( OnDialParamChanged );
					// No collection-changed handler is given here, so adding or removing a whole
					// RegExpList raises no event; only changes inside a list are reported.
					observerDialParam.RegisterAutoObservableCollectionHandler( ATTDPDialParam.RegExpListsProperty, 
						a_registerCollectionSourceObserver: observerRegExpList => {
							observerRegExpList.RegisterAutoObservableCollectionHandler( ATTDPRegExpList.RegExpProperty, a_collectionChanged: ( s,o,c ) => OnRegExpCollectionChanged( s, c ),
								a_registerCollectionSourceObserver: observerRegExp => {
									observerRegExp.RegisterPropertiesHandler<ATTDPRegExp>( OnRegExpChanged );
								}
							);
							// Script changes from dial-param lists and from template lists both
							// end in OnRegExpScriptCollectionChanged, so the sending
							// ATTDPRegExpList is the only thing that tells them apart.
							observerRegExpList.RegisterAutoObservableCollectionHandler( ATTDPRegExpList.ScriptProperty, a_collectionChanged: ( s,o,c ) => OnRegExpScriptCollectionChanged( s, c ),
								a_registerCollectionSourceObserver: observerRegExpScript => {
									observerRegExpScript.RegisterPropertiesHandler<ATTDPRegExpScript>( OnRegExpScriptChanged );
								}
							);
						}
					);
				}
			);
			m_observer.RegisterAutoObservableCollectionHandler( ATTDPConfig.TemplatesProperty, a_collectionChanged: ( s,o,c ) => OnTemplatesCollectionChanged( s, c ),
				a_registerCollectionSourceObserver: observerTemplate => {
					observerTemplate.RegisterPropertiesHandler<ATTDPTemplate>( OnTemplateChanged );
					// Template RegExpLists register only ScriptProperty, not RegExpProperty, so
					// expression edits under a template raise no RegExp events.
					observerTemplate.RegisterAutoObservableCollectionHandler( ATTDPTemplate.RegExpListsProperty,
						a_registerCollectionSourceObserver: observerRegExpList => {
							observerRegExpList.RegisterAutoObservableCollectionHandler( ATTDPRegExpList.ScriptProperty, a_collectionChanged: ( s,o,c ) => OnRegExpScriptCollectionChanged( s, c ),
								a_registerCollectionSourceObserver: observerRegExpScript => {
									observerRegExpScript.RegisterPropertiesHandler<ATTDPRegExpScript>( OnRegExpScriptChanged );
								}
							);
						}
					);
				}
			);
			m_observer.RegisterAutoObservableCollectionHandler( ATTDPConfig.GroupsProperty, a_collectionChanged: ( s,o,c ) => OnGroupsCollectionChanged( s, c ),
				a_registerCollectionSourceObserver: observerGroup => {
					observerGroup.RegisterPropertiesHandler<ATTDPGroup>( OnGroupChanged );
					// Only changes to a group's DialParams membership are reported. No element
					// observer is set up, so property edits on these items raise no GroupChanged
					// event. The reference arguments are passed by position as Weak and Off.
					observerGroup.RegisterAutoObservableCollectionHandler( ATTDPGroup.DialParamsProperty, null, ( s,o,c ) => OnGroupItemsChanged( s, c ), ATPropertyObserver.SourceReference.Weak, ATPropertyObserver.SourceReference.Off );
				}
			);
			m_observer.RegisterAutoObservableCollectionHandler( ATTDPConfig.ReplaceTablesProperty, a_collectionChanged: ( s,o,c ) => OnReplaceTablesCollectionChanged( s, c ),
				a_registerCollectionSourceObserver: observerReplaceTable => {
					observerReplaceTable.RegisterPropertiesHandler<ATTDPReplaceTable>( OnReplaceTableChanged );
					// Same pattern as the groups: changes to table membership raise
					// ReplaceTableItemsChanged, and table entries themselves are not observed.
					observerReplaceTable.RegisterAutoObservableCollectionHandler( ATTDPReplaceTable.TableProperty, null, ( s,o,c ) => OnReplaceTableItemsChanged( s, c ), ATPropertyObserver.SourceReference.Weak, ATPropertyObserver.SourceReference.Off );
				}
			);

			// Runs after every handler is registered and before the optional config is attached,
			// so the first source meets the complete handler tree.
			m_observer.CompleteRegistration();
			if ( a_config != null ) Add( a_config );
		}


		public event EventHandler<PropertiesChangedEventArgs> ConfigChanged;
		/// <summary>
		/// Every On method is virtual, so a subclass can intercept a change before its event is
		/// raised. The changed object is passed as the event sender.
		/// </summary>
		protected virtual void OnConfigChanged( ATTDPConfig a_source, PropertiesChangedEventArgs a_change ) { ATCSServices.SaveInvoke( ConfigChanged, a_source, a_change ); }

		public event EventHandler<PropertiesChangedEventArgs> DialParamChanged;
		protected virtual void OnDialParamChanged( ATTDPDialParam a_source, PropertiesChangedEventArgs a_change ) { ATCSServices.SaveInvoke( DialParamChanged, a_source, a_change ); }

		public event EventHandler<PropertiesChangedEventArgs> GroupChanged;
		protected virtual void OnGroupChanged( ATTDPGroup a_source, PropertiesChangedEventArgs a_change ) { ATCSServices.SaveInvoke( GroupChanged, a_source, a_change ); }

		public event EventHandler<PropertiesChangedEventArgs> TemplateChanged;
		protected virtual void OnTemplateChanged( ATTDPTemplate a_source, PropertiesChangedEventArgs a_change ) { ATCSServices.SaveInvoke( TemplateChanged, a_source, a_change ); }

		public event EventHandler<PropertiesChangedEventArgs> ReplaceTableChanged;
		protected virtual void OnReplaceTableChanged( ATTDPReplaceTable a_source, PropertiesChangedEventArgs a_change ) { ATCSServices.SaveInvoke( ReplaceTableChanged, a_source, a_change ); }

		public event EventHandler<PropertiesChangedEventArgs> RegExpChanged;
		protected virtual void OnRegExpChanged( ATTDPRegExp a_source, PropertiesChangedEventArgs a_change ) { ATCSServices.SaveInvoke( RegExpChanged, a_source, a_change ); }

		public event EventHandler<PropertiesChangedEventArgs> RegExpScriptChanged;
		protected virtual void OnRegExpScriptChanged( ATTDPRegExpScript a_source, PropertiesChangedEventArgs a_change ) { ATCSServices.SaveInvoke( RegExpScriptChanged, a_source, a_change ); }

		/// <summary>
		/// The four top-level collection events pass the owning ATTDPConfig as sender, not the
		/// collection itself.
		/// </summary>
		public event EventHandler<NotifyCollectionChangedEventArgs> DialParamsCollectionChanged;
		protected virtual void OnDialParamsCollectionChanged( ATTDPConfig a_source, NotifyCollectionChangedEventArgs a_change ) { ATCSServices.SaveInvoke( DialParamsCollectionChanged, a_source, a_change ); }

		public event EventHandler<NotifyCollectionChangedEventArgs> GroupsCollectionChanged;
		protected virtual void OnGroupsCollectionChanged( ATTDPConfig a_source, NotifyCollectionChangedEventArgs a_change ) { ATCSServices.SaveInvoke( GroupsCollectionChanged, a_source, a_change ); }

		public event EventHandler<NotifyCollectionChangedEventArgs> TemplatesCollectionChanged;
		protected virtual void OnTemplatesCollectionChanged( ATTDPConfig a_source, NotifyCollectionChangedEventArgs a_change ) { ATCSServices.SaveInvoke( TemplatesCollectionChanged, a_source, a_change ); }

		public event EventHandler<NotifyCollectionChangedEventArgs> ReplaceTablesCollectionChanged;
		protected virtual void OnReplaceTablesCollectionChanged( ATTDPConfig a_source, NotifyCollectionChangedEventArgs a_change ) { ATCSServices.SaveInvoke( ReplaceTablesCollectionChanged, a_source, a_change ); }

		public event EventHandler<NotifyCollectionChangedEventArgs> GroupItemsChanged;
		/// <summary>
		/// The sender is the ATTDPGroup whose DialParams collection changed.
		/// </summary>
		protected virtual void OnGroupItemsChanged( ATTDPGroup a_source, NotifyCollectionChangedEventArgs a_change ) { ATCSServices.SaveInvoke( GroupItemsChanged, a_source, a_change ); }

		public event EventHandler<NotifyCollectionChangedEventArgs> ReplaceTableItemsChanged;
		protected virtual void OnReplaceTableItemsChanged( ATTDPReplaceTable a_source, NotifyCollectionChangedEventArgs a_change ) { ATCSServices.SaveInvoke( ReplaceTableItemsChanged, a_source, a_change ); }

		public event EventHandler<NotifyCollectionChangedEventArgs> RegExpCollectionChanged;
		/// <summary>
		/// The sender is the ATTDPRegExpList that owns the changed collection, which could sit
		/// under a dial param.
		/// </summary>
		protected virtual void OnRegExpCollectionChanged( ATTDPRegExpList a_source, NotifyCollectionChangedEventArgs a_change ) { ATCSServices.SaveInvoke( RegExpCollectionChanged, a_source, a_change ); }

		public event EventHandler<NotifyCollectionChangedEventArgs> RegExpScriptCollectionChanged;
		protected virtual void OnRegExpScriptCollectionChanged( ATTDPRegExpList a_source, NotifyCollectionChangedEventArgs a_change ) { ATCSServices.SaveInvoke( RegExpScriptCollectionChanged, a_source, a_change ); }


		/// <summary>
		/// A null config is rejected before it reaches the observer.
		/// </summary>
		public void Add( ATTDPConfig a_config ) {
			if ( a_config == null )
				throw new ArgumentNullException( "a_config" );

			// The config is attached with a Weak source reference, while the observer itself was
			// created with Strong.
			m_observer.TryAddSource( a_config, ATPropertyObserver.SourceReference.Weak );
		}

		/// <summary>
		/// Detaches a config that was attached earlier; a null config throws, like in Add.
		/// </summary>
		public void Remove( ATTDPConfig a_config ) {
			if ( a_config == null )
				throw new ArgumentNullException( "a_config" );

			m_observer.RemoveSource( a_config );
		}

		/// <summary>
		/// Forwards disposal to the single observer that holds every registration made in the
		/// constructor.
		/// </summary>
		public void SmartDispose() {
			m_observer.SmartDispose();
		}
	}
}
