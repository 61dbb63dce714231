/*
 * Holds an RGBA color as four public floats; no range checking is applied.
 */
namespace ZendeskSDK {
    public class ZenColor {

		public float Red;
		public float Green;
		public float Blue;
		public float Alpha;

		/// <summary>
		/// When alpha is omitted it defaults to 1f, which is fully opaque.
		/// </summary>
		public ZenColor(float red, float green, float blue) : this(red, green, blue, 1f) {
		}

		public ZenColor(float red, float green, float blue, float alpha) {
			Red = red;
			Green = green;
			Blue = blue;
			Alpha = alpha;
		}
	}
}
