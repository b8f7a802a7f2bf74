using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization
{
	/// <summary>
	/// The service is wrapper for the services used to implement the visual architecture.
	/// </summary>
	public class ATVisualServices
	{
		/// <summary>
		/// This ist the action separator used in visuals.
		/// Example:
		///   "ATVisualServices.ATVisualActionSeparator" ^= " && "
		///   AbcViewAction && ClassWorkbenchAction
		/// </summary>
		public const string IDActionSeparator = "ATVisualServices.ATVisualActionSeparator";

		/// <summary>
		/// Wrap the static variable we use to represent the name of
		/// the visual property we store the client scripting for.
		/// </summary>
		public const string PropertyClientScript = "ClientScript";

		/// <summary>
		/// Wrap the static variable we use to represent the name of
		/// the visual property we store the localized "Do you really want to execute this command" message.
		/// </summary>
		public const string PropertyConfirmText = "ConfirmText";

		/// <summary>
		/// Indicating a click action that trigger the view action.
		/// </summary>
		public const string PropertyDefaultAction = "DefaultAction";

		/// <summary>
		/// Returns true in case of list item should be displayed as disabled.
		/// E.g.: Active workbench link is not clickable
		/// </summary>
		public const string PropertyDisabled = "Disabled";

		/// <summary>
		/// Display style of visual object.
		/// Either: Text, Image or TextAndImage.
		/// </summary>
		public const string PropertyDisplayStyle = "DisplayStyle";

		/// <summary>
		/// Visual group of a visual.
		/// </summary>
		public const string PropertyGroup = "Group";

		/// <summary>
		/// GroupEmptyInfoText that is displayed if a specific group does not have any resource attached
		/// </summary>
		public const string PropertyGroupEmptyInfoText = "GroupEmptyInfoText";

		/// <summary>
		/// Indicating a click action that trigger the view action.
		/// </summary>
		public const string PropertyHeaderMenuAction = "HeaderMenuAction";

		/// <summary>
		/// Wrap the static variable we use to represent the name of
		/// the visual property we store the hidden.
		/// </summary>
		public const string PropertyHidden = "Hidden";

		/// <summary>
		/// Wrap the static variable we use to represent the name of
		/// the global multiresource selection action.
		/// </summary>
		public const string PropertyMultipleSelectAction = "Action.Global.Resource";

		/// <summary>
		/// Wrap the static variable we use to represent the name of
		/// the visual property we store the No Execute flag of a command.
		/// </summary>
		public const string PropertyNoExecute = "NoExecute";

		/// <summary>
		/// Wrap the static variable we use to represent the name of
		/// the visual property we store the parent node of a navigation path.
		/// </summary>
		public const string PropertyParentName = "ParentName";

		/// <summary>
		/// Wrap the static variable we use to represent the name of
		/// the visual property for the separator.
		/// </summary>
		public const string PropertySeparator = "Separator";

		/// <summary>
		/// A private constructor stops instances; the class only holds constants and nested enums.
		/// </summary>
		private ATVisualServices()
		{
		}

		/// <summary>
		/// Atlas visual actions can return different values. this is the enumeration this values
		/// </summary>
		[DataContract]
		public enum EnActionResult
		{
			/// <summary>
			/// operation was successful
			/// </summary>
			[EnumMember]
			Ok = 1,

			/// <summary>
			/// operation was not successful (hard error)
			/// </summary>
			[EnumMember]
			Error = 2,

			/// <summary>
			/// a soft error occured (user needs to answer a question)
			/// </summary>
			[EnumMember]
			Warning = 3
		}

		/// <summary>
		/// Atlas visual actions can return different values. this is the enumeration this values
		/// </summary>
		[DataContract]
		public enum EnActionResultErrorCodes
		{
			/// <summary>
			/// Error code is not defined
			/// </summary>
			[EnumMember]
			Undefined = 0,

			/// <summary>
			/// Line item has no valid line number
			/// </summary>
			[EnumMember]
			NoValidLineNumberByLineCreation = 1,

			/// <summary>
			/// Maximum number of API clients reached
			/// </summary>
			[EnumMember]
			MaxApiClientsReached = 2
		}

		/// <summary>
		/// An enumeration for the different kind of list display
		/// </summary>
		[DataContract]
		public enum EnDisplayStyle
		{
			/// <summary>
			/// Only Display Text
			/// </summary>
			[EnumMember]
			Text = 0,

			/// <summary>
			/// Only Display Icons
			/// </summary>
			[EnumMember]
			Icon = 1,

			/// <summary>
			/// Display Icon and Text
			/// </summary>
			[EnumMember]
			IconText = 2
		}

		/// <summary>
		/// Operation resultcodes of an autonomouns resource container.
		/// </summary>
		[DataContract]
		public enum EnResourceContainerResultCodes
		{
			/// <summary>
			/// the operation was successful
			/// </summary>
			[EnumMember]
			SUCCESS = 0,

			/// <summary>
			/// Unspecified generic operations error
			/// </summary>
			[EnumMember]
			OPERATIONS_ERROR = 1,

			/// <summary>
			/// Server-side time limit was reached
			/// </summary>
			[EnumMember]
			TIME_LIMIT_EXCEEDED = 3,

			/// <summary>
			/// Size limit exceeded (too many entries found)
			/// </summary>
			[EnumMember]
			SIZE_LIMIT_EXCEEDED = 4,

			/// <summary>
			/// user interrupted search
			/// </summary>
			[EnumMember]
			USER_CANCELLED = 88,

			/// <summary>
			/// error - no vdir or endpoint
			/// </summary>
			[EnumMember]
			VDIR_ENDPOINT_MISSING = 200,

			/// <summary>
			/// license limit reached
			/// </summary>
			[EnumMember]
			NO_LICENSE = 201,
		}

		/// <summary>
		/// Some visual object can have differenct access types.
		/// </summary>
		[DataContract]
		public enum EnVisualInfo
		{
			/// <summary>
			/// info is active for action list
			/// </summary>
			[EnumMember]
			Normal = 0,

			/// <summary>
			/// info is inactive for action list
			/// </summary>
			[EnumMember]
			Disabled = 1,

			/// <summary>
			/// info will not be displayed for action list
			/// </summary>
			[EnumMember]
			Invisible = 2,

			/// <summary>
			/// action info is read only
			/// </summary>
			[EnumMember]
			ReadOnly = 4
		}
	}
}
