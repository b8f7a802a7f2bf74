using System;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Model
{
    /// <summary>Command whose delegates receive the command parameter typed as <typeparamref name="T"/>.</summary>
    /// <typeparam name="T">Expected type of the command parameter.</typeparam>
    public class ATCommand<T> : ATCommand
    {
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
        public ATCommand(ATCommandId a_id, Func<T, IATCommandData, Task> a_execute = null, Func<T, IATCommandData, Boolean> a_canExecute = null, Func<T, IATCommandData, Boolean> a_isVisible = null, Func<T, IATCommandData, Boolean> a_isChecked = null, Func<T, IATCommandData, Object> a_commandText = null, Func<T, IATCommandData, Object> a_toolTipText = null, Func<T, IATCommandData, Int32> a_order = null, Feature a_staticFeatures = Feature.Empty, Feature a_strongFeatures = Feature.All)
            : this(null, a_id, a_execute, a_canExecute, a_isVisible, a_isChecked, a_commandText, a_toolTipText, a_order, a_staticFeatures, a_strongFeatures)
        {
        }

        /// <summary>Constructor with linked command. Delegates that are not set here are taken from the linked command.</summary>
        /// <param name="a_linked">Linked command.</param>
        /// <param name="a_id">Command identification (null: the one of the linked command).</param>
        /// <param name="a_execute">Execute nullable function.</param>
        /// <param name="a_canExecute">Can execute delegate.</param>
        /// <param name="a_isVisible">Is visible delegate.</param>
        /// <param name="a_isChecked">Is checked delegate.</param>
        /// <param name="a_commandText">Command text delegate.</param>
        /// <param name="a_toolTipText">Tooltip text delegate.</param>
        /// <param name="a_order">Order nullable function.</param>
        /// <param name="a_staticFeatures">The static features.</param>
        /// <param name="a_strongFeatures">Create commands with strong delegate references.</param>
        public ATCommand(ATCommand a_linked, ATCommandId? a_id = null, Func<T, IATCommandData, Task> a_execute = null, Func<T, IATCommandData, Boolean> a_canExecute = null, Func<T, IATCommandData, Boolean> a_isVisible = null, Func<T, IATCommandData, Boolean> a_isChecked = null, Func<T, IATCommandData, Object> a_commandText = null, Func<T, IATCommandData, Object> a_toolTipText = null, Func<T, IATCommandData, Int32> a_order = null, Feature a_staticFeatures = Feature.Empty, Feature a_strongFeatures = Feature.All)
            : base(a_linked,
                   a_id,
                   ATWeakFunc<T, IATCommandData, Task>.AutoCreate(a_execute, a_strongFeatures.HasFlag(Feature.Execute)),
                   ATWeakFunc<T, IATCommandData, Boolean>.AutoCreate(a_canExecute, a_strongFeatures.HasFlag(Feature.CanExecute)),
                   ATWeakFunc<T, IATCommandData, Boolean>.AutoCreate(a_isVisible, a_strongFeatures.HasFlag(Feature.IsVisible)),
                   ATWeakFunc<T, IATCommandData, Boolean>.AutoCreate(a_isChecked, a_strongFeatures.HasFlag(Feature.IsChecked)),
                   ATWeakFunc<T, IATCommandData, Object>.AutoCreate(a_commandText, a_strongFeatures.HasFlag(Feature.CommandText)),
                   ATWeakFunc<T, IATCommandData, Object>.AutoCreate(a_toolTipText, a_strongFeatures.HasFlag(Feature.ToolTipText)),
                   ATWeakFunc<T, IATCommandData, Int32>.AutoCreate(a_order, a_strongFeatures.HasFlag(Feature.Order)),
                   null, a_staticFeatures)
        {
        }

        /// <summary>Constructor with linked command whose delegates get the parameter converted by <paramref name="a_convertParameter"/>.</summary>
        /// <param name="a_linked">Linked command.</param>
        /// <param name="a_convertParameter">Converts the parameter for the delegates of the linked command.</param>
        /// <param name="a_id">Command identification (null: the one of the linked command).</param>
        public ATCommand(ATCommand a_linked, Func<T, Object> a_convertParameter, ATCommandId? a_id = null, Func<T, IATCommandData, Task> a_execute = null, Func<T, IATCommandData, Boolean> a_canExecute = null, Func<T, IATCommandData, Boolean> a_isVisible = null, Func<T, IATCommandData, Boolean> a_isChecked = null, Func<T, IATCommandData, Object> a_commandText = null, Func<T, IATCommandData, Object> a_toolTipText = null, Func<T, IATCommandData, Int32> a_order = null, Feature a_staticFeatures = Feature.Empty, Feature a_strongFeatures = Feature.All)
            : base(a_linked,
                   a_id,
                   ATWeakFunc<T, IATCommandData, Task>.AutoCreate(a_execute, a_strongFeatures.HasFlag(Feature.Execute)),
                   ATWeakFunc<T, IATCommandData, Boolean>.AutoCreate(a_canExecute, a_strongFeatures.HasFlag(Feature.CanExecute)),
                   ATWeakFunc<T, IATCommandData, Boolean>.AutoCreate(a_isVisible, a_strongFeatures.HasFlag(Feature.IsVisible)),
                   ATWeakFunc<T, IATCommandData, Boolean>.AutoCreate(a_isChecked, a_strongFeatures.HasFlag(Feature.IsChecked)),
                   ATWeakFunc<T, IATCommandData, Object>.AutoCreate(a_commandText, a_strongFeatures.HasFlag(Feature.CommandText)),
                   ATWeakFunc<T, IATCommandData, Object>.AutoCreate(a_toolTipText, a_strongFeatures.HasFlag(Feature.ToolTipText)),
                   ATWeakFunc<T, IATCommandData, Int32>.AutoCreate(a_order, a_strongFeatures.HasFlag(Feature.Order)),
                   ATWeakFunc<T, Object>.AutoCreate(a_convertParameter, a_strongFeatures.HasFlag(Feature.ConvertParameter)), a_staticFeatures)
        {
        }

        /// <summary>Expected type for command parameter.</summary>
        public override Type ParameterType
        {
            get { return typeof(T); }
        }

        /// <summary>A parameter that fails conversion is handed on as default(T).</summary>
        protected override Object GetDefaultParameter()
        {
            return default(T);
        }
    }
}
