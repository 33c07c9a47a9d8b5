/*
 * Settings page for language, the automatic update-check interval and the login toggle. Each visit
 * sets the radio buttons from the stored language and refills the interval list with the current
 * AppSetting value selected. Radio button changes save a language code through
 * SelectLanguageHelper. Interval changes save milliseconds to AppSetting only after the list has
 * loaded, so filling the list writes nothing back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using ImageViewer.Helper;


namespace ImageViewer.View
{
    public partial class SttingsPage : PhoneApplicationPage
    {
        /// <summary>
        /// 是否能够自动检查更新
        /// </summary>
        bool checkUpdateStatus = false;

        public SttingsPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            SelectLanguage();

            SelectTime();
        }

        /// <summary>
        /// 选择当前语言
        /// </summary>
        private void SelectLanguage()
        {
            string language = SelectLanguageHelper.GetValueOrDefault<string>("language", "");
            // An empty or es-US value checks the English button and zh-CN checks the Chinese one,
            // while any other stored code leaves both as they are.
            if (language == "")
            {
                radioButtonEn.IsChecked = true;
            }
            else if (language == "zh-CN")
            {
                radioButtonCh.IsChecked = true;
            }
            else if (language == "es-US")
            {
                radioButtonEn.IsChecked = true;
            }
        }

        /// <summary>
        /// 选择自动检查更新时间
        /// </summary>
        private void SelectTime()
        {
            // Values are milliseconds, and 0 means no automatic check.
            var kvs = new List<KeyValuePair<string, int>>();
            kvs.Add(new KeyValuePair<string, int>("不检查", 0));
            kvs.Add(new KeyValuePair<string, int>("30秒", 30000));
            kvs.Add(new KeyValuePair<string, int>("40秒", 40000));
            kvs.Add(new KeyValuePair<string, int>("60秒", 60000));

            // Refilling on a later visit clears the selection; as on the first visit, selection
            // changes are ignored until the list has loaded again.
            checkUpdateStatus = false;
            listCheckData.ItemsSource = kvs;
            // The pair whose Value equals the stored span is selected, e.g. 40000 picks the
            // 40-second entry, and a span not in the list yields the default pair.
            listCheckData.SelectedItem
                = kvs.Where(k => k.Value == AppSetting.CheckUpdateMillisecondSpan).FirstOrDefault();
        }



        /// <summary>
        /// touggle changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoginToggle_Unchecked(object sender, RoutedEventArgs e)
        {
            // Same mapping as SelectLanguage: turning the toggle off only re-syncs the language
            // buttons with the stored value.
            string language = SelectLanguageHelper.GetValueOrDefault<string>("language", "");
            if (language == "")
            {
                radioButtonEn.IsChecked = true;
            }
            else if (language == "zh-CN")
            {
                radioButtonCh.IsChecked = true;
            }
            else if (language == "es-US")
            {
                radioButtonEn.IsChecked = true;
            }
        }

        private void LoginToggle_Checked(object sender, RoutedEventArgs e)
        {
            // The saved access token is cleared before the public picture page opens.
            Helper.IsoAccessToken.Current.Clear();

            NavigationService.Navigate(new Uri("/View/PublicPicPage.xaml", UriKind.Relative));
        }

        private void radioButtonEn_Checked(object sender, RoutedEventArgs e)
        {
            // The Chinese button is tested first, so it wins if both are checked, and es-US is
            // saved for English.
            if (radioButtonCh.IsChecked == true)
            {
                SelectLanguageHelper.AddOrUpdateValue("language", "zh-CN");
            }
            else if (radioButtonEn.IsChecked == true)
            {
                SelectLanguageHelper.AddOrUpdateValue("language", "es-US");
            }
        }

        private void listCheckData_Loaded(object sender, RoutedEventArgs e)
        {
            // From here on, selection changes are treated as the user's and saved.
            checkUpdateStatus = true;
        }

        private void listCheckData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (checkUpdateStatus)
            {
                // The stored interval is the Value of the chosen pair, in milliseconds.
                AppSetting.CheckUpdateMillisecondSpan = ((KeyValuePair<string, int>)listCheckData.SelectedItem).Value;
            }
        }
    }
}
