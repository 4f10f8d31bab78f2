// Stand-in for the Facebook SDK, a sign-in service that is not rebuilt here: nobody can log in, so FB.IsLoggedIn
// is false unless a test sets it, and the Graph API answers with an error while nobody is logged in.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public enum HttpMethod { POST }

    public delegate void FacebookDelegate<T>(T result);

    public interface IGraphResult
    {
        string Error { get; }
    }

    class GraphResult : IGraphResult
    {
        public string Error { get; set; }
    }

    public static class FB
    {
        public static bool IsLoggedIn { get; set; }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData) =>
            callback(new GraphResult { Error = IsLoggedIn ? null : "Not logged in" });
    }
}
