/*
 * An empty appearance type with only a parameterless constructor and no state.
 */
namespace ZendeskSDK {
    public class IOSAppearance {

		public IOSAppearance() {
		}
	}
}
