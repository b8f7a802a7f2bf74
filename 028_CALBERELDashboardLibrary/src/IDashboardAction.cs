/*
 * Contract for a contact-based action: CreateContext turns a contact and culture into the
 * IDashboardContext that the other methods take, and DisposeContext receives such a context back.
 */
using System.Globalization;

namespace CALBEREL.DashboardLibrary;

public interface IDashboardAction
{
    bool IsValid(IDashboardContext context);
    string ApplicationDisplayName { get; }
    string ApplicationID { get; }
    string ActionID { get; }
    string ActionName { get; }
    string Culture { get; }
    string GetActionString(IDashboardContext context);
    string GetActionText(IDashboardContext context);
    IDashboardContext CreateContext(IDashboardContact contact, System.Globalization.CultureInfo clientCulture);
    void DisposeContext(IDashboardContext context);
}
