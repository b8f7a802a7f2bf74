// Stand-in for the Office core type library (office.dll, not served): the base interface of the Office
// automation objects. No caller uses its members yet.
namespace Microsoft.Office.Core {
    public interface _IMsoDispObj {
    }
}
