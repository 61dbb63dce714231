/*
 * Identity shared by definitions: an id, a localization key, and composite and preview bundle
 * names.
 */
using Map.Objects.Static;
using Map.Objects.Static.Definitions;

namespace Skinning
{
  public interface IDefinition
  {
    string Id { get; }
    string LocalizationKey { get; }
    string CompositeBundleName { get; }
    string PreviewBundleName { get; }
  }
}
