/*
 * Carries one team for editing: name, description, type, view option and two member lists (in-view
 * group and observers). It also holds two chosen roles with the lists of roles offered for each,
 * and a per-view user limit fixed at construction. String setters trim and replace null with
 * empty, and list setters replace null with a new list, so after the constructor no string or list
 * member is null. The Sorted properties give ordered views of the two member lists without
 * changing them. AddChangeListener passes the Param constants together to the base class's
 * listener registration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Runtime.Serialization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.MessageStore;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.UMS;
using CALBEREL.Atlas.ContactList.Team;
using System.Net.Mail;

namespace CALBEREL.Atlas.Visualization.Config.Teams {
	[DataContract]
    public class CFGTeamsGroup : ATVisualParamObject {
		/// <summary>
		/// Each value equals the name of the property it stands for; AddChangeListener passes these
		/// strings, not the properties themselves.
		/// </summary>
		public const String ParamDescription = "Description";
		public const String ParamName = "Name";
		public const String ParamInViewGroup = "InViewGroup";
		public const String ParamObserverGroup = "ObserverGroup";
		public const String ParamRoleFirst = "RoleFirst";
		public const String ParamRoleSecond = "RoleSecond";
		public const String ParamViewOption = "ViewOption";

        [DataMember]
        private String currentWarning;
        [DataMember]
        private String description;
        [DataMember]
        private List<ATVisualListItem> inViewGroup;
        [DataMember]
        private String name;
        [DataMember]
        private List<ATVisualListItem> observerGroup;

		public CFGTeamsGroup(int maximumUserCountPerView, List<ATVisualListItem> rolesFirst, List<ATVisualListItem> rolesSecond) {
            CurrentWarning = null;
            Description = null;
            Name = null;
            InViewGroup = null;
            MaximumUserCountPerView = maximumUserCountPerView;
            ObjectGuid = Guid.Empty;
            ObserverGroup = null;
            // Both roles start as the text "None", the enum member's name, because RoleFirst and
            // RoleSecond hold role names as strings rather than enum values.
            RoleFirst = Enum.GetName(typeof(ATUserRelationshipType), ATUserRelationshipType.None);
            RoleSecond = Enum.GetName(typeof(ATUserRelationshipType), ATUserRelationshipType.None);
            // Given role lists are kept by reference and null is replaced by an empty list; the
            // private setters stop outside code from reassigning them after construction.
            RolesFirst = rolesFirst != null ? rolesFirst : new List<ATVisualListItem>();
            RolesSecond = rolesSecond != null ? rolesSecond : new List<ATVisualListItem>();
            TeamType = CLTeamType.Workgroup;
            ViewOption = CLTeamViewOption.NoView;
        }

		public String CurrentWarning {
            get {
                return currentWarning;
            }
            set {
                currentWarning = value != null ? value.Trim() : String.Empty;
            }
        }

		public String Description {
            get {
                return description;
            }
            set {
                description = value != null ? value.Trim() : String.Empty;
            }
        }

		public List<ATVisualListItem> InViewGroup {
            get {
                return inViewGroup;
            }
            set {
                inViewGroup = value != null ? value : new List<ATVisualListItem>();
            }
        }

		public IOrderedEnumerable<ATVisualListItem> InViewGroupSorted {
            get {
                // OrderBy is deferred, so the sort runs each time the result is enumerated and
                // reflects the list at that moment; items with equal Value keep their list order.
                return inViewGroup.OrderBy(i => i.Value);
            }
        }

		/// <summary>
		/// Fixed by the constructor argument; the private setter keeps outside code from changing
		/// the limit.
		/// </summary>
		[DataMember]
        public int MaximumUserCountPerView { get; private set; }

		public String Name {
            get {
                return name;
            }
            set {
                name = value != null ? value.Trim() : String.Empty;
            }
        }

		[DataMember]
        public Guid ObjectGuid { get; set; }

		public List<ATVisualListItem> ObserverGroup {
            get {
                return observerGroup;
            }
            set {
                observerGroup = value != null ? value : new List<ATVisualListItem>();
            }
        }

		public IOrderedEnumerable<ATVisualListItem> ObserverGroupSorted {
            get {
                return observerGroup.OrderBy(i => i.Value);
            }
        }

		[DataMember]
        public String RoleFirst { get; set; }

		[DataMember]
        public List<ATVisualListItem> RolesFirst { get; private set; }
        [DataMember]
        public String RoleSecond { get; set; }

		[DataMember]
        public List<ATVisualListItem> RolesSecond { get; private set; }

		[DataMember]
        public CLTeamType TeamType { get; set; }

		[DataMember]
        public CLTeamViewOption ViewOption { get; set; }

		/// <summary>
		/// A bool view over ViewOption: reading is true only for DefaultView, and assigning false
		/// always writes NoView, whatever option was set before.
		/// </summary>
		[DataMember]
        public Boolean ViewOptionDefaultView {
            get {
                return ViewOption == CLTeamViewOption.DefaultView;
            }
            set {
                ViewOption = value ? CLTeamViewOption.DefaultView : CLTeamViewOption.NoView;
            }
        }

		/// <summary>
		/// Registers one listener named "CFGTeamsGroupChanged" covering all seven Param constants.
		/// </summary>
		public void AddChangeListener() {
            AddChangeListener(new ATVisualParamChangeListener("CFGTeamsGroupChanged", new String[] {
                ParamDescription,
                ParamName,
                ParamInViewGroup,
                ParamObserverGroup,
                ParamRoleFirst,
                ParamRoleSecond,
                ParamViewOption
            }));
        }

        public override String ToString() {
            // Returns the trimmed name, which is an empty string rather than null right after
            // construction.
            return Name;
        }
    }
}
