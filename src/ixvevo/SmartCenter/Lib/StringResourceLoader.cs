/*
 * Loads the program's string dictionary (Strings.xaml, shipped beside this file) so that code and
 * markup can read its strings by key. With clearExisting set, dictionaries merged earlier into the
 * application's resources are removed first; with mergeIntoApplication set, the loaded dictionary
 * is merged into the application's resources. The loaded dictionary is returned either way.
 */
using System;
using System.Windows;

namespace ixvevo.SmartCenter.Lib
{
    public static class StringResourceLoader
    {
        public static ResourceDictionary LoadStringDictionaries(bool clearExisting, bool mergeIntoApplication)
        {
            ResourceDictionary strings = new ResourceDictionary();
            strings.Source = new Uri("/ixvevo/SmartCenter/Lib/Strings.xaml", UriKind.Relative);
            if (clearExisting)
            {
                Application.Current.Resources.MergedDictionaries.Clear();
            }
            if (mergeIntoApplication)
            {
                Application.Current.Resources.MergedDictionaries.Add(strings);
            }
            return strings;
        }
    }
}
