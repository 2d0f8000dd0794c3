/*
 * Stands in for the outside BaseWPFHelpers library, which no registry serves; compiled into the
 * app. FindDownInTree walks the visual tree below an element and collects, in depth-first order,
 * the framework elements that a FinderMatchType accepts.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace BaseWPFHelpers
{
    public static class Helpers
    {
        /// <summary>
        /// Accepts elements of the given type or a type derived from it. With stopAtMatch set, the
        /// walk does not go on below an element that matched.
        /// </summary>
        public class FinderMatchType
        {
            private readonly Type _type;
            private readonly bool _stopAtMatch;

            public FinderMatchType(Type type, bool stopAtMatch)
            {
                _type = type;
                _stopAtMatch = stopAtMatch;
            }

            public bool IsMatch(object element)
            {
                return _type.IsInstanceOfType(element);
            }

            public bool StopAtMatch
            {
                get { return _stopAtMatch; }
            }
        }

        public static List<FrameworkElement> FindDownInTree(Visual parent, FinderMatchType finder)
        {
            List<FrameworkElement> found = new List<FrameworkElement>();
            FindDownInTree(parent, finder, found);
            return found;
        }

        private static void FindDownInTree(DependencyObject parent, FinderMatchType finder, List<FrameworkElement> found)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                bool match = finder.IsMatch(child) && child is FrameworkElement;
                if (match)
                {
                    found.Add((FrameworkElement)child);
                }
                if (!match || !finder.StopAtMatch)
                {
                    FindDownInTree(child, finder, found);
                }
            }
        }
    }
}
