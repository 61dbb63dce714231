/*
 * Process stage identifiers, each carrying its string through a StringValue attribute.
 */
using Utils;

namespace Services.Stats
{
  public enum Process
  {
    [StringValue("preInit")] PreInit,
    [StringValue("init")] Init,
    [StringValue("loading")] Loading,
    [StringValue("zeroSceneInit")] ZeroInit
  }
}
