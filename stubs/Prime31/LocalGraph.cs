// Stand-in for Prime31's REST kit: the Graph answers the Facebook stand-in gives, built from FacebookSettings.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Prime31;

namespace P31RestKit
{
    public static class LocalGraph
    {
        // "me?..." gives the user, "me/friends?..." gives {"data":[friends]}; other paths give null.
        public static object Answer(string path)
        {
            string node = path.Split('?')[0].Trim('/');
            Match m = Regex.Match(path, @"picture\.width\((\d+)\)");
            int width = m.Success ? int.Parse(m.Groups[1].Value) : 0;
            if (node == "me") return Person(FacebookSettings.userId, FacebookSettings.userName, width);
            if (node == "me/friends")
            {
                var data = new List<object>();
                foreach (FacebookSettings.Friend f in FacebookSettings.friends)
                {
                    Dictionary<string, object> friend = Person(f.id, f.name, width);
                    // The Graph names "installed" only for friends who have the app.
                    if (f.installed) friend["installed"] = true;
                    data.Add(friend);
                }
                return new Dictionary<string, object> { { "data", data } };
            }
            return null;
        }

        static Dictionary<string, object> Person(string id, string name, int width)
        {
            var picture = new Dictionary<string, object>
            {
                { "url", FacebookSettings.pictureBaseUrl + id },
                { "is_silhouette", false },
            };
            if (width > 0)
            {
                picture["width"] = (long)width;
                picture["height"] = (long)width;
            }
            return new Dictionary<string, object>
            {
                { "id", id },
                { "name", name ?? "" },
                { "picture", new Dictionary<string, object> { { "data", picture } } },
            };
        }
    }
}
