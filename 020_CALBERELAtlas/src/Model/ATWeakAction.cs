namespace CALBEREL.Atlas.Model
{
  using System;
  using System.Reflection;



  /// <summary>
  ///   Used for weak <see cref="Action" /> references.
  ///   Encapsulates an action, with optional capability to store a strong reference to the object or to use a delegate instead of reflection to execute the action.
  /// </summary>
  public class ATWeakAction: IATSmartDisposable
  { 
#pragma warning disable CS0649
    /// <summary>
    /// Set only for strong actions or static methods; when set, Execute calls it directly and
    /// Method stays null.
    /// </summary>
    private Action m_staticAction;
#pragma warning restore CS0649



    /// <summary>
    ///   Gets the name of the method.
    /// </summary>
    protected MethodInfo Method { get; set; }



    /// <summary>
    ///   Gets the name of the method.
    /// </summary>
    public virtual String MethodName
    {
      // For a weak action after SmartDispose, Method is null and this throws
      // NullReferenceException.
      get { return m_staticAction == null ? Method.Name : m_staticAction.Method.Name; }
    }



    /// <summary>
    ///   Gets the action reference, which is a <see cref="WeakReference" /> to the original action.
    /// </summary>
    protected WeakReference ActionReference { get; set; }



    /// <summary>
    ///   Gets the reference, which is a <see cref="WeakReference" /> to the target of the action or a strong reference to the target, if a strong reference is required.
    /// </summary>
    protected WeakReference Reference { get; set; }



    /// <summary>
    ///   Indicates if a static/strong reference is used to store the action, instead of using a <see cref="WeakReference"/>.
    /// </summary>
    public Boolean IsStatic => m_staticAction != null;



    /// <summary>
    ///   Indicates if the action can be executed, simple helper method which either returns <see cref="IsStatic"/> or <see cref="IsAlive"/> (which ever comes first).
    /// </summary>
    /// <value><c>true</c> if this instance can execute; otherwise, <c>false</c>.</value>
    public Boolean CanExecute
    {
      get { return IsStatic || IsAlive; }
    }



    /// <summary>
    ///   Initializes a new instance of the <see cref="ATWeakAction" /> class.
    /// </summary>
    protected ATWeakAction() { }



    /// <summary>
    ///   Initializes a new instance of the <see cref="ATWeakAction" /> class.
    /// </summary>
    /// <param name="a_action">The action to execute when <see cref="Execute" /> is executed.</param>
    /// <param name="a_strong">If <c>true</c> a static reference on the action is stored instead of using <see cref="WeakReference" />.</param>
    public ATWeakAction(Action a_action, Boolean a_strong = false)
      : this(a_action == null ? null : a_action.Target, a_action, a_strong)
    { }



    /// <summary>
    ///   Initializes a new instance of the <see cref="ATWeakAction" /> class.
    /// </summary>
    /// <param name="a_target">The target object to store by <see cref="WeakReference" />.</param>
    /// <param name="a_action">The action to execute when <see cref="Execute" /> is executed.</param>
    /// <param name="a_strong">If <c>true</c> a static reference on the action is stored instead of using <see cref="WeakReference" />.</param>
    public ATWeakAction(object a_target, Action a_action, Boolean a_strong = false)
    {
      if (a_action == null)
      {
        return;
      }

      // A static method has no target to hold weakly, so the delegate itself is kept; a given
      // a_target is still tracked weakly for IsAlive unless a_strong is set.
      if (a_strong || a_action.Method.IsStatic)
      {
        m_staticAction = a_action;
        if (!a_strong && a_target != null)
        {
          Reference = new WeakReference(a_target);
        }
      }
      else
      {
        Method = a_action.Method;
        // The delegate instance is not stored, only its MethodInfo and a weak reference to its
        // target, so this object does not keep the target alive.
        ActionReference = new WeakReference(a_action.Target);
        // Reference can hold an object other than the action's target; IsAlive follows it, while
        // Execute also needs the action's target to be alive.
        Reference = new WeakReference(a_target);
      }
    }



    /// <summary>
    ///   Indicates if the action can be executed, simple helper method which either returns <see cref="IsStatic" /> or <see cref="IsAlive" /> (which ever comes first).
    /// </summary>
    /// <param name="a_action">The object to check if it can be executed.</param>
    /// <returns><c>true</c> if the action can be executed.</returns>
    public static Boolean VerifyCanExecute(ATWeakAction a_action)
    {
      if (a_action == null)
      {
        return false;
      }

      if (!a_action.CanExecute)
      {
        return false;
      }
      return true;
    }



    /// <summary>
    ///   Creates a new weak action based on the provided action.
    /// </summary>
    /// <param name="a_action">The action to use when the created action gets executed.</param>
    /// <param name="a_strong">If set to <c>true</c> create a strong reference on the action's target.</param>
    /// <returns>If the action was not null returns a new <see cref="ATWeakAction" />.</returns>
    public static ATWeakAction AutoCreate(Action a_action, Boolean a_strong = false)
    {
      if (a_action == null)
      {
        return null;
      }
      return new ATWeakAction(a_action, a_strong);
    }



    #region Overrides of ATWeakAction
    /// <summary>
    /// Gets a value indicating whether this instance is alive. Only works for non-static targets.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is alive; otherwise, <c>false</c>.
    /// </value>
    public virtual Boolean IsAlive
    {
      get
      {
        // A null action in the constructor leaves both fields unset, so the action counts as dead.
        if (m_staticAction == null && Reference == null)
        {
          return false;
        }
        // Strong or static actions count as alive unless a weakly held a_target has been
        // collected.
        return m_staticAction == null ? Reference.IsAlive : (Reference == null || Reference.IsAlive);
      }
    }



    /// <summary>
    ///   Gets the target, if the target is still alive, or <c>null</c> otherwise. Provides different values for statically referenced actions.
    /// </summary>
    public object Target
    {
      get { return Reference == null ? null : Reference.Target; }
    }



    /// <summary>
    ///   Gets the target, if the target is still alive, or <c>null</c> otherwise.
    /// </summary>
    protected object ActionTarget
    {
      get { return ActionReference == null ? null : ActionReference.Target; }
    }
    #endregion Overrides of ATWeakAction

    /// <summary>
    ///   Executes the action, if the action has not been discarded yet, or it's target isn't alive anymore.
    ///   Cannot be overridden.
    /// </summary>
    public void Execute()
    {
      if (m_staticAction != null)
      {
        // Strong or static actions run directly without checking IsAlive.
        m_staticAction();
        return;
      }

      // Read into a local first so the target cannot be collected between the null check and the
      // reflection call.
      Object target = ActionTarget;
      if (IsAlive && Method != null && ActionReference != null && target != null)
      {
        // Reflection wraps exceptions thrown by the callee in TargetInvocationException.
        Method.Invoke(target, new Object[0]);
      }
    }



    #region Overrides of ATWeakAction
    /// <summary>
    ///   Executes the action, if the current weak action has no parameters.
    /// </summary>
    /// <param name="a_argument">The a_argument.</param>
    /// <param name="a_reverseOrder">if set to <c>true</c> [a_reverse order].</param>
    public virtual void AutoExecute(Object a_argument, Boolean a_reverseOrder = false)
    {
      // The arguments are ignored because this action takes no parameters.
      Execute();
    }



    /// <summary>
    ///   Executes the action, if the current weak action has no parameters.
    /// </summary>
    /// <param name="a_argument1">The a_argument1.</param>
    /// <param name="a_argument2">The a_argument2.</param>
    /// <param name="a_reverseOrder">if set to <c>true</c> [a_reverse order].</param>
    public virtual void AutoExecute(Object a_argument1, Object a_argument2, Boolean a_reverseOrder = false)
    {
      Execute();
    }
    #endregion Overrides of ATWeakAction

    #region Implementation of IATSmartDisposable
    /// <summary>
    /// Disposes of callbacks or event handlers (internal wiring).
    /// Destroys all weak/strong references (to objects or callbacks).      
    /// </summary>
    public virtual void SmartDispose()
    {
      Reference = null;
      ActionReference = null;
      Method = null;
      m_staticAction = null;
    }
    #endregion Implementation of IATSmartDisposable
  }
}
