/*
 * Serializes one value to an isolated-storage file with a single XmlSerializer shared by every
 * instance for the same T. Each call opens and disposes the application's user store, so no store
 * handle is held between SaveData, LoadData and Clear.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;

namespace ImageViewer.Helper
{
    /// <summary>
    /// Keeps one object of type T as XML in an isolated-storage file; LoadData gives a new T when
    /// nothing is stored.
    /// </summary>
    public class SaveIsoStorage<T> where T : new()
    {
        private readonly string fileName;
        /// <summary>
        /// The field is static per closed generic type, so SaveIsoStorage&lt;A&gt; and
        /// SaveIsoStorage&lt;B&gt; each build their own serializer once and share it across
        /// instances.
        /// </summary>
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(T));

        public SaveIsoStorage(string fileName)
        {
            this.fileName = fileName;
        }

        public void SaveData(T data)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = store.CreateFile(fileName))
            {
                serializer.Serialize(stream, data);
            }
        }

        public T LoadData()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(fileName))
                {
                    return new T();
                }
                using (var stream = store.OpenFile(fileName, FileMode.Open, FileAccess.Read))
                {
                    return (T)serializer.Deserialize(stream);
                }
            }
        }

        public void Clear()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(fileName))
                {
                    store.DeleteFile(fileName);
                }
            }
        }
    }
}
