using System;

// ReSharper disable CheckNamespace

namespace CALBEREL.Atlas.Model
{
  /// <summary>
  /// Used for weak {Action} references.
  /// Encapsulates an action, with optional capability to store a strong reference to the object or to use a delegate instead of reflection to execute the action.
  /// </summary>
  /// <typeparam name="T1">The type of the first parameter.</typeparam>
  /// <typeparam name="T2">The type of the second parameter.</typeparam>
  public class ATWeakAction<T1, T2> : ATWeakAction 
  {
#pragma warning disable CS0649
    /// <summary>
    /// This hides the base field, so the base Execute and IsStatic do not see a strong delegate
    /// stored here.
    /// </summary>
    private Action<T1, T2> m_staticAction;
#pragma warning restore CS0649


    /// <summary>
    ///   Gets the name of the method.
    /// </summary>
    public override String MethodName
    {
      get { return m_staticAction == null ? Method.Name : m_staticAction.Method.Name; }
    }



    #region Overrides of ATWeakAction
    /// <summary>
    /// Gets a value indicating whether this instance is alive. Only works for non-static targets.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is alive; otherwise, <c>false</c>.
    /// </value>
    public override Boolean IsAlive
    {
      get
      {
        if (m_staticAction == null && Reference == null)
        {
          return false;
        }
        // Same rule as the base class, but it reads this class's own field.
        return m_staticAction == null ? Reference.IsAlive : (Reference == null || Reference.IsAlive);
      }
    }
    #endregion Overrides of ATWeakAction



    /// <summary>
    ///   Initializes a new instance of the <see cref = "ATWeakAction{T1,T2}" /> class.
    /// </summary>
    /// <param name = "a_action">The action to execute when <see cref = "Execute" /> is executed.</param>
    /// <param name="a_strong">Stores a strong reference instead of a <see cref="WeakReference"/> to the action's target.</param>
    public ATWeakAction(Action<T1, T2> a_action, Boolean a_strong = false) 
      : this(a_action == null 
      ? null 
      : a_action.Target, a_action, a_strong)
    { }



    /// <summary>
    ///   Initializes a new instance of the <see cref = "ATWeakAction{T1,T2}" /> class.
    /// </summary>
    /// <param name = "a_target">The target object to store by <see cref = "WeakReference" />.</param>
    /// <param name = "a_action">The action to execute when <see cref = "Execute" /> is executed.</param>
    /// <param name="a_strong">Stores a strong reference instead of a <see cref="WeakReference"/> to the action's target.</param>
    public ATWeakAction(object a_target, Action<T1, T2> a_action, Boolean a_strong = false)
    {
      if (a_action == null)
      {
        return;
      }

      // Strong or static delegates are kept as they are; all other actions are held through a
      // MethodInfo and weak references.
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
        ActionReference = new WeakReference(a_action.Target);
        Reference = new WeakReference(a_target);
      }
    }



    /// <summary>
    ///   Creates a new weak action based on the provided action.
    /// </summary>
    /// <param name="a_action">The action to use when the created action gets executed.</param>
    /// <returns>If the action was not null returns a new instance of <see cref="ATWeakAction{T1,T2}"/>.</returns>
    public new static ATWeakAction<T1, T2> AutoCreate(Action<T1, T2> a_action, Boolean a_strong = false)
    {
      if (a_action == null)
      {
        return null;
      }
      return new ATWeakAction<T1, T2>(a_action, a_strong);
    }



    /// <summary>
    ///   Executes the action, if the action has not been discarded yet, or it's target isn't alive anymore.
    ///   The parameter is set to the default value.
    /// </summary>
    public new void Execute()
    {
      // Hides the base Execute, so both parameters are passed as their default values only when
      // this type is called directly.
      Execute(default(T1), default(T2));
    }



    /// <summary>
    ///   Executes the action, if the action has not been discarded yet, or it's target isn't alive anymore.
    /// </summary>
    /// <param name = "a_parameter1">The parameter 1 to pass to the action.</param>
    /// <param name = "a_parameter2">The parameter 2 to pass to the action.</param>
    public void Execute(T1 a_parameter1, T2 a_parameter2)
    {
      if (m_staticAction != null)
      {
        m_staticAction(a_parameter1, a_parameter2);
        return;
      }

      Object target = ActionTarget;
      if (IsAlive && Method != null && ActionReference != null && target != null)
      {
        // Both arguments are boxed into the array in declaration order for the reflected call.
        Method.Invoke(target, new Object[] { a_parameter1, a_parameter2 });
      }
    }



    #region Overrides of ATWeakAction
    /// <summary>
    ///   Executes the action with the single argument as first parameter (or as second parameter in reverse order),
    ///   the other parameter is set to its default value.
    /// </summary>
    /// <param name="a_argument">The a_argument.</param>
    /// <param name="a_reverseOrder">if set to <c>true</c> [a_reverse order].</param>
    public override void AutoExecute(Object a_argument, Boolean a_reverseOrder = false)
    {
      // Reverse order puts the single argument in the second slot and leaves the first at
      // default(T1).
      if (a_reverseOrder)
      {
        Execute(default(T1), (T2)a_argument);
        return;
      }
      Execute((T1)a_argument, default(T2));
    }



    /// <summary>
    ///   Executes the action, if the current weak action has two parameters - typeof parameter1 == typeof(<see cref="T1"/>) and typeof(<see cref="T2"/>)==typeof(<see cref="T2"/>).
    /// </summary>
    /// <param name="a_argument1">The a_argument1.</param>
    /// <param name="a_argument2">The a_argument2.</param>
    /// <param name="a_reverseOrder">if set to <c>true</c> [a_reverse order].</param>
    public override void AutoExecute(Object a_argument1, Object a_argument2, Boolean a_reverseOrder = false)
    {
      // a_reverseOrder is not used here; the arguments are always passed in the given order.
      Execute((T1)a_argument1, (T2)a_argument2);
    }

    #region Implementation of IATSmartDisposable
    /// <summary>
    /// Destroys all weak/strong references (to objects or callbacks).      
    /// </summary>
    public override void SmartDispose()
    {
      // Clears the hidden delegate before the base clears the shared references.
      m_staticAction = null;
      base.SmartDispose();
    }
    #endregion Implementation of IATSmartDisposable
    #endregion Overrides of ATWeakAction
  }
}
