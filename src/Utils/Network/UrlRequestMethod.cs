/*
 * Two request methods: GET is implicitly 0 and POST is 1.
 */
namespace Utils.Network
{
    public enum UrlRequestMethod
    {
        GET,
        POST
    }
}
