/*
 * Chooses every item's template from the page currently in the main window's large-view frame:
 * myRssItem while HideDetail is set, otherwise myRssItemDetail. The item itself is not examined,
 * and a page lacking the key yields null.
 */
using System.Windows;
using System.Windows.Controls;

namespace RssCFLExplorer
{
    public class TaskListDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            Frame f = ((Window1)(Application.Current.MainWindow)).TheLargeViewFrame;
            Page p = (Page)f.Content;

            DataTemplate dt = null;
            if (((Window1)(Application.Current.MainWindow)).HideDetail) dt = (DataTemplate)p.Resources["myRssItem"];
            else dt = (DataTemplate)p.Resources["myRssItemDetail"];

            return dt;
        }
    }
}
