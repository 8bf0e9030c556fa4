/*
 * Code-behind for a settings page where a radio-button list chooses which settings content
 * PageFrame shows. Page_Loaded creates the view model, each RadioButton's Loaded event checks and
 * shows the first item, and Checked navigates to the chosen item's content. Items without content
 * open a placeholder modal, and the last real selection, held in SelectedIndex, is checked again.
 */
using milaZa.model;
using milaZa.modal;
using milaZa.viewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;

namespace milaZa.page
{
    /// <summary>
    /// ShopSetting.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ShopSetting : Page
    {
        /// <summary>
        /// This is the index in viewModel.Items of the last menu whose content was shown. It starts
        /// at 0, the item that RadioButton_Loaded checks first.
        /// </summary>
        private int SelectedIndex;
        private ShopSettingViewModel viewModel;

        public ShopSetting()
        {
            InitializeComponent();
            // The view model is created on Loaded, not in the constructor, so viewModel stays null
            // until then.
            Loaded += Page_Loaded;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            var badge = new List<int>();

            viewModel = new ShopSettingViewModel(badge);
            DataContext = viewModel;
        }

        private void RadioButton_Loaded(object sender, RoutedEventArgs e)
        {
            var rBtn = sender as RadioButton;
            var idx = viewModel.Items.IndexOf(rBtn.DataContext as SettingMenu);

            // Only the item at index 0 is checked and navigated to when its button loads.
            if (idx == 0)
            {
                rBtn.IsChecked = true;
                PageFrame.NavigationService.Navigate(viewModel.Items[idx].MenuContent);
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var rBtn = sender as RadioButton;
            var setting = rBtn.DataContext as SettingMenu;

            if (setting.MenuContent == null)
            {
                // ContainerFromIndex returns the item container, and FindVisualChild finds the
                // RadioButton inside it. Checking that button raises Checked again for the
                // previous item, which has content, so it takes the else branch and stays
                // selected.
                var child = FindVisualChild<RadioButton>(itemsControl.ItemContainerGenerator.ContainerFromIndex(SelectedIndex));
                child.IsChecked = true;

                NewModalWindow modal = new NewModalWindow(Window.GetWindow(this));

                modal.ModalArea.NavigationService.Navigate(new PrepareModal()); ;
                modal.ShowDialog();
            }
            else
            {
                SelectedIndex = viewModel.Items.IndexOf(rBtn.DataContext as SettingMenu);
                PageFrame.NavigationService.Navigate(setting.MenuContent);
            }
        }

        /// <summary>
        /// Depth-first search that tests each child before descending into it and returns the first
        /// descendant of type T. The parent itself is never tested, and null is returned when no
        /// match exists.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                T result = child as T;

                if (result != null)
                {
                    return result;
                }
                else
                {
                    T childOfChild = FindVisualChild<T>(child);

                    if (childOfChild != null)
                    {
                        return childOfChild;
                    }
                }
            }

            return null;
        }
    }
}
