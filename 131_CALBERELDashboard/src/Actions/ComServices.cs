using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace CALBEREL.Dashboard.Actions
{
    public static class ComServices
    {
        /// <summary>
        /// Releases the COM object.
        /// </summary>
        /// <param name="comObjects">The COM objects.</param>
        public static void ReleaseComObject(params object[] comObjects) {
            if (comObjects == null)
                return;

            // An exception raised while handling one argument is swallowed, so the remaining
            // arguments are still released.
            foreach (object comObject in comObjects) {
                try {
                    if (comObject == null)
                        continue;

                    // A non-COM collection, such as an array or a list of COM objects, is walked
                    // and each element is released. A COM object that is itself enumerable is
                    // released as a whole and not walked.
                    if (!System.Runtime.InteropServices.Marshal.IsComObject(comObject) && comObject is IEnumerable) {
                        IEnumerator enumerator = (comObject as IEnumerable).GetEnumerator();
                        while (enumerator.MoveNext()) {
                            Release(enumerator.Current);
                        }
                    } else {
                        Release(comObject);
                    }
                } catch (Exception) {
                }

            }
        }

        /// <summary>
        /// Releases the specified com object.
        /// </summary>
        /// <param name="comObject">The com object.</param>
        private static void Release(object comObject) {
            if (comObject == null)
                return;

            // Marshal.ReleaseComObject throws for anything that is not a COM object, so plain .NET
            // values are skipped here.
            if (!System.Runtime.InteropServices.Marshal.IsComObject(comObject))
                return;

            try {
                // Each call lowers the runtime callable wrapper's reference count by only one.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(comObject);
            } catch (Exception) {
            }
        }





    }


    /// <summary>
    /// Instances are immutable after construction. Pos and IsRequired are stored as given, without
    /// any range or null checks on Attribute.
    /// </summary>
    public class DbAttributeInfo
    {
        /// <summary>
        /// Gets the DbAttribute of the DbAttributeInfo.
        /// </summary>
        public DbAttribute Attribute { get; private set; }

        /// <summary>
        /// The position where the database attribute information should be displayed. 
        /// </summary>
        public Int32 Pos { get; private set; }

        /// <summary>
        /// Gets the value which indicates whether the value must not be empty or not. 
        /// </summary>
        public Boolean IsRequired { get; private set; }

        /// <summary>
        /// Initializes a new instance of the DbAttributeInfo class. 
        /// </summary>
        /// <param name="attribute">The database attribute.</param>
        /// <param name="pos">The position of the database attribute in a list.</param>
        /// <param name="isRequired">The value which indicates whether the element is required or not.</param>
        public DbAttributeInfo(DbAttribute attribute, Int32 pos, Boolean isRequired = false)
        {
            this.Attribute = attribute;
            this.Pos = pos;
            this.IsRequired = isRequired;
        }
    }





}
