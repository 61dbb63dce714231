/*
 * Pairs a pattern string with an ISkinPartDefinition.
 */
namespace Skinning.BodyParts
{
  public interface ILookupPart
  {
    string Pattern { get; }
    ISkinPartDefinition Definition { get; }
  }
}
