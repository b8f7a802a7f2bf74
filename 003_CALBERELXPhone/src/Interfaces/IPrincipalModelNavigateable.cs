namespace CALBEREL.XPhone.Interfaces
{
  /// <summary>
  /// Main point here is that Enter & Leave get called up via PrincipalModel.
  /// If a new window is external (min/max-box) these methods won't work at all due to models etc.
  /// </summary>
  public interface IPrincipalModelNavigateable
  {
    /// <summary>
    /// Enter and Leave receive the other side of the navigation as object, so check its type before
    /// use.
    /// </summary>
    void Enter(object a_navigatedFromViewModel);
    void Leave(object a_navigateToViewModel);
  }
}
