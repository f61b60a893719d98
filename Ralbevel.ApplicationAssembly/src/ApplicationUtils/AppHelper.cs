/*
 * Provides one helper per process and derives from the program's company and title the per-user
 * registry key Software\company\title and the application-data folder. Instance and
 * UpdateUserProfilesFolder capture the calling assembly with inlining disabled, because an inlined
 * call would report the wrong caller. GetInstance builds the helper once under a lock. Registry
 * reads log errors and return the caller's default. Writes go to the current user only and let
 * errors propagate.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace Ralbevel.ApplicationUtils
{
    /// <summary>
    /// Settings, folders and help of the program that uses the library. The program is the entry
    /// assembly; where there is none (a test runner), the assembly that first asked for the helper.
    /// </summary>
    public class AppHelper
    {
        /// <summary>
        /// Created lazily on first use and never replaced.
        /// </summary>
        private static AppHelper instance;
        private static readonly object instanceLock = new object();

        /// <summary>
        /// Fixed at construction, so the registry and folder paths cannot change for the life of
        /// the process.
        /// </summary>
        private readonly string company;
        private readonly string title;

        private AppHelper(Assembly program)
        {
            AssemblyCompanyAttribute aCompany = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(program, typeof(AssemblyCompanyAttribute));
            AssemblyTitleAttribute aTitle = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(program, typeof(AssemblyTitleAttribute));
            // An empty or missing attribute falls back to the assembly's simple name: an assembly
            // Player without both attributes gives Software\Player\Player.
            company = aCompany != null && aCompany.Company.Length > 0 ? aCompany.Company : program.GetName().Name;
            title = aTitle != null && aTitle.Title.Length > 0 ? aTitle.Title : program.GetName().Name;
        }

        public static AppHelper Instance
        {
            // NoInlining keeps this getter a real call, so GetCallingAssembly names the assembly
            // that used Instance rather than this library.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetInstance(Assembly.GetCallingAssembly()); }
        }

        private static AppHelper GetInstance(Assembly caller)
        {
            lock (instanceLock)
            {
                // The caller matters only on the first call; later callers get the same instance,
                // whatever assembly they are.
                if (instance == null)
                    instance = new AppHelper(Assembly.GetEntryAssembly() ?? caller);
                return instance;
            }
        }

        public string ProductTitle
        {
            get { return title; }
        }

        /// <summary>
        /// The program's folder in the user's application data, created where missing.
        /// </summary>
        public string ApplicationDataPath
        {
            get
            {
                // Nested as company then title beneath the user's ApplicationData folder.
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), company, title);
                // CreateDirectory does nothing when the folder exists, so reading the property
                // repeatedly is harmless.
                Directory.CreateDirectory(path);
                return path;
            }
        }

        private string RegistryPath(string subKey)
        {
            // Example: company C, title T and subKey Burn give Software\C\T\Burn; a null or empty
            // subKey stops at the title key.
            string path = "Software\\" + company + "\\" + title;
            if (!string.IsNullOrEmpty(subKey))
                path += "\\" + subKey;
            return path;
        }

        public string GetRegistryString(string subKey, string name, string defaultValue)
        {
            // Looks under the current user only.
            return GetRegistryString(subKey, name, defaultValue, new RegistryKey[] { Registry.CurrentUser });
        }

        /// <summary>
        /// The first root that holds the value wins.
        /// </summary>
        public string GetRegistryString(string subKey, string name, string defaultValue, RegistryKey[] roots)
        {
            // Roots are tried in array order; a value of any registry kind is returned as its
            // ToString text.
            foreach (RegistryKey root in roots)
            {
                object value = GetRegistryValue(root, subKey, name);
                if (value != null)
                    return value.ToString();
            }
            return defaultValue;
        }

        private object GetRegistryValue(RegistryKey root, string subKey, string name)
        {
            try
            {
                using (RegistryKey key = root.OpenSubKey(RegistryPath(subKey)))
                {
                    // A missing key gives null instead of an exception; the key is disposed after
                    // reading.
                    return key == null ? null : key.GetValue(name);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and treated as a missing value, so callers fall back to their
                // default.
                Trace.WriteLine(ex.Message, "AppHelper");
                return null;
            }
        }

        public void SetRegistryString(string subKey, string name, string value)
        {
            SetRegistryValue(subKey, name, value, RegistryValueKind.String);
        }

        private void SetRegistryValue(string subKey, string name, object value, RegistryValueKind kind)
        {
            // CreateSubKey opens the key or creates the whole path, so a first write needs no
            // setup.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath(subKey)))
            {
                key.SetValue(name, value, kind);
            }
        }

        public int GetRegistryInt(string subKey, string name, int defaultValue)
        {
            object value = GetRegistryValue(Registry.CurrentUser, subKey, name);
            try
            {
                // Convert accepts a DWORD as well as a numeric string such as "1"; text such as
                // "yes" throws and falls back to the default.
                if (value != null)
                    return Convert.ToInt32(value);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "AppHelper");
            }
            return defaultValue;
        }

        public void SetRegistryInt(string subKey, string name, int value)
        {
            // Stored as a DWORD, which GetRegistryInt reads back directly.
            SetRegistryValue(subKey, name, value, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Opens the help page of the topic, shipped beside the program as topic.html.
        /// </summary>
        public void CallHelp(object owner, string topic)
        {
            // Resolved against the program's base folder; when the page is missing nothing
            // happens.
            string page = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, topic + ".html");
            if (File.Exists(page))
                Process.Start(page);
        }

        /// <summary>
        /// Copies the program's folder, with its subfolders, into the user's application data,
        /// keeping the files the user already has there.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateUserProfilesFolder(string folder)
        {
            // The caller is taken here because calling Instance from this static method would name
            // this library as the caller.
            AppHelper helper = GetInstance(Assembly.GetCallingAssembly());
            CopyMissing(new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder)),
                Path.Combine(helper.ApplicationDataPath, folder));
        }

        /// <summary>
        /// Recursive: copies each file missing from the target, never overwrites, then descends
        /// into every subfolder; a missing source does nothing.
        /// </summary>
        private static void CopyMissing(DirectoryInfo source, string target)
        {
            if (!source.Exists)
                return;
            Directory.CreateDirectory(target);
            foreach (FileInfo file in source.GetFiles())
            {
                string targetFile = Path.Combine(target, file.Name);
                // A file already present is kept even if the shipped copy differs.
                if (!File.Exists(targetFile))
                    file.CopyTo(targetFile);
            }
            foreach (DirectoryInfo dir in source.GetDirectories())
                CopyMissing(dir, Path.Combine(target, dir.Name));
        }

        /// <summary>
        /// The version of the assembly where it can be loaded, else 0.0.0.0.
        /// </summary>
        public static Version GetGACVersion(string assemblyName)
        {
            try
            {
                return Assembly.Load(assemblyName).GetName().Version;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "AppHelper");
                return new Version(0, 0, 0, 0);
            }
        }
    }
}
