using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using System.Collections.Generic;
using System.Linq;


namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// Supplies the contact card media buttons. Commands are offered only for
	/// XPContactCard; every other context type gets an empty list.
	/// </summary>
	public class XPContactCardCommandProvider : IXPCommandProvider<XPContactCard>
	{
		// Static fields 
		private static readonly Dictionary<System.Type, ATCommandId[]> m_allCommandIds = new Dictionary<System.Type, ATCommandId[]> 
		{
			{ typeof(XPContactCard),
				new[] {
					ATCommandId.ContactCardMediaButtonDial,
                    ATCommandId.ContactCardMediaButtonOpenChat,
					ATCommandId.ContactCardMediaButtonOpenVideo,
				}
            }
        };


		/// <summary>
		/// Returns the list of the supported command identifiers by the corresponding context type
		/// </summary>
		/// <param name="a_contextType">Type of the corresponding context</param>
		/// <returns>list of supported command identifiers</returns>
		public IReadOnlyList<ATCommandId> GetSupportedCommands(System.Type a_contextType)
		{
			ATCommandId[] commandIds;
			if (!m_allCommandIds.TryGetValue(a_contextType, out commandIds))
				return new ATCommandId[0];

			return commandIds;
		}

		// Functions


		public void AddCommand(ATCommandId a_commandId, XPContactCard a_context, IXPCommandToolbar a_toolbar)
		{
			// Ids not listed here are ignored.
			switch (a_commandId)
			{
				case ATCommandId.ContactCardMediaButtonDial:
					this.AddContactCardMediaButtonDial(a_context, a_toolbar);
					break;

                case ATCommandId.ContactCardMediaButtonOpenChat:
                    this.AddContactCardMediaButtonChat(a_context, a_toolbar);
                    break;
                    
                case ATCommandId.ContactCardMediaButtonOpenVideo:
					this.AddContactCardMediaButtonVideo(a_context, a_toolbar);
					break;
			}
		}

		/// <summary>
		/// Creates and assigns a data context for the dial media button
		/// </summary>
		/// <param name="a_context">Context.</param>
		/// <param name="a_toolbar">Toolbar for adding commands.</param>
		private void AddContactCardMediaButtonDial(XPContactCard a_context, IXPCommandToolbar a_toolbar)
		{
			// Either value may be null. A call journal entry with a partner number takes priority
			// over the contact's stored numbers.
			var entry = a_context.JournalEntry;
			var contact = a_context.Contact;

		    bool dynamicCallNumbers = false;
			if (entry != null)
			{

				// Only ingoing, outgoing and missed entries offer the partner's number. Other
				// types fall through to the contact-only path below.
				switch (entry.BaseEntry.ComState.GetComType())
				{
					case ATComType.Phone:
                    {
						var number = entry.BaseEntry.GetPartnerCallNumber();
						if (number != null)
						{
                            var defaultNumber = new XPCallNumber(number, XPCallNumberType.Any, XPCallNumberDisplayFormat.Default, null);
							if (contact != null)
							{
								// The list is rebuilt whenever the contact's CallNumbers change.
								// Its order is the partner number, then a null entry, then the
								// stored numbers. A partner number plus two stored numbers gives
								// [partner, null, n1, n2]. The null entry is only added when the
								// contact has numbers, so with none the list is just [partner].
								var dataSource = new ATDataTriggerCollection<XPCallNumber>(
									() =>
									{
										var data = new System.Collections.Generic.List<XPCallNumber>(contact.CallNumbers);
										if (data.Count > 0)
										{
											data.Insert(0, null);
										}
										data.Insert(0, defaultNumber);
										return data;
									},
									true
								);
								dataSource.AddDataTrigger(
									observer =>
									{
										observer.RegisterHandler<XPContact>(XPContact.CallNumbersProperty, ATPropertyObserver.EmptyHandler);
										observer.AddSource(contact);
									}
								);

								dataSource.RefreshData();
								a_toolbar.ForwardAddCommand<IEnumerable<XPCallNumber>>(ATCommandId.MakeCallSplitButtonEntry, dataSource);
								a_toolbar.ForwardAddCommand<IEnumerable<XPCallNumber>>(ATCommandId.MakeCallMediaButtonPhone, dataSource);

                                dynamicCallNumbers = true;
                            }
							else
							{
								// Without a contact, only the partner number is offered, as the
								// default entry.
								a_toolbar.ForwardAddCommand(ATCommandId.MakeCallSplitButtonDefaultEntry, defaultNumber);
                                dynamicCallNumbers = true;
                            }
                        }
						break;
                    }
				}
			}

            // Falls back to the contact itself when no journal number was offered. With neither a
            // journal number nor a contact, no dial command is added.
            if (!dynamicCallNumbers && contact != null)
			{
				a_toolbar.ForwardAddCommand(ATCommandId.MakeCallSplitButtonEntry, contact);
				a_toolbar.ForwardAddCommand(ATCommandId.MakeCallMediaButtonPhone, contact);
			}

		}


        /// <summary>
        /// Creates and assigns a data context for the chat media button
        /// </summary>
        /// <param name="a_context">Context.</param>
        /// <param name="a_toolbar">Toolbar for adding commands.</param>
        private void AddContactCardMediaButtonChat(XPContactCard a_context, IXPCommandToolbar a_toolbar)
        {
            // Chat is offered only when a contact is known.
            if (a_context.Contact != null)
            {
                a_toolbar.ForwardAddCommand(ATCommandId.AiChatMediaButtonWLM, a_context.Contact);
            }
        }

        /// <summary>
        /// Creates and assigns a data context for the video media button
        /// </summary>
        /// <param name="a_context">Context.</param>
        /// <param name="a_toolbar">Toolbar for adding commands.</param>
        private void AddContactCardMediaButtonVideo(XPContactCard a_context, IXPCommandToolbar a_toolbar)
        {
        }
    }
}
