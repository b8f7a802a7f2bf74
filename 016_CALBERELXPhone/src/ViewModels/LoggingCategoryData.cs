/*
 * View-model row for one client log category. It wraps the category info to expose its localized
 * name and description, plus an Enabled flag that reads and writes the category's trace level.
 * Without a wrapped category, placeholder texts are shown and Enabled is true.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using System.Diagnostics;
using System.Linq.Expressions;

namespace CALBEREL.XPhone.ViewModels
{
    public sealed class LoggingCategoryData : ATPropertyChangedBase
    {
        #region Properties

        /// <summary>
        /// Property info with a default of true, passed to AutoSet whenever Enabled is written.
        /// </summary>
        public static readonly ATPropertyInfo EnabledProperty = ATPropertyInfo.Create<LoggingCategoryData>(c => c.Enabled, true);

        private readonly ATClientLogCategoryInfo _logCategoryInfo;

        internal ATClientLogCategoryInfo CategoryInfos => _logCategoryInfo;

        /// <summary>
        /// The parameterless constructor leaves the category null, so every property returns its
        /// placeholder.
        /// </summary>
        public LoggingCategoryData()
        {
            // For Blend
        }

        public LoggingCategoryData(ATClientLogCategoryInfo logCategoryInfo)
        {
            _logCategoryInfo = logCategoryInfo;
        }

        
        public string DisplayName => _logCategoryInfo == null ? "Some name" : _logCategoryInfo.DisplayName.GetLocalValue();
   
        
        public string Description => _logCategoryInfo == null ? "Some description" : _logCategoryInfo.Description.GetLocalValue();

        
        [ATSupportPropertyChanged(true)]
        public bool? Enabled
        {
            get
            {
                if (_logCategoryInfo == null)
                    return true;
                // Off reads as false and Verbose reads as true. Any other level, such as Warning,
                // falls back to the value last stored through AutoSet.
                switch (_logCategoryInfo.LogLevel)
                {
                    case TraceLevel.Off:
                        return false;
                    case TraceLevel.Verbose:
                        return true;
                }
                return AutoGet<bool?>();
            }
            set
            {
                if (_logCategoryInfo != null)
                    _logCategoryInfo.LogLevel = value == false ? TraceLevel.Off : TraceLevel.Verbose;
                AutoSet(value, EnabledProperty);
            }
        }

       
        [ATSupportPropertyChanged(true)]
        public bool Editable
        {
            get => AutoGet(true);
            set => AutoSet(value);
        }

        #endregion
    }
}
