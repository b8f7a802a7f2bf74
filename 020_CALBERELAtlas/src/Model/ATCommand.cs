using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.Atlas.Model
{
    /// <summary>Provides basic command functionality.</summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Style", "CA1003:UseGenericEventHandlerInstances", Justification = "Eventname will not be renamed.")]
    public class ATCommand : ICommand
    {
        /* Commands. */

        /// <summary>Empty commands collection.</summary>
        public static readonly IReadOnlyList<ATCommand> EmptyList = new List<ATCommand>().AsReadOnly();

        /// <summary>A command without any features.</summary>
        public static readonly ATCommand Empty = new ATCommand(ATCommandId.None, null, null, null, null, null, null, null, ATCommand.Feature.All, ATCommand.Feature.All);

        #region Feature IMPLEMENTATION

        /// <summary>Available features.</summary>
        [Flags]
        public enum Feature
        {
            /// <summary>No features.</summary>
            Empty = 0,

            /// <summary>Can execute report property override execution.</summary>
            CanExecute = 0x1,

            /// <summary>Is visible report override execution (fallback for <see cref="CanExecute"/>).</summary>
            IsVisible = 0x2,

            /// <summary>Is checked report override execution.</summary>
            IsChecked = 0x4,

            /// <summary>Command caption.</summary>
            CommandText = 0x8,

            /// <summary>Command tooltip.</summary>
            ToolTipText = 0x10,

            /// <summary>Order used for sorting.</summary>
            Order = 0x20,

            /// <summary>Command icon.</summary>
            Icon = 0x40,

            /// <summary>The command depends on telephony and on presence.</summary>
            Telephony = 0x80,
            Presence = 0x100,

            /// <summary>Execute.</summary>
            Execute = 0x400,

            /// <summary>Convert parameter.</summary>
            ConvertParameter = 0x800,

            /// <summary>All features.</summary>
            All = 0xfff,

            /// <summary>Places a command may be offered in (context menu, search panel, member list of a conference room); outside <see cref="All"/>.</summary>
            Context = 0x1000,
            SearchPanel = 0x2000,
            ConferenceRoomMemberList = 0x4000,
            Toast = 0x8000,
            TextBoxContextMenu = 0x10000
        }

        #endregion

        #region Public BASIC IMPLEMENTATION

        /// <summary>Default Constructor.</summary>
        /// <param name="a_id">Command identification.</param>
        /// <param name="a_execute">Execute nullable function.</param>
        /// <param name="a_canExecute">Can execute delegate.</param>
        /// <param name="a_isVisible">Is visible delegate.</param>
        /// <param name="a_isChecked">Is checked delegate.</param>
        /// <param name="a_commandText">Command text delegate.</param>
        /// <param name="a_toolTipText">Tooltip text delegate.</param>
        /// <param name="a_order">Order nullable function.</param>
        /// <param name="a_staticFeatures">The static features.</param>
        /// <param name="a_strongFeatures">Create commands with strong delegate references.</param>
        public ATCommand(ATCommandId a_id, Func<IATCommandData, Task> a_execute = null, Func<IATCommandData, Boolean> a_canExecute = null, Func<IATCommandData, Boolean> a_isVisible = null, Func<IATCommandData, Boolean> a_isChecked = null, Func<IATCommandData, Object> a_commandText = null, Func<IATCommandData, Object> a_toolTipText = null, Func<IATCommandData, Int32> a_order = null, Feature a_staticFeatures = Feature.Empty, Feature a_strongFeatures = Feature.All)
            : this(null,
                   a_id,
                   ATWeakFunc<IATCommandData, Task>.AutoCreate(a_execute, a_strongFeatures.HasFlag(Feature.Execute)),
                   ATWeakFunc<IATCommandData, Boolean>.AutoCreate(a_canExecute, a_strongFeatures.HasFlag(Feature.CanExecute)),
                   ATWeakFunc<IATCommandData, Boolean>.AutoCreate(a_isVisible, a_strongFeatures.HasFlag(Feature.IsVisible)),
                   ATWeakFunc<IATCommandData, Boolean>.AutoCreate(a_isChecked, a_strongFeatures.HasFlag(Feature.IsChecked)),
                   ATWeakFunc<IATCommandData, Object>.AutoCreate(a_commandText, a_strongFeatures.HasFlag(Feature.CommandText)),
                   ATWeakFunc<IATCommandData, Object>.AutoCreate(a_toolTipText, a_strongFeatures.HasFlag(Feature.ToolTipText)),
                   ATWeakFunc<IATCommandData, Int32>.AutoCreate(a_order, a_strongFeatures.HasFlag(Feature.Order)),
                   null, a_staticFeatures)
        {
        }

        /// <summary>Constructor with linked command.</summary>
        /// <param name="a_linked">Linked command. Override delegates if these are set otherwise used linked command delegates. Any delegates which are not overwritten will use references of linked command.</param>
        /// <param name="a_id">Command identification.</param>
        /// <param name="a_execute">Execute nullable function.</param>
        /// <param name="a_canExecute">Can execute delegate.</param>
        /// <param name="a_isVisible">Is visible delegate.</param>
        /// <param name="a_isChecked">Is checked delegate.</param>
        /// <param name="a_commandText">Command text delegate.</param>
        /// <param name="a_toolTipText">Tooltip text delegate.</param>
        /// <param name="a_order">Order nullable function.</param>
        /// <param name="a_staticFeatures">The static features.</param>
        /// <param name="a_strongFeatures">Create commands with strong delegate references.</param>
        public ATCommand(ATCommand a_linked, ATCommandId? a_id = null, Func<IATCommandData, Task> a_execute = null, Func<IATCommandData, Boolean> a_canExecute = null, Func<IATCommandData, Boolean> a_isVisible = null, Func<IATCommandData, Boolean> a_isChecked = null, Func<IATCommandData, Object> a_commandText = null, Func<IATCommandData, Object> a_toolTipText = null, Func<IATCommandData, Int32> a_order = null, Feature a_staticFeatures = Feature.Empty, Feature a_strongFeatures = Feature.All)
            : this(a_linked,
                   a_id,
                   ATWeakFunc<IATCommandData, Task>.AutoCreate(a_execute, a_strongFeatures.HasFlag(Feature.Execute)),
                   ATWeakFunc<IATCommandData, Boolean>.AutoCreate(a_canExecute, a_strongFeatures.HasFlag(Feature.CanExecute)),
                   ATWeakFunc<IATCommandData, Boolean>.AutoCreate(a_isVisible, a_strongFeatures.HasFlag(Feature.IsVisible)),
                   ATWeakFunc<IATCommandData, Boolean>.AutoCreate(a_isChecked, a_strongFeatures.HasFlag(Feature.IsChecked)),
                   ATWeakFunc<IATCommandData, Object>.AutoCreate(a_commandText, a_strongFeatures.HasFlag(Feature.CommandText)),
                   ATWeakFunc<IATCommandData, Object>.AutoCreate(a_toolTipText, a_strongFeatures.HasFlag(Feature.ToolTipText)),
                   ATWeakFunc<IATCommandData, Int32>.AutoCreate(a_order, a_strongFeatures.HasFlag(Feature.Order)),
                   null, a_staticFeatures)
        {
        }

        /// <summary>Constructor with linked command.</summary>
        /// <param name="a_linked">Linked command. Override delegates if these are set otherwise use linked command delegates. Any delegates which are not overwritten will use references of linked command.</param>
        /// <param name="a_id">Command identification.</param>
        /// <param name="a_execute">Execute nullable function.</param>
        /// <param name="a_canExecute">Can execute delegate.</param>
        /// <param name="a_isVisible">Is visible delegate.</param>
        /// <param name="a_isChecked">Is checked delegate.</param>
        /// <param name="a_commandText">Command text delegate.</param>
        /// <param name="a_toolTipText">Tooltip text delegate.</param>
        /// <param name="a_order">Order nullable function.</param>
        /// <param name="a_convertParameter">Convert Parameter.</param>
        /// <param name="a_staticFeatures">The static features.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Parameter validation occours in ctor.")]
        protected ATCommand(ATCommand a_linked, ATCommandId? a_id, ATWeakFunc<Task> a_execute, ATWeakFunc<Boolean> a_canExecute, ATWeakFunc<Boolean> a_isVisible, ATWeakFunc<Boolean> a_isChecked, ATWeakFunc<Object> a_commandText, ATWeakFunc<Object> a_toolTipText, ATWeakFunc<Int32> a_order, ATWeakFunc<Object> a_convertParameter, Feature a_staticFeatures)
        {
            // A command needs an identifier. It comes either from this call or from the linked
            // command, so both missing is rejected.
            if (a_linked == null && !a_id.HasValue)
            {
                throw new ArgumentNullException("a_id");
            }

            List<Tuple<ATWeakFunc<Object>, Feature>> cp = null;

            // Linking
            if (a_linked != null)
            {
                // Feature changes of the linked command are forwarded as changes of this command
                // through a weak subscription. The linked command therefore does not keep this one
                // alive.
                ATWeakEventManager<ATCommand, ATEventArg<Feature>>.AddHandler(a_linked, "FeatureChanged",
                      (s, a) => RaiseFeaturesChanged(a.Data), ATWeakEventManagerServices.ManagerType.Auto);

                // All delegates are inherited first. Every non-null argument below then replaces
                // only its own slot.
                CommandId = a_linked.CommandId;
                m_execute = a_linked.m_execute;
                m_canExecute = a_linked.m_canExecute;
                m_isVisible = a_linked.m_isVisible;
                m_isChecked = a_linked.m_isChecked;
                m_commandText = a_linked.m_commandText;
                m_toolTipText = a_linked.m_toolTipText;
                m_order = a_linked.m_order;

                if (a_linked.m_convertParameter != null)
                {
                    // The linked converter chain is copied, so prepending or merging entries below
                    // never alters the linked command's own list.
                    cp = new List<Tuple<ATWeakFunc<Object>, Feature>>(a_linked.m_convertParameter);
                }
            }

            // Creation
            if (a_id != null)
            {
                CommandId = a_id.Value;
            }

            // This collects only the features whose delegates are supplied at this level. The
            // converter chain uses it to tell where each delegate lives.
            Feature f = Feature.Empty;

            // Creation: Execute.
            if (a_execute != null)
            {
                m_execute = a_execute;
                f |= Feature.Execute;
            }

            // Creation: CanExecute.
            if (a_canExecute != null)
            {
                m_canExecute = a_canExecute;
                f |= Feature.CanExecute;
            }

            // Creation: IsVisible.
            if (a_isVisible != null)
            {
                m_isVisible = a_isVisible;
                f |= Feature.IsVisible;
            }

            // Creation: IsChecked.
            if (a_isChecked != null)
            {
                m_isChecked = a_isChecked;
                f |= Feature.IsChecked;
            }

            // Creation: CommandText.
            if (a_commandText != null)
            {
                m_commandText = a_commandText;
                f |= Feature.CommandText;
            }

            // Creation: ToolTipText.
            if (a_toolTipText != null)
            {
                m_toolTipText = a_toolTipText;
                f |= Feature.ToolTipText;
            }

            // Creation: Order.
            if (a_order != null)
            {
                m_order = a_order;
                f |= Feature.Order;
            }

            // Creation: Convert parameter.
            if (a_convertParameter != null)
            {
                if (cp == null)
                {
                    cp = new List<Tuple<ATWeakFunc<Object>, Feature>>()
                    {
                        new Tuple<ATWeakFunc<Object>, Feature>(a_convertParameter, f)
                    };
                }
                else
                {
                    // A new converter goes first, so it runs before the converters of the linked
                    // commands. Its feature mask marks the delegates defined at this level, which
                    // receive the parameter without any deeper conversion.
                    cp.Insert(0, new Tuple<ATWeakFunc<Object>, Feature>(a_convertParameter, f));
                }
            }
            else if (cp != null && cp.Count > 0)
            {
                // When this level has no converter of its own, its features are merged into the
                // outermost linked entry. Conversion for those features then stops before that
                // entry's converter runs, so the delegates defined here get the raw parameter.
                cp[0] = new Tuple<ATWeakFunc<Object>, Feature>(cp[0].Item1, cp[0].Item2 | f);
            }

            m_convertParameter = cp;
            // InitFeatures reads the final delegate fields, so it must run after every assignment
            // above.
            InitFeatures(a_staticFeatures);
        }

        /// <summary>This notification will get called when the ability to execute a command changes. Invoke <see cref="RaiseCanExecuteChanged"/> to manually call CanExecuteChanged delegates.</summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2219:DoNotRaiseExceptionsInExceptionClauses")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Is not a public method.")]
        public event EventHandler CanExecuteChanged;

        /// <summary>This notification will get called when a feature is changed. Invoke <seealso cref="RaiseFeaturesChanged"/> to manually call FeatureChanged delegates.</summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1003:UseGenericEventHandlerInstances", Justification = "Eventname will not be renamed.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2219:DoNotRaiseExceptionsInExceptionClauses")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Is not a public method.")]
        public event EventHandler<ATEventArg<Feature>> FeatureChanged;

        /// <summary>Manually Invoke <see cref="CanExecuteChanged"/>.</summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "A direct function call is more reliable than an event invoke - because of weak event managers.")]
        public void RaiseCanExecuteChanged()
        {
            RaiseFeaturesChanged(Feature.CanExecute);
        }

        /// <summary>Manually Invokes <seealso cref="FeatureChanged"/>.</summary>
        /// <param name="a_features">Specific changed features which should be raised. Valid features for this method are <see cref="Feature.CanExecute"/>, <see cref="Feature.IsChecked"/>, <see cref="Feature.CommandText"/>, <see cref="Feature.ToolTipText"/>. <see cref="Feature.Order"/> will hide elements - so this should never get fired.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "A direct function call is more reliable than an event invoke - because of weak event managers.")]
        public void RaiseFeaturesChanged(Feature a_features = Feature.All)
        {
            // Masking with Features means hidden features and features without a delegate are
            // never announced. A zero result raises nothing at all.
            Feature f = a_features & Features;
            int triggered1 = 0, triggered2 = 0;

            // CanExecute depends on visibility, so a visibility change must also raise
            // CanExecuteChanged.
            if ((f & (Feature.CanExecute | Feature.IsVisible)) != 0)
            {
                triggered1 = ATCSServices.SaveInvoke(CanExecuteChanged, this, EventArgs.Empty);
            }

            if (f != Feature.Empty)
            {
                triggered2 = ATCSServices.SaveInvoke(FeatureChanged, this, new ATEventArg<Feature>(f));
            }
        }

        /// <summary>Checks if this command can be executed.</summary>
        /// <param name="a_parameter">Optional command parameter.</param>
        /// <returns>True if command can be executed, else false.</returns>
        public Boolean CanExecute(Object a_parameter = null)
        {
            // Each call gets fresh, writable command data.
            return CanExecute(a_parameter, new ATCommandData(null, null));
        }

        /// <summary>Checks if this command can be executed.</summary>
        /// <param name="a_parameter">Optional command parameter.</param>
        /// <param name="a_cmdData">Additional command data.</param>
        /// <returns>True if command can be executed, else false.</returns>
        public Boolean CanExecute(Object a_parameter, IATCommandData a_cmdData)
        {
            try
            {
                // A hidden command is never executable, whatever its CanExecute delegate returns.
                if (!IsVisible(a_parameter, a_cmdData))
                {
                    return false;
                }

                // Without a CanExecute delegate, the command is executable exactly when its
                // execute delegate exists and can still be invoked.
                if (m_canExecute == null)
                {
                    if (m_execute == null || !ATWeakFunc.VerifyCanExecute(m_execute))
                    {
                        return false;
                    }

                    return true;
                }

                if (ATWeakFunc.VerifyCanExecute(m_canExecute))
                {
                    return m_canExecute.AutoExecute(ConvertParameter(a_parameter, Feature.CanExecute), a_cmdData, true);
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>Checks if command is visible.</summary>
        /// <param name="a_parameter">Optional command parameter.</param>
        /// <param name="a_cmdData">Additional command data.</param>
        /// <returns>True if command is visible, else false.</returns>
        public Boolean IsVisible(Object a_parameter, IATCommandData a_cmdData)
        {
            try
            {
                // With no visibility delegate the command is always visible, even when it has no
                // execute delegate.
                if (m_isVisible == null)
                {
                    // Independent from m_execute.
                    return true;
                }

                if (ATWeakFunc.VerifyCanExecute(m_isVisible))
                {
                    return m_isVisible.AutoExecute(ConvertParameter(a_parameter, Feature.IsVisible), a_cmdData, true);
                }
            }
            catch
            {
            }

            // A visibility delegate that can no longer be invoked, or that throws, hides the
            // command.
            return false;
        }

        /// <summary>Checks if command is checked.</summary>
        /// <param name="a_parameter">Optional command parameter.</param>
        /// <param name="a_cmdData">Additional command data.</param>
        /// <returns>True if command is checked else false.</returns>
        public Boolean IsChecked(Object a_parameter, IATCommandData a_cmdData)
        {
            try
            {
                // With no IsChecked delegate, or one that cannot be invoked or throws, the command
                // reports unchecked.
                if (ATWeakFunc.VerifyCanExecute(m_isChecked))
                {
                    return m_isChecked.AutoExecute(ConvertParameter(a_parameter, Feature.IsChecked), a_cmdData, true);
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>Executes this command.</summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Threading.Tasks.Task.Yield", Justification = "Is not required.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Is allowed to be null.")]
        public async void Execute(Object a_parameter = null)
        {
            // This is the async void entry point used by the ICommand interface. Exceptions thrown
            // while starting the command or while awaiting its task are swallowed, so none reach
            // the caller.
            try
            {
                Task task = Execute(a_parameter, new ATCommandData(null, null));
                // A null task means execution was refused or the delegate returned no task, and
                // there is nothing to await.
                if (task != null)
                {
                    await task.ContinueWithThreadPool();
                }
            }
            catch
            {
            }
        }

        /// <summary>Executes this command.</summary>
        /// <param name="a_parameter">Optional command parameter.</param>
        /// <param name="a_cmdData">Additional command data.</param>
        /// <returns>The task to wait for the end of execution. Null if execution was not performed.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Command data is disposed by command.")]
        public Task Execute(Object a_parameter, IATCommandData a_cmdData)
        {
            // This check includes visibility and CanExecute. Unlike those checks, exceptions
            // thrown here or by the execute delegate are not caught in this method.
            if (CanExecute(a_parameter, a_cmdData) && ATWeakFunc.VerifyCanExecute(m_execute))
            {
                return m_execute.AutoExecute(ConvertParameter(a_parameter, Feature.Execute), a_cmdData, true);
            }

            return null;
        }

        /// <summary>Gets command text.</summary>
        /// <param name="a_parameter">Optional command parameter.</param>
        /// <param name="a_cmdData">Additional command data.</param>
        /// <returns>Command text.</returns>
        public Object GetCommandText(Object a_parameter, IATCommandData a_cmdData)
        {
            try
            {
                if (ATWeakFunc.VerifyCanExecute(m_commandText))
                {
                    return m_commandText.AutoExecute(ConvertParameter(a_parameter, Feature.CommandText), a_cmdData, true);
                }
            }
            catch
            {
            }

            // A missing, uninvokable or failing text delegate yields an empty string, not null.
            return string.Empty;
        }

        /// <summary>Gets command tooltip text.</summary>
        /// <param name="a_parameter">Optional command parameter.</param>
        /// <param name="a_cmdData">Additional command data.</param>
        /// <returns>Command tooltip text.</returns>
        public Object GetToolTipText(Object a_parameter, IATCommandData a_cmdData)
        {
            try
            {
                if (ATWeakFunc.VerifyCanExecute(m_toolTipText))
                {
                    return m_toolTipText.AutoExecute(ConvertParameter(a_parameter, Feature.ToolTipText), a_cmdData, true);
                }
            }
            catch
            {
            }

            // The tooltip falls back the same way as the caption: empty string on any failure.
            return string.Empty;
        }

        /// <summary>Gets sorting integer for current command settings. If command is not visible <see cref="Int32.MaxValue"/> is returned.</summary>
        /// <param name="a_parameter">Optional command parameter.</param>
        /// <param name="a_cmdData">Additional command data.</param>
        /// <returns>Report for current command settings.</returns>
        public int GetOrder(Object a_parameter, IATCommandData a_cmdData)
        {
            try
            {
                if (!IsVisible(a_parameter, a_cmdData))
                {
                    // Hidden commands sort last with Int32.MaxValue.
                    return Int32.MaxValue;
                }

                if (ATWeakFunc.VerifyCanExecute(m_order))
                {
                    // The order comes from the delegate only for visible commands.
                    return m_order.AutoExecute(ConvertParameter(a_parameter, Feature.Order), a_cmdData, true);
                }
            }
            catch
            {
            }

            // Visible commands with no usable order delegate, or whose delegate throws, sort at 0.
            return 0;
        }

        /// <summary>Returns a text describing this command.</summary>
        /// <returns>Command identification and features.</returns>
        public override string ToString()
        {
            // The text lists only the identifier and the features reported in Features.
            return string.Format("ATCommand(Id={0}, Features={1})", CommandId, Features);
        }

        #endregion

        #region Public PROPERTY IMPLEMENTATION

        /// <summary>Command Identification.</summary>
        public ATCommandId CommandId { get; private set; }

        /// <summary>Command features. This is a summary of features which are set at initialization. Constructing command with linked command will add the <see cref="Feature"/> of every command in the linked hierarchy.</summary>
        public Feature Features { get; private set; }

        /// <summary>Expected type for command parameter.</summary>
        public virtual Type ParameterType
        {
            get { return typeof(Object); }
        }

        #endregion

        #region Protected IMPLEMENTATION

        /// <summary>This method unsubscribes or overwrites event subscriptions. Call this method after all class members are defined.</summary>
        /// <param name="a_staticFeatures">Features which should never be available.</param>
        protected void InitFeatures(Feature a_staticFeatures)
        {
            // Calculate features.
            Feature f = Feature.Empty;

            // Features summarises the delegates reached through linking, not only those passed to
            // this constructor. Execute and ConvertParameter are never set here.
            if (m_canExecute != null)
            {
                f |= Feature.CanExecute;
            }

            if (m_isChecked != null)
            {
                f |= Feature.IsChecked;
            }

            if (m_isVisible != null)
            {
                f |= Feature.IsVisible;
            }

            if (m_commandText != null)
            {
                f |= Feature.CommandText;
            }

            if (m_toolTipText != null)
            {
                f |= Feature.ToolTipText;
            }

            if (m_order != null)
            {
                f |= Feature.Order;
            }

            // Apply static features.
            f &= ~a_staticFeatures;

            // Static features are removed last, so a feature listed there stays unreported even
            // when its delegate exists. Empty passes the flags as All, so its Features is Empty.
            Features = f;
        }

        /// <summary>Convert parameter.</summary>
        /// <param name="a_parameter">Parameter.</param>
        /// <param name="a_feature">Called feature.</param>
        /// <returns>The converted parameter.</returns>
        private Object ConvertParameter(Object a_parameter, Feature a_feature)
        {
            try
            {
                if (m_convertParameter != null)
                {
                    // The chain is walked from the outermost level inwards, and each converter
                    // feeds the next. For example, with entries [(c1, Execute), (c0, CanExecute)],
                    // a CanExecute call returns c1(p), while an Execute call returns p unchanged.
                    foreach (var cp in m_convertParameter)
                    {
                        // Reaching the level that defines the called feature's delegate stops
                        // conversion there. Deeper converters would produce parameters meant for
                        // linked delegates.
                        if ((cp.Item2 & a_feature) != 0)
                        {
                            return a_parameter;
                        }
                        else if (!ATWeakFunc.VerifyCanExecute(cp.Item1))
                        {
                            // A converter that can no longer be invoked aborts the chain and
                            // yields the default parameter, not a partly converted one.
                            return GetDefaultParameter();
                        }

                        a_parameter = cp.Item1.AutoExecute(a_parameter, false);
                    }

                    return a_parameter;
                }
                else
                {
                    return a_parameter;
                }
            }
            catch
            {
            }

            // A converter that throws also yields the default parameter.
            return GetDefaultParameter();
        }

        /// <summary>Gets cal safe value to give to CanHandle (or others) methods as parameter.</summary>
        /// <returns>A auto created object.</returns>
        protected virtual Object GetDefaultParameter()
        {
            // Subclasses override this to supply a value their delegates can accept in place of a
            // failed conversion.
            return null;
        }

        #endregion

        #region Private IMPLEMENTATION

        /// <summary>Weak reference to function to execute command. Called on UI Thread.</summary>
        /// <returns>Optional task to await execution.</returns>
        readonly ATWeakFunc<Task> m_execute;

        /// <summary>Weak reference to can execute function. Called on UI Thread.</summary>
        /// <returns>True if command can be executed, else false.</returns>
        readonly ATWeakFunc<Boolean> m_canExecute;

        /// <summary>Weak reference to is visible function. Called on UI Thread.</summary>
        /// <returns>True if command is visible, else false.</returns>
        readonly ATWeakFunc<Boolean> m_isVisible;

        /// <summary>Weak reference to is checked function. Called on UI Thread.</summary>
        /// <returns>True if command is checked, else false.</returns>
        readonly ATWeakFunc<Boolean> m_isChecked;

        /// <summary>Weak reference to command text function. Called on UI Thread.</summary>
        /// <returns>Command text.</returns>
        readonly ATWeakFunc<Object> m_commandText;

        /// <summary>Weak reference to tooltip text function. Called on UI Thread.</summary>
        /// <returns>Command tooltip text.</returns>
        readonly ATWeakFunc<Object> m_toolTipText;

        /// <summary>Weak reference to order function.</summary>
        /// <returns>Sorting order.</returns>
        readonly ATWeakFunc<Int32> m_order;

        /// <summary>Weak reference to convert parameter function. Called on UI Thread.</summary>
        /// <returns>Result parameter.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification = "Is disposed in code block.")]
        readonly IReadOnlyList<Tuple<ATWeakFunc<Object>, Feature>> m_convertParameter;

        #endregion
    }

    /// <summary>Contains mutable (in additional constructor) data about the command.</summary>
    public class ATCommandData : IATCommandData
    {
        /* Commands. */

        /// <summary>An empty command data with <see cref="CommandMode"/> set to <see cref="ATCommandMode.NewContextOnExecute"/></summary>
        public static readonly IATCommandData EmptyWithNewContextMode = CreateReadOnly(ATCommandMode.NewContextOnExecute);

        /// <summary>An empty command data.</summary>
        public static readonly IATCommandData Empty = CreateReadOnly(null);

        /// <summary>Creates a read only command data with the specified mode.</summary>
        /// <param name="a_mode">Command mode.</param>
        /// <returns>The read only command data.</returns>
        private static ATCommandData CreateReadOnly(ATCommandMode? a_mode)
        {
            var data = new ATCommandData(a_mode, null);
            ReadOnly(data);
            return data;
        }

        /// <summary>If true the toolbar data container is owned by this instance.</summary>
        readonly bool ToolbarDataOwner;

        /* Constructor. */

        /// <summary>Constructor.</summary>
        /// <param name="a_mode">Command mode.</param>
        public ATCommandData(ATCommandMode? a_mode = null, ATCommandDataContainer a_toolbarData = null)
        {
            // New instances start writable. Only ReadOnly locks them.
            IsReadOnly = false;

            if (a_mode == null)
            {
                CommandMode = ATCommandMode.Default;
            }
            else
            {
                CommandMode = a_mode.Value;
            }

            // Command data always gets its own container. Toolbar data may be shared with the
            // caller.
            CommandData = new ATCommandDataContainer(null, null);
            ToolbarData = a_toolbarData;
            
            if (ToolbarData == null)
            {
                ToolbarData = new ATCommandDataContainer(null, null);
                // Ownership is recorded only for a container created here. ReadOnly then never
                // freezes a toolbar container that a caller passed in.
                ToolbarDataOwner = true;
            }
        }

        /// <summary>Constructor.</summary>
        /// <param name="a_snapshot">Is a snapshot.</param>
        public ATCommandData(IATCommandData a_snapshot)
        {
            IsReadOnly = false;
            // A copy holds containers of its own, either new ones or snapshots, so it always owns
            // its toolbar data.
            ToolbarDataOwner = true;

            if (a_snapshot == null)
            {
                CommandMode = ATCommandMode.Default;

                CommandData = new ATCommandDataContainer(null, null);
                ToolbarData = new ATCommandDataContainer(null, null);
            }
            else
            {
                CommandMode = a_snapshot.CommandMode;

                // The copy takes snapshots of the source's containers rather than sharing them, so
                // later writes on either side stay separate.
                CommandData = a_snapshot.SnapshotCommandData();
                ToolbarData = a_snapshot.SnapshotToolbarData();
            }
        }

        /// <summary>Makes the specified snapshot read only.</summary>
        /// <param name="a_data">Snapshot.</param>
        public static void ReadOnly(ATCommandData a_data)
        {
            // Null is accepted and ignored.
            if (a_data == null)
            {
                return;
            }

            // The flag is set before the containers are locked. The command container is always
            // locked, the toolbar container only when owned.
            a_data.IsReadOnly = true;
            ATCommandDataContainer.ReadOnly(a_data.CommandData);

            if (a_data.ToolbarDataOwner)
            {
                ATCommandDataContainer.ReadOnly(a_data.ToolbarData);
            }
        }

        /* Public */
        public void Clear()
        {
        }

        #region Implementation of IATCommandData

        /// <summary>Hierarchically stored command data container.</summary>
        public ATCommandDataContainer CommandData { get; private set; }

        /// <summary>Toolbar data for user interface.</summary>
        public ATCommandDataContainer ToolbarData { get; private set; }

        /// <summary>If true arguments can't be changed anymore.</summary>
        public bool IsReadOnly { get; private set; }

        /// <summary> Command mode.</summary>
        public ATCommandMode CommandMode { get; private set; }

        /// <summary>Sets strong reference to data by key.</summary>
        /// <typeparam name="TValue">Type of the value.</typeparam>
        /// <param name="a_key">The key.</param>
        /// <param name="a_value">The value.</param>
        public void SetCommandData<TValue>(String a_key, TValue a_value)
        {
            CommandData.SetValue(a_key, a_value);
        }

        /// <summary>Tries to get the specified data.</summary>
        /// <typeparam name="TValue">Type of the value.</typeparam>
        /// <param name="a_key">The key.</param>
        /// <param name="a_value">The value.</param>
        /// <returns>
        /// Returns true if the value was retrieved successfully, else false.
        /// </returns>
        public bool GetCommandData<TValue>(String a_key, out TValue a_value)
        {
            return CommandData.GetValue(a_key, out a_value);
        }

        /// <summary>Gets the specified value by key. The default value will by returned if specified key can't be found or conversion failed.</summary>
        /// <typeparam name="TValue">Value type that is expected.</typeparam>
        /// <param name="a_key">Value key.</param>
        /// <param name="a_defaultValue">Default value.</param>
        /// <param name="a_verifyKey">Verify the key with a regex.</param>
        /// <returns>
        /// A typed version of the value or the specified default value.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Is checked by underlying container.")]
        public TValue GetCommandData<TValue>(String a_key, TValue a_defaultValue = default(TValue), bool a_verifyKey = false)
        {
            return CommandData.GetValue(a_key, a_defaultValue, a_verifyKey, false);
        }

        /// <summary>Gets the specified value by key. The default value will by returned if specified key can't be found or conversion failed.</summary>
        /// <typeparam name="TValue">Value type that is expected.</typeparam>
        /// <param name="a_key">Value key.</param>
        /// <param name="a_defaultValue">Default value.</param>
        /// <param name="a_verifyKey">Verify the key with a regex.</param>
        /// <returns>
        /// A typed version of the value or the specified default value.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Is checked by underlying container.")]
        public TValue GetCommandData<TValue>(String a_key, Func<TValue> a_defaultValue, bool a_verifyKey = false)
        {
            return CommandData.GetValue<TValue>(a_key, a_defaultValue, a_verifyKey, false);
        }

        /// <summary>Sets strong reference to data by key.</summary>
        /// <typeparam name="TValue">Type of the value.</typeparam>
        /// <param name="a_key">The key.</param>
        /// <param name="a_value">The value.</param>
        public void SetToolbarData<TValue>(String a_key, TValue a_value)
        {
            ToolbarData.SetValue(a_key, a_value);
        }

        /// <summary>Tries to get the specified data.</summary>
        /// <typeparam name="TValue">Type of the value.</typeparam>
        /// <param name="a_key">The key.</param>
        /// <param name="a_value">The value.</param>
        /// <param name="a_searchParents">If true search in parents for value.</param>
        /// <returns>
        /// Returns true if the value was retrieved successfully, else false.
        /// </returns>
        public bool GetToolbarData<TValue>(String a_key, out TValue a_value, bool a_searchParents = false)
        {
            // The extra false argument is passed through as given, next to the caller's
            // parent-search flag.
            var r = ToolbarData.GetValue(a_key, out a_value, a_searchParents, false);
            return r;
        }

        /// <summary>Gets the specified value by key. The default value will by returned if specified key can't be found or conversion failed.</summary>
        /// <typeparam name="TValue">Value type that is expected.</typeparam>
        /// <param name="a_key">Value key.</param>
        /// <param name="a_defaultValue">Default value.</param>
        /// <param name="a_verifyKey">Verify the key with a regex.</param>
        /// <param name="a_searchParents">If true search in parents for value.</param>
        /// <returns>
        /// A typed version of the value or the specified default value.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Is checked by underlying container.")]
        public TValue GetToolbarData<TValue>(String a_key, TValue a_defaultValue = default(TValue), bool a_verifyKey = false, bool a_searchParents = false)
        {
            return ToolbarData.GetValue(a_key, a_defaultValue, a_verifyKey, a_searchParents);
        }

        /// <summary>Gets the specified value by key. The default value will by returned if specified key can't be found or conversion failed.</summary>
        /// <typeparam name="TValue">Value type that is expected.</typeparam>
        /// <param name="a_key">Value key.</param>
        /// <param name="a_defaultValue">Default value.</param>
        /// <param name="a_verifyKey">Verify the key with a regex.</param>
        /// <param name="a_searchParents">If true search in parents for value.</param>
        /// <returns>
        /// A typed version of the value or the specified default value.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Is checked by underlying container.")]
        public TValue GetToolbarData<TValue>(String a_key, Func<TValue> a_defaultValue, bool a_verifyKey = false, bool a_searchParents = false)
        {
            return ToolbarData.GetValue(a_key, a_defaultValue, a_verifyKey, a_searchParents);
        }

        /// <summary>Removes the specified value by key.</summary>
        /// <param name="a_key">Value key to remove.</param>
        public void RemoveCommandData(String a_key)
        {
            CommandData.RemoveValue(a_key);
        }

        /// <summary>Removes the specified value by key.</summary>
        /// <param name="a_key">Value key to remove.</param>
        public void RemoveToolbarData(String a_key)
        {
            ToolbarData.RemoveValue(a_key);
        }

        /// <summary>Creates a snapshot of data.</summary>
        /// <returns>
        /// A read only view of the current data.
        /// </returns>
        public ATCommandDataContainer SnapshotCommandData()
        {
            return CommandData.Snapshot();
        }

        /// <summary>Creates a snapshot of data.</summary>
        /// <returns>
        /// A read only view of the current data.
        /// </returns>
        public ATCommandDataContainer SnapshotToolbarData()
        {
            return ToolbarData.Snapshot();
        }

        #endregion
    }
}
