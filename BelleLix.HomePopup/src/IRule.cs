/*
 * Contract for a rule that exposes a settable error message.
 */
namespace BelleLix.HomePopup
{
  public interface IRule
  {
    string ErrorMessage { get; set; }
  }
}
