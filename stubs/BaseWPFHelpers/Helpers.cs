// Stand-in for the third-party BaseWPFHelpers library (visual tree search helpers), which is not
// available here. Only the members ScrollViewerDragBehavior calls: Helpers.FindDownInTree and
// Helpers.FinderMatchType.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace BaseWPFHelpers
{
    public static class Helpers
    {
        /// <summary>
        /// Says which elements a tree search collects: those of the given type, and with
        /// includeDerived also those of types derived from it.
        /// </summary>
        public class FinderMatchType
        {
            private readonly Type _type;
            private readonly bool _includeDerived;

            public FinderMatchType(Type type, bool includeDerived)
            {
                _type = type;
                _includeDerived = includeDerived;
            }

            public bool IsMatch(DependencyObject element)
            {
                if (element == null)
                    return false;
                Type elementType = element.GetType();
                return _includeDerived ? _type.IsAssignableFrom(elementType) : elementType == _type;
            }
        }

        /// <summary>
        /// Returns every FrameworkElement below parent in the visual tree that matches, in
        /// depth-first order, so the element nearest the top of each branch comes first.
        /// </summary>
        public static List<FrameworkElement> FindDownInTree(Visual parent, FinderMatchType matchType)
        {
            List<FrameworkElement> found = new List<FrameworkElement>();
            if (parent != null)
                FindDown(parent, matchType, found);
            return found;
        }

        private static void FindDown(DependencyObject parent, FinderMatchType matchType, List<FrameworkElement> found)
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                FrameworkElement element = child as FrameworkElement;
                if (element != null && matchType.IsMatch(element))
                    found.Add(element);
                FindDown(child, matchType, found);
            }
        }
    }
}
