/*
 * Shows the HTML content of an Article in an embedded Chromium browser and restyles it with a
 * fixed stylesheet. Nothing happens until the view loads. The handler then takes the browser
 * control from the view, takes the article from the first entry of Parameters, notifies bindings
 * and loads the HTML. The stylesheet is percent-encoded and passed to a script that runs after the
 * page has loaded, so it is appended on top of the styles the article carries.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CefSharp;

using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;
using CefSharp.Wpf;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UX2020.ViewModel
{
    public class UserNewsContentViewModel : ViewModelBase
    {
        public Article UserNewsContentModel { get; set; }
        /// <summary>
        /// Holds the browser control taken from the view. It stays null until ViewLoaded runs, and
        /// both methods below rely on it.
        /// </summary>
        private ChromiumWebBrowser webBrowser;
        public UserNewsContentViewModel(IUnityContainer container) : base(container)
        {
            ViewLoaded += UserNewsContentViewModel_ViewLoaded;
        }

        private void UserNewsContentViewModel_ViewLoaded(object sender, EventArgs e)
        {
            // Resolved at run time: the view must have a member named webBrowser, or a binder
            // exception is thrown. A member of another type leaves the field null.
            webBrowser = (View as dynamic).webBrowser as ChromiumWebBrowser;
            // First throws when Parameters is empty. A value that is not an Article becomes null
            // and then fails on Content below.
            UserNewsContentModel = Parameters.First().Value as Article;
            // The auto-property raises no notification of its own, so bindings are told here after
            // it is set.
            NotifyPropertyChanged("UserNewsContentModel");
            LoadHtmlContentInWebView(UserNewsContentModel.Content);
        }
        private void LoadHtmlContentInWebView(string htmlContent)
        {
            // Nội dung CSS tùy chỉnh cự thể
            string customCss = @"
                body {                        
                       
                        color: #515b69;
                        font-family: 'Exo 2', sans-serif;
                }


                body h1 {
                    font-family: 'Helvetica', sans-serif;
                    font-size: 32px;
                    margin-top: 0px;
                    margin-bottom: 0px;
                    text-align: left;
                    font-size: 42px;
                    color: #515b69;
                    font-weight: 300;
                    line-height: 1.20;

                }

                body h2 {
                    font-size: 28px;
                    margin-top: 0px;
                    margin-bottom: 0px;
                    text-align: left;
                    font-family: ""Exo 2"", Arial, Helvetica, sans-serif;
                    letter-spacing: 0px;
                    color: #515b69;

                }

                body h3 {
                    font-family: ""Exo 2"", Arial, Helvetica, sans-serif;
                    letter-spacing: 0px;
                    color: #515b69;
                    font-size: 24px;
                    margin-top: 0px;
                    margin-bottom: 0px;
                    text-align: left;
                }

                body h4 {
                    font-family: ""Exo 2"", Arial, Helvetica, sans-serif;
                    letter-spacing: 0px;
                    color: #515b69;
                    font-size: 20px;
                    margin-top: 0px;
                    margin-bottom: 0px;
                    text-align: left;
                }

                body h5 {
                    font-family: ""Exo 2"", Arial, Helvetica, sans-serif;
                    letter-spacing: 0px;
                    color: #515b69;
                    font-size: 18px;
                    margin-top: 0px;
                    margin-bottom: 0px;
                    text-align: left;
                }

                body h6 {
                    font-family: ""Exo 2"", Arial, Helvetica, sans-serif;
                    letter-spacing: 0px;
                    color: #515b69;
                    font-size: 16px;
                    margin-top: 0px;
                    margin-bottom: 0px;
                    text-align: left;
                }

                body p {
                    line-height: 1.6;
                    text-align: left;
                    font-size: 20px;
                    margin-top: 0px;
                    margin-bottom: 0px;

                }

    ";

            // Chèn nội dung HTML vào WebView (sử dụng API CefSharp hoặc tương tự)
            webBrowser.LoadHtml(htmlContent, "http://rendering/", Encoding.UTF8, false);

            // Escape CSS nội dung
            string escapedCss = Uri.EscapeDataString(customCss).Replace("'", "\\'");

            // Chạy JS để chèn CSS
            Task.Run(() =>
            {
                // Percent-encoding turns the quotes and line breaks in the CSS into escape
                // sequences, and any single quote left is backslash-escaped, so the text fits in
                // the single-quoted script string; decodeURIComponent restores it in the page. The
                // style element is appended only when the document has a head.
                webBrowser.ExecuteScriptAsyncWhenPageLoaded(@"
        (function() {
            var style = document.createElement('style');
            style.innerHTML = decodeURIComponent('" + escapedCss + @"');
            if (document.head) {
                document.head.appendChild(style);
            }
        })();
    ", false);
            });
        }
    }
}
