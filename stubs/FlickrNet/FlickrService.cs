// Stand-in for the Flickr web service behind FlickrNet: answers from Data/flickr.xml plus state saved by earlier calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace FlickrNet
{
    // State (issued tokens, uploads) lives in FLICKR_SERVICE_STATE or LocalApplicationData/FlickrServiceStandIn.
    // Every member except Call expects the lock that Call takes to be held.
    internal static class FlickrService
    {
        private static readonly object gate = new object();
        private static string dataDir, stateDir;
        private static XDocument data, state;

        // Runs body under the service lock, loading data and state on first use.
        internal static T Call<T>(Func<T> body)
        {
            lock (gate)
            {
                if (data == null)
                {
                    string dir = Environment.GetEnvironmentVariable("FLICKR_SERVICE_STATE");
                    if (string.IsNullOrEmpty(dir))
                    {
                        dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FlickrServiceStandIn");
                    }
                    stateDir = Path.GetFullPath(dir);
                    string stateFile = Path.Combine(stateDir, "state.xml");
                    state = File.Exists(stateFile) ? XDocument.Load(stateFile) : new XDocument(new XElement("state"));
                    dataDir = Path.Combine(AppContext.BaseDirectory, "FlickrData");
                    data = XDocument.Load(Path.Combine(dataDir, "flickr.xml"));
                }
                return body();
            }
        }

        // Checks the API key and access token, then runs body with the signed-in user id (or null).
        internal static T Call<T>(string apiKey, string token, string secret, string needs, Func<string, T> body)
        {
            return Call(() =>
            {
                if (string.IsNullOrEmpty(apiKey))
                {
                    throw Error("Invalid API Key (Key has invalid format)");
                }
                string user = null;
                if (!string.IsNullOrEmpty(token))
                {
                    XElement access = Find("access", token);
                    if (access == null)
                    {
                        throw Error("Invalid auth token");
                    }
                    if ((string)access.Attribute("secret") != secret)
                    {
                        throw Error("Invalid signature");
                    }
                    user = (string)access.Attribute("user");
                }
                else if (needs != null)
                {
                    throw Error("Insufficient permissions. Method requires " + needs + " privileges; none granted.");
                }
                return body(user);
            });
        }

        internal static PhotoCollection Interestingness(int page, int perPage)
        {
            // Ordered by view count alone, whereas Flickr ranks interestingness by its own
            // measure.
            return Page(Photos().Where(IsPublic).OrderByDescending(p => (int)p.Attribute("views")), page, perPage);
        }

        internal static PhotoCollection Recent(int page, int perPage)
        {
            return Page(Newest(Photos().Where(IsPublic)), page, perPage);
        }

        internal static PhotoCollection Search(string tags, int page, int perPage)
        {
            string[] wanted = (tags ?? "").Split(',').Select(t => t.Trim().ToLowerInvariant()).Where(t => t.Length > 0).ToArray();
            if (wanted.Length == 0)
            {
                throw Error("Parameterless searches have been disabled. Please use flickr.photos.getRecent instead.");
            }
            return Page(Newest(Photos().Where(p => IsPublic(p) && List(p, "tags").Intersect(wanted).Any())), page, perPage);
        }

        // The owner also sees their non-public photos.
        internal static PhotoCollection PeoplePhotos(string caller, string userId, int page, int perPage)
        {
            User(userId);
            return Page(Newest(Photos().Where(p => (string)p.Attribute("owner") == userId && (IsPublic(p) || caller == userId))), page, perPage);
        }

        internal static PhotoCollection PhotosOf(string userId, int page, int perPage)
        {
            User(userId);
            return Page(Newest(Photos().Where(p => IsPublic(p) && List(p, "people").Contains(userId))), page, perPage);
        }

        internal static PhotoCollection Favorites(string caller, int page, int perPage)
        {
            IEnumerable<XElement> favorites = List(User(caller), "favorites")
                .Select(id => Photos().FirstOrDefault(p => (string)p.Attribute("id") == id))
                .Where(p => p != null);
            return Page(favorites, page, perPage);
        }

        internal static ContactCollection Contacts(string caller)
        {
            ContactCollection contacts = new ContactCollection();
            foreach (string id in List(User(caller), "contacts"))
            {
                XElement user = User(id);
                contacts.Add(new Contact { UserName = (string)user.Attribute("username") });
            }
            contacts.Total = contacts.Count;
            return contacts;
        }

        internal static string Upload(string caller, byte[] bytes, string fileName, string title, string description, string tags, bool isPublic)
        {
            string id = (Photos().Max(p => long.Parse((string)p.Attribute("id"))) + 1).ToString();
            string extension = Path.GetExtension(fileName ?? "").ToLowerInvariant();
            string image = "Uploads/" + id + (extension == "" ? ".jpg" : extension);
            Directory.CreateDirectory(Path.Combine(stateDir, "Uploads"));
            // The bytes are stored as given, with no check that they form an image, whereas Flickr
            // rejects files it can't recognise.
            File.WriteAllBytes(Path.Combine(stateDir, image), bytes);
            string cleanTags = string.Join(" ", (tags ?? "").ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries));
            state.Root.Add(new XElement("photo",
                new XAttribute("id", id), new XAttribute("owner", caller), new XAttribute("title", title ?? ""),
                new XAttribute("description", description ?? ""), new XAttribute("tags", cleanTags), new XAttribute("views", 0),
                new XAttribute("uploaded", DateTime.UtcNow), new XAttribute("public", isPublic ? "1" : "0"),
                new XAttribute("image", image)));
            Save();
            return id;
        }

        internal static OAuthRequestToken RequestToken(string callbackUrl)
        {
            OAuthRequestToken token = new OAuthRequestToken { Token = NewToken(), TokenSecret = NewToken() };
            state.Root.Add(new XElement("request", new XAttribute("token", token.Token),
                new XAttribute("secret", token.TokenSecret), new XAttribute("callback", callbackUrl ?? "oob")));
            Save();
            return token;
        }

        // The sign-in page: userName approves the request token; returns the callback address.
        internal static string Approve(string token, string userName)
        {
            XElement user = data.Root.Elements("user").FirstOrDefault(u => string.Equals((string)u.Attribute("username"), userName, StringComparison.OrdinalIgnoreCase));
            if (user == null)
            {
                throw Error("Flickr sign-in refused: no account named '" + userName + "'.");
            }
            XElement request = Find("request", token);
            if (request == null)
            {
                throw Error("Flickr sign-in refused: the request token '" + token + "' is unknown or already used.");
            }
            string verifier = NewToken();
            request.SetAttributeValue("user", (string)user.Attribute("id"));
            request.SetAttributeValue("verifier", verifier);
            Save();
            return (string)request.Attribute("callback") + "?oauth_token=" + token + "&oauth_verifier=" + verifier;
        }

        internal static OAuthAccessToken AccessToken(OAuthRequestToken requestToken, string verifier)
        {
            XElement request = requestToken == null ? null : Find("request", requestToken.Token);
            if (request == null || (string)request.Attribute("secret") != requestToken.TokenSecret || request.Attribute("user") == null)
            {
                throw Error("oauth_problem=token_rejected");
            }
            if ((string)request.Attribute("verifier") != verifier)
            {
                throw Error("oauth_problem=verifier_invalid");
            }
            XElement user = User((string)request.Attribute("user"));
            OAuthAccessToken token = new OAuthAccessToken
            {
                Token = NewToken(),
                TokenSecret = NewToken(),
                UserId = (string)user.Attribute("id")
            };
            request.Remove();
            state.Root.Add(new XElement("access", new XAttribute("token", token.Token),
                new XAttribute("secret", token.TokenSecret), new XAttribute("user", token.UserId)));
            Save();
            return token;
        }

        private static IEnumerable<XElement> Photos()
        {
            return data.Root.Elements("photo").Concat(state.Root.Elements("photo"));
        }

        private static bool IsPublic(XElement photo)
        {
            return (string)photo.Attribute("public") == "1";
        }

        private static IEnumerable<XElement> Newest(IEnumerable<XElement> photos)
        {
            return photos.OrderByDescending(p => (DateTime)p.Attribute("uploaded"));
        }

        private static string[] List(XElement element, string name)
        {
            return ((string)element.Attribute(name) ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
        }

        private static XElement User(string id)
        {
            XElement user = data.Root.Elements("user").FirstOrDefault(u => (string)u.Attribute("id") == id);
            if (user == null)
            {
                throw Error("User not found");
            }
            return user;
        }

        private static XElement Find(string kind, string token)
        {
            return state.Root.Elements(kind).FirstOrDefault(e => (string)e.Attribute("token") == token);
        }

        private static PhotoCollection Page(IEnumerable<XElement> photos, int page, int perPage)
        {
            List<XElement> all = photos.ToList();
            perPage = perPage <= 0 ? 100 : Math.Min(perPage, 500);
            page = Math.Max(page, 1);
            PhotoCollection result = new PhotoCollection { Total = all.Count };
            foreach (XElement photo in all.Skip((page - 1) * perPage).Take(perPage))
            {
                result.Add(ToPhoto(photo));
            }
            return result;
        }

        private static Photo ToPhoto(XElement e)
        {
            string folder = e.Document == state ? stateDir : dataDir;
            // Every size gets the same local file URI, whereas Flickr gives distinct addresses for
            // the thumbnail, small and large sizes.
            string url = new Uri(Path.GetFullPath(Path.Combine(folder, (string)e.Attribute("image")))).AbsoluteUri;
            return new Photo
            {
                PhotoId = (string)e.Attribute("id"),
                Title = (string)e.Attribute("title"),
                Tags = new Collection<string>(List(e, "tags")),
                ThumbnailUrl = url, SmallUrl = url, LargeUrl = url,
                Latitude = (double?)e.Attribute("latitude") ?? 0,
                Longitude = (double?)e.Attribute("longitude") ?? 0,
                Accuracy = (GeoAccuracy)((int?)e.Attribute("accuracy") ?? 0)
            };
        }

        private static string NewToken()
        {
            return RandomNumberGenerator.GetHexString(32, true);
        }

        private static void Save()
        {
            Directory.CreateDirectory(stateDir);
            string file = Path.Combine(stateDir, "state.xml");
            state.Save(file + ".tmp");
            File.Move(file + ".tmp", file, true);
        }

        private static Exception Error(string message)
        {
            return new InvalidOperationException(message);
        }
    }
}
