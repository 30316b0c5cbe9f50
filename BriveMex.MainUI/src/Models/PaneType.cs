/*
 * Two pane kinds; Normal, the first member, is the enum's default value.
 */
namespace BriveMex.MainUI.Models
{
  public enum PaneType
  {
    Normal,
    Restricted
  }
}
