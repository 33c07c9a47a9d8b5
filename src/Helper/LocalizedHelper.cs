/*
 * Exposes one static AppResource to XAML: every LocalizedHelper instance returns the same object,
 * so all bindings share one set of localized strings.
 */
namespace ImageViewer.Helper
{
    public class LocalizedHelper
    {
        public LocalizedHelper()
        {
        }

        static AppResource localizedresources = new AppResource();

        /// <summary>
        /// Gets the localized resource.在XAML中用于绑定LocalizedResource对象
        /// </summary>
        /// <value>The localized resource.</value>
        public AppResource Localizedresources
        {
            get
            {
                return localizedresources;
            }
        }
    }
}
