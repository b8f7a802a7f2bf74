/*
 * Supplies one shared visual action manager for VDir search objects that reports module id
 * VDirEngine and name ObjectActionManagerVDirSearch, and clears the actions inherited from its
 * base when it is built.
 */
using CALBEREL.Atlas.Visualization;
using System.Linq;

namespace CALBEREL.Atlas.Visualization.VDir 
{ 
    internal sealed class ActionManagerVDirSearch : ATVisualActionManager
    {
        #region Singleton

        private static ActionManagerVDirSearch instance;

        /// <summary>
        /// The static constructor builds the only instance, the private constructor keeps others
        /// from being made, and Instance always returns that one object.
        /// </summary>
        static ActionManagerVDirSearch()
        {
            instance = new ActionManagerVDirSearch();
        }

        private ActionManagerVDirSearch()
        {
            CollectClientActions();
        }

        #endregion

        #region Overrides

        public static ActionManagerVDirSearch Instance
        {
            get
            {
                return instance;
            }
        }

        public static string ObjectName
        {
            get
            {
                return "ObjectActionManagerVDirSearch";
            }
        }

        public override string ModuleId
        {
            get
            {
                return "VDirEngine";
            }
        }

        /// <summary>
        /// Name reuses ObjectName, so both report the same string.
        /// </summary>
        public override string Name
        {
            get
            {
                return ActionManagerVDirSearch.ObjectName;
            }
        }

        #endregion

        #region private methods

        private void CollectClientActions()
        {
            // COIN88029: Remove default client actions coming from base class.
            base.RemoveAllActions();
        }

        #endregion
    } 
}
