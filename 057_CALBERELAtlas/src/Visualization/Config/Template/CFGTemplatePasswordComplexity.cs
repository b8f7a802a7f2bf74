/*
 * Stores a password complexity template as four serialized boolean flags and exposes them as one
 * ATUserPasswordComplexity value through Complexity. The setter leaves exactly one flag true, and
 * the getter derives the level from the flags, so the flags are what gets persisted.
 * AddChangeListener registers the flag and text parameters under this class and the function
 * parameter under the base.
 */
using System.Runtime.Serialization;
using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.Visualization.Config.Template {
	[DataContract]
	public class CFGTemplatePasswordComplexity : CFGTemplateBase {
		/// <summary>
		/// Leaves all four flags false, so Complexity reads None while ComplexityNone itself stays
		/// false until the setter runs.
		/// </summary>
		public CFGTemplatePasswordComplexity() {
		}

		public CFGTemplatePasswordComplexity(ATUserPasswordComplexity a_complexityLevel) {
			Complexity = a_complexityLevel;
		}

		public CFGTemplatePasswordComplexity(string a_name, string a_description, ATUserPasswordComplexity a_complexityLevel) {
			Name = a_name;
			Description = a_description;
			Complexity = a_complexityLevel;
		}

		[DataMember]
		public bool ComplexityNone { get; set; }

		[DataMember]
		public bool ComplexityLow { get; set; }

		[DataMember]
		public bool ComplexityMiddle { get; set; }

		[DataMember]
		public bool ComplexityHigh { get; set; }

		/// <summary>
		/// Reads the flags from highest to lowest, so if deserialized data sets several, the
		/// highest wins; with none set it yields None.
		/// </summary>
		public ATUserPasswordComplexity Complexity {
			get {
				if (ComplexityHigh) {
					return ATUserPasswordComplexity.High;
				}
				if (ComplexityMiddle) {
					return ATUserPasswordComplexity.Middle;
				}
				if (ComplexityLow) {
					return ATUserPasswordComplexity.Low;
				}
				return ATUserPasswordComplexity.None;
			}
			set {
				// Clearing every flag first keeps an earlier level from surviving; going from High
				// to Low, for example, leaves only ComplexityLow true.
				ComplexityHigh = false;
				ComplexityMiddle = false;
				ComplexityLow = false;
				ComplexityNone = false;
				switch (value) {
					case ATUserPasswordComplexity.Low:
						ComplexityLow = true;
						break;
					case ATUserPasswordComplexity.Middle:
						ComplexityMiddle = true;
						break;
					case ATUserPasswordComplexity.High:
						ComplexityHigh = true;
						break;
					// Any value other than Low, Middle or High, None included, lands here.
					default:
						ComplexityNone = true;
						break;
				}
			}
		}
		/// <summary>
		/// These values match the property names, not field names.
		/// </summary>
		public const string ParamComplexityNone = "ComplexityNone";
		public const string ParamComplexityLow = "ComplexityLow";
		public const string ParamComplexityMiddle = "ComplexityMiddle";
		public const string ParamComplexityHigh = "ComplexityHigh";

		public void AddChangeListener() {
			AddChangeListener(new ATVisualParamChangeListener("CFGTemplatePasswordComplexity", new[] { ParamComplexityHigh, ParamComplexityLow, ParamComplexityMiddle, ParamComplexityNone, ParamDescription, ParamName }));
			AddChangeListener(new ATVisualParamChangeListener("CFGTemplateBase", new[] { ParamFunction }));
		}

		public override string ToString() {
			return CALBEREL.Atlas.Config.ResX.Ids_Settings_TemplatePasswordComplexity;
		}
	}
}
