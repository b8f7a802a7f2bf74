namespace CALBEREL.Atlas.Visualization.Config
{
    using CALBEREL.Atlas.User;
    using System.Runtime.Serialization;
    /// <summary>
    /// The cfg password reset.
    /// </summary>
    [DataContract]
    public class CFGPasswordReset : ATVisualParamObject
    {
        /// <summary>
        /// These names refer to the properties below, for lookup by name.
        /// </summary>
        public const string ParamPassword = "Password";
        public const string ParamPasswordConfirm = "PasswordConfirm";
        public const string ParamPasswordModeAutomatic = "PasswordModeAutomatic";
        public const string ParamPasswordModeManual = "PasswordModeManual";

        /// <summary>
        /// The password mode automatic.
        /// </summary>
        [DataMember]
        private bool passwordModeAutomatic;

        /// <summary>
        /// The password mode automatic allowed.
        /// </summary>
        [DataMember]
        private bool passwordModeAutomaticAllowed;

        /// <summary>
        /// The password mode manual.
        /// </summary>
        [DataMember]
        private bool passwordModeManual;

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public CFGPasswordReset()
        {
            // New resets default to manual mode and to being written to the database.
            Password = null;
            PasswordConfirm = null;
            PasswordModeAutomaticAllowed = false;
            RequiredPasswordComplexity = 0;
            SendMailFailedMessage = null;
            UpdateInDatabase = true;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public CFGPasswordReset(string password, string passwordConfirm)
            : this()
        {
            Password = password;
            PasswordConfirm = passwordConfirm;
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        public CFGPasswordReset(bool passwordModeAutomaticAllowed, ATUserPasswordComplexity requiredPasswordComplexity)
            : this()
        {
            PasswordModeAutomaticAllowed = passwordModeAutomaticAllowed;
            RequiredPasswordComplexity = requiredPasswordComplexity;
        }
        #endregion

        #region Properties (public)


        /// <summary>
        /// The password.
        /// </summary>
        [DataMember]
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the password confirmation.
        /// </summary>
        [DataMember]
        public string PasswordConfirm { get; set; }

        /// <summary>
        /// The password mode automatic.
        /// </summary>
        public bool PasswordModeAutomatic
        {
            get
            {
                return passwordModeAutomatic;
            }

            // Setting one mode always clears the other, so exactly one of automatic and manual is
            // true.
            set
            {
                passwordModeAutomatic = value;
                passwordModeManual = !value;
            }
        }

        public bool PasswordModeAutomaticAllowed
        {
            get
            {
                return passwordModeAutomaticAllowed;
            }

            // Allowing automatic mode also selects it; disallowing it selects manual mode.
            private set
            {
                passwordModeAutomatic = value;
                passwordModeAutomaticAllowed = value;
                passwordModeManual = !value;
            }
        }

        public bool PasswordModeManual
        {
            get
            {
                return passwordModeManual;
            }

            // Mirrors the automatic setter so the two flags stay opposite.
            set
            {
                passwordModeAutomatic = !value;
                passwordModeManual = value;
            }
        }

        /// <summary>
        /// Required Password Complexity.
        /// </summary>
        [DataMember]
        public ATUserPasswordComplexity RequiredPasswordComplexity { get; private set; }

        /// <summary>
        /// Provides a alternative message used when automatic generated Passwords were sent to users with error.
        /// </summary>
        [DataMember]
        public string SendMailFailedMessage { get; set; }

        /// <summary>
        /// Gets or sets whether the password is updated in the database.
        /// </summary>
        [DataMember]
        public bool UpdateInDatabase { get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a string that represents the current object.
        /// <returns>A string that represents the current object.</returns>
        /// </summary>
        public override string ToString()
        {
            return "CFGPasswordReset";
        }

        #endregion
    }
}
