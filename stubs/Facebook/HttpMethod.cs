// Stand-in for the Facebook SDK (Facebook.HttpMethod): the verbs FB.API is called with.
namespace Facebook
{
    public enum HttpMethod
    {
        GET,
        DELETE
    }
}
