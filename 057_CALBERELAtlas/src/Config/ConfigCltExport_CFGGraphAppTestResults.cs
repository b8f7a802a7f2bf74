/*
 * Graph app test results: the base holds success and an optional error, and the derived result
 * adds the permissions found and the permissions needed. All are data members, so the results
 * serialize.
 */
using CALBEREL.Atlas.Visualization;

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Config
{
    [DataContract]
    public class CFGGraphAppPermissionTestResult : CFGGraphAppTestResultBase
    {
        /// <summary>
        /// Both permission lists default to null and are stored by reference as given. Success and
        /// error go to the base.
        /// </summary>
        public CFGGraphAppPermissionTestResult(
            bool isSuccess,
            IEnumerable<string> permissions = null,
            IEnumerable<string> neededPermissions = null,
            ATVisualParamObjectError error = null
            ) : base(isSuccess, error)
        {
            this.Permissions = permissions;
            this.NeededPermissions = neededPermissions;
        }

        [DataMember]
        public IEnumerable<string> Permissions { get; set; }

        [DataMember]
        public IEnumerable<string> NeededPermissions { get; set; }
    }

    [DataContract]
    public class CFGGraphAppTestResultBase : ATVisualParamObject
    {
        public CFGGraphAppTestResultBase
            (bool isSuccess,
            ATVisualParamObjectError error = null
            )
        {
            this.IsSuccess = isSuccess;
            this.Error = error;
        }

        [DataMember]
        public bool IsSuccess { get; set; }

        [DataMember]
        public ATVisualParamObjectError Error { get; set; }

        public override string ToString()
        {
            // Prints IsSuccess, then Error on the next line. A null Error leaves just
            // "IsSuccess=True" and a newline.
            return $"{nameof(this.IsSuccess)}={this.IsSuccess}{Environment.NewLine}{this.Error}";
        }
    }
}
