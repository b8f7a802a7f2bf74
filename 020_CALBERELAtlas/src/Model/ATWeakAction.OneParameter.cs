using System;

// ReSharper disable CheckNamespace

namespace CALBEREL.Atlas.Model
{
  /// <summary>
  /// Used for weak {Action} references.
  /// Encapsulates an action, with optional capability to store a strong reference to the object or to use a delegate instead of reflection to execute the action.
  /// </summary>
  /// <typeparam name="T">The type of the parameter.</typeparam>
  public class ATWeakAction<T> : ATWeakAction
  {
#pragma warning disable CS0649
    /// <summary>
    /// This hides the base field of the same name, so the base Execute and IsStatic only see the
    /// base field, which this class never sets.
    /// </summary>
    Action<T> m_staticAction;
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
        // Uses this class's own field, which the base IsAlive cannot see.
        return m_staticAction == null ? Reference.IsAlive : (Reference == null || Reference.IsAlive);
      }
    }
    #endregion Overrides of ATWeakAction



    /// <summary>
    ///   Initializes a new instance of the <see cref = "ATWeakAction{T}" /> class.
    /// </summary>
    /// <param name = "a_action">The action to execute when <see cref = "Execute" /> is executed.</param>
    /// <param name="a_strong">Stores a strong reference instead of a <see cref="WeakReference"/> to the action's target.</param>
    public ATWeakAction(Action<T> a_action, Boolean a_strong = false)
      : this(a_action == null 
      ? null 
      : a_action.Target, a_action, a_strong)
    { }



    /// <summary>
    ///   Initializes a new instance of the <see cref = "ATWeakAction{T}" /> class.
    /// </summary>
    /// <param name = "a_target">The target object to store by <see cref = "WeakReference" />.</param>
    /// <param name = "a_action">The action to execute when <see cref = "Execute" /> is executed.</param>
    /// <param name="a_strong">Stores a strong reference instead of a <see cref="WeakReference"/> to the action's target.</param>
    public ATWeakAction(object a_target, Action<T> a_action, Boolean a_strong = false)
    {
      if (a_action == null)
      {
        return;
      }

      // Same split as the base class: strong or static actions keep the delegate, other actions
      // keep a MethodInfo and a weak target.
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
    /// <returns>If the action was not null returns a new instance of <see cref="ATWeakAction{T}"/>.</returns>
    public new static ATWeakAction<T> AutoCreate(Action<T> a_action, Boolean a_strong = false)
    {
      if (a_action == null)
      {
        return null;
      }
      return new ATWeakAction<T>(a_action, a_strong);
    }



    /// <summary>
    ///   Executes the action, if the action has not been discarded yet, or it's target isn't alive anymore.
    ///   The parameter is set to the default value.
    /// </summary>
    public new void Execute()
    {
      // Hides the base Execute, so a call through an ATWeakAction reference runs the base method
      // instead, with no parameter.
      Execute(default(T));
    }



    /// <summary>
    ///   Executes the action, if the action has not been discarded yet, or it's target isn't alive anymore.
    /// </summary>
    /// <param name = "a_parameter">The parameter to pass to the action.</param>
    public void Execute(T a_parameter)
    {
      if (m_staticAction != null)
      {
        m_staticAction(a_parameter);
        return;
      }
      
      Object target = ActionTarget;
      if (IsAlive && Method != null && ActionReference != null && target != null)
      {
        // The argument is boxed into the array; a value that does not match the parameter type
        // makes Invoke throw ArgumentException.
        Method.Invoke(target, new Object[] { a_parameter });
      }
    }



    #region Overrides of ATWeakAction
    /// <summary>
    ///   Executes the action with the single argument as parameter.
    /// </summary>
    /// <param name="a_argument">The a_argument.</param>
    /// <param name="a_reverseOrder">if set to <c>true</c> [a_reverse order].</param>
    public override void AutoExecute(Object a_argument, Boolean a_reverseOrder = false)
    {
      // A null argument unboxed to a value type T throws NullReferenceException.
      Execute((T)a_argument);
    }



    /// <summary>
    ///   Executes the action, if the current weak action has two parameters (they both must have the same type) - but the current has only one. 
    ///   Executes it for the first argument, and in reverse order also before that for the second argument.
    /// </summary>
    /// <param name="a_argument1">The a_argument1.</param>
    /// <param name="a_argument2">The a_argument2.</param>
    /// <param name="a_reverseOrder">if set to <c>true</c> [a_reverse order].</param>
    public override void AutoExecute(Object a_argument1, Object a_argument2, Boolean a_reverseOrder = false)
    {
      // In reverse order the action runs twice: first with the second argument, then with the
      // first.
      if (a_reverseOrder)
      {
        Execute((T)a_argument2);
      }
      Execute((T)a_argument1);
    }

    #region Implementation of IATSmartDisposable
    /// <summary>
    /// Destroys all weak/strong references (to objects or callbacks).      
    /// </summary>
    public override void SmartDispose()
    {
      // Clears the hidden field as well, since base.SmartDispose only clears the base field.
      m_staticAction = null;
      base.SmartDispose();
    }
    #endregion Implementation of IATSmartDisposable
    #endregion Overrides of ATWeakAction
  }
}
