using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using Application = System.Windows.Application;

namespace TDUNotify.Cultures
{
    /// <summary>
    /// CultureResources is a helper class that exposes the local
    /// Resources class as a source for WPF binding.
    /// It also maintains a list of all available application cultures
    /// that were detected based on available SATELLITE DLLs.
    /// </summary>
    public class CultureResources
    {
        /// <summary>
        /// Internal flag that indicates whether the installed cultures have already been looked up
        /// </summary>
        private static bool bFoundInstalledCultures = false;

        /// <summary>
        /// A list of supported cultures in the form of CultureInfo objects,
        /// detected from the satellite DLLs in the application folder.
        /// </summary>
        private static List<CultureInfo> pSupportedCultures = new List<CultureInfo>();

        /// <summary>
        /// A list of supported cultures as CultureInfo objects,
        /// detected from the satellite DLLs in the application folder.
        /// </summary>   
        public static List<CultureInfo> SupportedCultures { get { return pSupportedCultures; } }

        /// <summary>
        /// Constructor that looks up the installed cultures
        /// </summary>
        public CultureResources()
        {
            // Every construction calls the scan, but the flag in GetInstalledCultures makes it run
            // only once per process, so entries are never added twice.
            GetInstalledCultures();
        }

        /// <summary>
        /// Retrieves the installed cultures from the
        /// application folder's satellite DLLS.
        /// </summary>
        public static void GetInstalledCultures()
        {
            // Once set, the flag is never cleared. A folder added later is not picked up, and a
            // scan that found nothing leaves the list empty for good.
            if (!bFoundInstalledCultures)
            {
                CultureInfo Neutral = new CultureInfo(""); 
                foreach (string ChildDirectory in Directory.GetDirectories(System.Windows.Forms.Application.StartupPath))
                
                {
                    try
                    {
                        DirectoryInfo DirInfo = new DirectoryInfo(ChildDirectory);
                        // A folder name that is not a culture name throws ArgumentException,
                        // caught below, so that folder is skipped.
                        Neutral = CultureInfo.GetCultureInfo(DirInfo.Name);
                        // A culture counts only if its folder holds "<this assembly's file
                        // name>.resources.dll", e.g. "TDUNotify.resources.dll" for TDUNotify.exe.
                        if (DirInfo.GetFiles(Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location) + ".resources.dll").Length > 0)
                        {
                            pSupportedCultures.Add(Neutral);
                        }
                    }
                    catch (ArgumentException) {} // Not a recognized culture            
                }
                bFoundInstalledCultures = true;
            }
        }

        /// <summary>
        /// Returns the local Resources class instance     
        /// </summary>
        public TDUNotify.Properties.Resources GetResourceInstance()
        {
            return new TDUNotify.Properties.Resources();
        }

        /// <summary>
        /// Sets the culture of the resources, if one is given,
        /// and returns a resource instance.
        /// </summary>
        public TDUNotify.Properties.Resources GetResourceInstance(CultureInfo culture)
        {
            // A null culture keeps the culture set earlier. Culture is static, so it applies to
            // every instance.
            if (culture != null) TDUNotify.Properties.Resources.Culture = culture;
            return new TDUNotify.Properties.Resources();
        }

        /// <summary>
        /// Static property that can be used as a Source
        /// for WPF databinding to this object from XAML
        /// </summary>
        private static ObjectDataProvider m_provider;
        public static ObjectDataProvider ResourceProvider
        {
            get
            {
                // look this up once
                if (m_provider == null)
                    m_provider = (ObjectDataProvider)Application.Current.FindResource(Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location) + ".Resources");

                return m_provider;
            }
        }

        /// <summary>
        /// Static property that can be used to
        /// explicitly change the default Culture
        /// on the resources.
        /// if you want to create sub-resources
        /// and auto-select languages use the non-static members.
        /// </summary>
        public static void ChangeCulture(CultureInfo culture)
        {
            // Set the culture before Refresh, so the rebinding reads strings in the new culture.
            TDUNotify.Properties.Resources.Culture = culture;
            ResourceProvider.Refresh();
        }
    }
}
