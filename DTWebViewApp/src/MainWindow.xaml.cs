/*
 * Hosts a browser view whose engine is created with the local application data folder as its user
 * data folder. Once the engine is ready, it opens ConfigValues.InitialUri, turns on password
 * autosave and keeps the window title in step with the page title. Every navigation start writes
 * its target address into the address bar.
 */
using System;
using System.Windows;
using Microsoft.Web.WebView2.Core;

namespace DTWebViewApp
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            Init();
        }

        public void Init()
        {
            webView.NavigationStarting += WebView_NavigationStarting;
            var userDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            InitializeWebView2Async(userDataFolder);
        }

        private async void InitializeWebView2Async(string userDataFolder)
        {
            // Subscribed before the awaits so the completion event, whose handler sets the first
            // address, is not missed.
            webView.CoreWebView2InitializationCompleted += WebView_CoreWebView2InitializationCompleted;
            var environment = await CoreWebView2Environment.CreateAsync(null, userDataFolder);
            await webView.EnsureCoreWebView2Async(environment);
        }

        private void WebView_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            // Cleared until the loaded page reports its own title.
            Title = "";
            webView.Source = ConfigValues.InitialUri;
            webView.CoreWebView2.Settings.IsPasswordAutosaveEnabled = true;
            webView.CoreWebView2.DocumentTitleChanged += CoreWebView2_DocumentTitleChanged;
        }

        private void CoreWebView2_DocumentTitleChanged(object sender, object e)
        {
            this.Title = webView.CoreWebView2.DocumentTitle;
        }

        private void WebView_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            addressBar.Text = e.Uri;
        }
    }
}
