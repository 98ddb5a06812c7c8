/*
 * Turns rendered reports into JPEG images and either saves them to disk, hands them to a caller,
 * or emails them with any Excel documents the render produced. Each public entry point passes a
 * report collection to the render service with a callback. That callback waits one second, then
 * runs its work through the dispatcher helper, where GetBitmapStreams draws each rendered view
 * into an in-memory JPEG. Image streams pass from GetBitmapStreams to the consumer, which disposes
 * them.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Utils;
using Microsoft.Practices.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Threading;

namespace Library.Reports.Service
{
    /// <summary>
    /// Report collections and email jobs are typed dynamic, so their members are bound at run time
    /// and a missing member fails only when reached.
    /// </summary>
    public class ReportImageService : IReportImageService
    {
        /// <summary>
        /// Held only to resolve the render service in the constructor.
        /// </summary>
        private IUnityContainer _container;
        /// <summary>
        /// Marshals rendering and file or mail work through InvokeSynchronized, which every path
        /// here uses, including the nested call inside GetBitmapStreams.
        /// </summary>
        private IDispatcherHelper _dispatcherHelper;
        private IEnvironment _environment;
        private IReportRenderService _reportRenderService;


        public ReportImageService(IUnityContainer container, IDispatcherHelper dispatcherHelper, IEnvironment environment)
        {
            _container = container;
            _dispatcherHelper = dispatcherHelper;
            _environment = environment;
            // The render service is resolved once per instance, so every call shares the same
            // IReportRenderService.
            _reportRenderService = _container.Resolve<IReportRenderService>();
        }


        public void SaveImagesFromReportCollection(dynamic reportCollection)
        {
            try
            {
                 // The cast is required because reportCollection is dynamic, and C# rejects a bare
                 // method group as an argument to a dynamically bound call. Only exceptions that
                 // escape LoadAndRenderReports itself are logged here; they are not rethrown.
                 _reportRenderService.LoadAndRenderReports(reportCollection, (Action<List<ReportRenderContainer>>)SavePicturesToExecutingFolder);
            }
            catch (Exception ex)
            {
                _environment.Log.Error("Error in SaveImagesFromReportCollection",ex,"SaveImagesFromReportCollection");
            }
           
        }

        /// <summary>
        /// Images go to handleStreams and Excel documents to handleExcelFiles, both called inside
        /// the dispatcher callback once rendering completes.
        /// </summary>
        public void GetImageStreamsFromReportCollection(dynamic reportCollection, Action<List<RenderedReportImage>> handleStreams, Action<List<RenderedReportExcel>> handleExcelFiles = null)
        {
            try
            {
                // As with the method group above, the lambda must be cast to a delegate type to be
                // passed in a dynamic call.
                _reportRenderService.LoadAndRenderReports(reportCollection, (Action<List<ReportRenderContainer>>)(reportRenders =>
                {

                    Thread.Sleep(1000);
                    _dispatcherHelper.InvokeSynchronized(() =>
                    {
                        // The list holds one entry per rendered view that has a nonzero size, so
                        // it can be empty.
                        List<RenderedReportImage> returnList = GetBitmapStreams(reportRenders);

                        if (handleStreams != null)
                        {
                            // The handler must read or copy the streams before returning, because
                            // they are disposed right after this call.
                            handleStreams(returnList);
                        }
                        else
                        {
                            // With no image handler, the images are still built and disposed, and
                            // Excel documents are still passed on below.
                            _environment.Log.Error("No callback after rendering.", "ReportRenderService");
                        }

                        // Dispose of the image streams
                        foreach (var image in returnList)
                        {
                            // Excel streams are not disposed here; ownership of them passes to
                            // handleExcelFiles.
                            image.ImageStream.Dispose();
                        }

                        // Collect ExcelDocs
                        List<RenderedReportExcel> excelFiles = reportRenders
                            .SelectMany(r => r.ExcelDocs ?? new List<RenderedReportExcel>())
                            .ToList();

                        // The handler is optional; when it is null the collected Excel documents
                        // are dropped without being disposed here.
                        handleExcelFiles?.Invoke(excelFiles);

                    },300000);
                }));
            }
            catch (Exception ex)
            {
                _environment.Log.Error("Error in GetImageStreamsFromReportCollection", ex, "GetImageStreamsFromReportCollection");
            }
        }



        /// <summary>
        /// Returns one JPEG stream per view across all containers, in container order and then view
        /// order. The caller owns and must dispose each stream.
        /// </summary>
        private List<RenderedReportImage> GetBitmapStreams(List<ReportRenderContainer> reportRenders)
        {
            List<RenderedReportImage> returnList = new List<RenderedReportImage>();

            _dispatcherHelper.InvokeSynchronized(() =>
            {
                int renderIndex = 0;

                foreach (var reportRender in reportRenders)
                {
                    // RenderViews is enumerated as FrameworkElement, so an item of another type
                    // throws an InvalidCastException inside the dispatcher callback.
                    foreach (FrameworkElement element in reportRender.RenderViews)
                    {
                        renderIndex++;

                        // The cast truncates, so an element 120.7 wide yields a 120-pixel bitmap.
                        int actualWidth = (int)element.ActualWidth;
                        int actualHeight = (int)element.ActualHeight;

                        // Views that have not been laid out, or that have zero size, are skipped,
                        // because a RenderTargetBitmap cannot be created with a zero dimension.
                        if (actualWidth > 0 && actualHeight > 0)
                        {
                            element.InvalidateVisual();

                            // At 96 DPI one device-independent unit maps to one pixel, so the
                            // bitmap matches the element's layout size.
                            RenderTargetBitmap bitmap = new RenderTargetBitmap(
                                actualWidth, actualHeight,
                                96d, 96d,
                                System.Windows.Media.PixelFormats.Pbgra32);

                            bitmap.Render(element);

                            BitmapEncoder bitmapJPegEncoder = new JpegBitmapEncoder();
                            bitmapJPegEncoder.Frames.Add(BitmapFrame.Create(bitmap));
                            MemoryStream jpgMemoryStream = new MemoryStream();
                            // Save leaves the stream positioned at its end, so each reader must
                            // seek to 0 first, as the saving and emailing code does.
                            bitmapJPegEncoder.Save(jpgMemoryStream);
                            returnList.Add(new RenderedReportImage(jpgMemoryStream, reportRender.Report.GetUIName(), reportRender.Report.ID));
                        }
                    }
                }

                GC.Collect();
            },60000);

            return returnList;
        }

        /// <summary>
        /// Writes every image into a ReportImages folder relative to the process's current
        /// directory.
        /// </summary>
        private void SavePicturesToExecutingFolder(List<ReportRenderContainer> reportRenders)
        {
            Thread.Sleep(1000);
            _dispatcherHelper.InvokeSynchronized(() =>
            {
                // This has no effect if the folder already exists.
                Directory.CreateDirectory("ReportImages\\");

                int pcount = 0;
                foreach (var renderedImage in GetBitmapStreams(reportRenders))
                {
                    Stream stream = renderedImage.ImageStream;
                    pcount += 1;

                    // The file name is the cleaned report name followed directly by the ID, so a
                    // report named Output with ID 42 becomes ReportImages\Output42.bmp.
                    // File.Create overwrites an existing file of that name.
                    using (var fileStream = File.Create("ReportImages\\" + TypeHelper.RemoveIllegalChars(renderedImage.Name.ToString()) + renderedImage.ID.ToString() + ".bmp"))
                    {
                        stream.Seek(0, System.IO.SeekOrigin.Begin);
                        stream.CopyTo(fileStream);

                    }

                    stream.Flush();
                    stream.Close();
                    stream.Dispose();

                }
            },300000);
        }


        /// <summary>
        /// Sends a single message with all images and Excel files attached, and disposes their
        /// streams once a send has been attempted. If there is no recipient or the address list is
        /// empty, it returns without disposing them, so the caller still owns the streams in that
        /// case.
        /// </summary>
        public void EmailReports(List<RenderedReportImage> renderedReportImages, dynamic reportEmailJobCollection, List<RenderedReportExcel> excelFiles = null)
        {
            _environment.Log.Information("email start " + reportEmailJobCollection.ToString() + " " + reportEmailJobCollection.ID.ToString(), "email");
            dynamic recipient = reportEmailJobCollection.Recipient;

            if (recipient != null)
            {
                _environment.Log.Information("email recipient not none " + reportEmailJobCollection.ID.ToString(), "email");

                dynamic emailAddresses = recipient.GetEmailAddresses();

                _environment.Log.Information("sending email to : " + string.Join(", ", emailAddresses) + " " + reportEmailJobCollection.ID.ToString(), "email");

                // Count is bound dynamically, so the value returned by GetEmailAddresses must
                // expose it.
                if (emailAddresses.Count > 0)
                {
                    try
                    {
                        // Create message and specify From, To and Subject fields.
                        SmtpClient client = new SmtpClient()
                        {
                            Host = _environment.Settings.MessageHubSettings.SMTPHost,
                            Port = _environment.Settings.MessageHubSettings.SMTPPort,
                            EnableSsl = _environment.Settings.MessageHubSettings.EnableSSL
                        };

                        // Credentials are attached only when authentication is enabled; otherwise
                        // the client sends without them.
                        if (_environment.Settings.MessageHubSettings.UseAuthentication)
                        {
                            dynamic pass = _environment.Settings.MessageHubSettings.EmailPassword;

                            // handle default password
                            if (string.IsNullOrEmpty(pass))
                            {
                                pass = "<DEFAULT_EMAIL_PASSWORD>";
                            }

                            client.Credentials = new NetworkCredential(_environment.Settings.MessageHubSettings.EmailUsername, pass);
                        }

                        // The display name embeds the installation ID, so recipients can tell
                        // which installation sent the mail.
                        MailAddress sender = new MailAddress(_environment.Settings.MessageHubSettings.SenderEmailAdress, string.Format("RSProduction({0}) automatic mail", _environment.InstallationID));
                        MailMessage mail = new MailMessage();
                        mail.From = sender;
                        mail.Subject = reportEmailJobCollection.EmailTitle;
                        // The body is sent as HTML, so the job's EmailContent is treated as HTML
                        // and the appended warning follows two line breaks.
                        mail.Body = reportEmailJobCollection.EmailContent + "<br><br>* " + _environment.GetLanguageString("EMAIL_TABLE_WARNING", true);
                        mail.IsBodyHtml = true;

                        MailMessage msg = mail;

                        msg.ReplyToList.Add(new System.Net.Mail.MailAddress(_environment.Settings.MessageHubSettings.SenderEmailAdress));

                        foreach (var emailAddress in (IEnumerable)emailAddresses)
                        {
                            // Each address is passed dynamically, so the call binds to whichever
                            // To.Add overload fits its run-time type, such as a string.
                            mail.To.Add((dynamic)emailAddress);
                        }

                        int count = 0;

                        foreach (var renderedReport in renderedReportImages)
                        {
                            Stream outputStream = renderedReport.ImageStream;
                            // Names take the form "name MM-dd HHmmss" plus a running number, so
                            // the second image attached in one send ends in " 2.jpg" and
                            // same-named reports do not clash.
                            string imageName = renderedReport.Name + " " + RSDateTime.Now.ToString("MM-dd HHmmss");

                            count += 1;

                            outputStream.Seek(0, System.IO.SeekOrigin.Begin);
                            // The attachment reads the stream when Send runs, so the stream must
                            // stay open until then, which the finally block below ensures.
                            mail.Attachments.Add(new Attachment(outputStream, imageName + " " + count.ToString() + ".jpg", "image/jpg"));
                        }

                        if (excelFiles != null)
                        {
                            int excelIndex = 0;

                            foreach (var excelDoc in excelFiles)
                            {
                                excelIndex++;

                                string excelName = excelDoc.Name + " " + RSDateTime.Now.ToString("MM-dd HHmmss");
                                excelDoc.ExcelStream.Seek(0, SeekOrigin.Begin);
                                // Excel attachments are numbered separately from images, starting
                                // again at 1.
                                mail.Attachments.Add(new Attachment(excelDoc.ExcelStream, excelName + " " + excelIndex.ToString() + ".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"));
                            }
                        }

                        _environment.Log.Information("before sending email " + reportEmailJobCollection.ID.ToString(), "email");
                        // Send is synchronous and blocks the calling thread until the SMTP server
                        // responds or an exception is thrown.
                        client.Send(mail);

                        _environment.Log.Information("email sent " + reportEmailJobCollection.ID.ToString(), "email");

                    }
                    catch (Exception ex)
                    {
                        // A failed send is logged but not rethrown, and the finally block still
                        // disposes every stream.
                        _environment.Log.Error("Error sending email ReportEmailJobCollection:" + reportEmailJobCollection.ID.ToString(),ex,"email");
                    }
                    finally
                    {
                        // Dispose of image streams in renderedReportImages
                        foreach (var image in renderedReportImages)
                        {
                            // Each stream is closed in its own try, so one failure does not stop
                            // the remaining streams from being released.
                            try
                            {
                                var stream = image.ImageStream;
                                stream.Flush();
                                stream.Close();
                                stream.Dispose();

                            }
                            catch (Exception ex)
                            {
                                _environment.Log.Error("Error disposing rendered report image:" + image.ID.ToString(),ex, "email");
                            }
                        }

                        // Dispose of excel streams in excelFiles if not null
                        if (excelFiles != null)
                        {
                            foreach (var excelFile in excelFiles)
                            {
                                try
                                {
                                    excelFile.ExcelStream.Flush();
                                    excelFile.ExcelStream.Close();
                                    excelFile.ExcelStream.Dispose();
                                }
                                catch (Exception ex)
                                {
                                    _environment.Log.Error("Error disposing excel file:" + excelFile.ID.ToString(),ex,"email");
                                }
                            }
                        }
                    }



                }
            }
        }

        /// <summary>
        /// Unlike the other entry points, this one rethrows after logging, so the caller sees
        /// failures from LoadAndRenderReports.
        /// </summary>
        public void SendEmailJobCollection(dynamic reportEmailJobCollection)
        {
            try
            {
                _environment.Log.Information("Starting email job collection processing","email");

                // Exceptions raised inside this callback reach the catch below only if
                // LoadAndRenderReports runs the callback before it returns.
                _reportRenderService.LoadAndRenderReports(reportEmailJobCollection, (Action<List<ReportRenderContainer>>)(reportRenders =>
                {
                    Thread.Sleep(1000);
                    _dispatcherHelper.InvokeSynchronized(() =>
                    {
                        List<RenderedReportImage> returnList = GetBitmapStreams(reportRenders);
                        List<RenderedReportExcel> excelFiles = reportRenders
                            .SelectMany(r => r.ExcelDocs ?? new List<RenderedReportExcel>())
                            .ToList();

                        // Because && binds tighter than ||, this reads as (images present) or
                        // (Excel files present), so a job with only Excel output is still emailed.
                        if (returnList != null && returnList.Any() || excelFiles.Any())
                        {
                            // EmailReports takes ownership of both lists' streams and disposes
                            // them after trying to send.
                            EmailReports(returnList, reportEmailJobCollection, excelFiles);
                        }
                        else
                        {
                            // When nothing was rendered, no email is sent and there are no streams
                            // to release.
                            _environment.Log.Error("No images or excel files were rendered for email job collection","email");
                        }
                    },300000);
                }));
            }
            catch (Exception ex)
            {
                _environment.Log.Error("Error processing email job collection",ex,"email");
                throw;
            }
        }


    }
}
