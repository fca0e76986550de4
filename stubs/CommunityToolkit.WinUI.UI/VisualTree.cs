// Replacement for the CommunityToolkit.WinUI.UI package (not served here), with only the two
// visual-tree extensions the program calls.
using System.Collections.Generic;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;

namespace CommunityToolkit.WinUI.UI
{
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// Every visual descendant, each before its own children.
        /// </summary>
        public static IEnumerable<DependencyObject> FindChildren(this DependencyObject element)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                yield return child;
                foreach (DependencyObject descendant in child.FindChildren())
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// The first visual descendant that is a T, or null.
        /// </summary>
        public static T FindChild<T>(this DependencyObject element) where T : DependencyObject
        {
            return element.FindChildren().OfType<T>().FirstOrDefault();
        }
    }
}
