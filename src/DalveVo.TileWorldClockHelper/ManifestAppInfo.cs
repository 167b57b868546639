/*
 * Reads the ProductID attribute of the App element in the WMAppManifest.xml next to the program on
 * the first read of Info, and keeps that one instance in a static field for every later read.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace DalveVo
{
    /// <summary>
    /// The app's attributes from its WMAppManifest.xml, read once.
    /// </summary>
    public class ManifestAppInfo
    {
        private static ManifestAppInfo _Info;

        public static ManifestAppInfo Info
        {
            get
            {
                if (_Info == null)
                    _Info = new ManifestAppInfo();
                return _Info;
            }
        }

        public string ProductId { get; private set; }

        private ManifestAppInfo()
        {
            var App = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "WMAppManifest.xml")).Root.Element("App");
            ProductId = (string)App.Attribute("ProductID");
        }
    }
}
